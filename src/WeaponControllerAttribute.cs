/*
 * Empty PropertyAttribute marker for fields; it has no members.
 */
using UnityEngine;

public class WeaponControllerAttribute : PropertyAttribute
{
}
