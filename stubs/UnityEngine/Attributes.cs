// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly): the script attributes.
using System;

namespace UnityEngine
{
    /// <summary>AddComponent also adds the component types a script requires when the object has none of them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    /// <summary>Editor menu placement: nothing in the player.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    /// <summary>Runs the script in the editor too: nothing in the player.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
