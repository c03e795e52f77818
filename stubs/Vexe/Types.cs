// Stand-in for the Vexe framework (VFW): the base classes and inspector attributes the game uses.
using System;
using UnityEngine;

namespace Vexe.Runtime.Types
{
    public abstract class BetterBehaviour : MonoBehaviour
    {
    }

    public abstract class BaseScriptableObject : ScriptableObject
    {
    }

    /// <summary>
    /// Shows the member in the inspector only while the conditions hold ("Field=value", "!Flag").
    /// </summary>
    public class VisibleWhenAttribute : Attribute
    {
        public readonly string[] conditionMembers;

        public VisibleWhenAttribute(params string[] conditionMembers)
        {
            this.conditionMembers = conditionMembers;
        }
    }

    public class DontSerializeAttribute : Attribute
    {
    }

    public class InlineAttribute : Attribute
    {
    }
}
