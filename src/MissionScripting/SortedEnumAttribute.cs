using UnityEngine;

namespace MissionScripting
{
    /// <summary>
    /// Marks an enum field whose values the inspector lists sorted by name.
    /// </summary>
    public class SortedEnumAttribute : PropertyAttribute
    {
    }
}
