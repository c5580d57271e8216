using System;

namespace ralnoVel.Core.Attributes
{
    // Attribute used to prevent the IL linker from removing members.
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public sealed class PreserveAttribute : Attribute
    {
        // Whether to preserve all members or not.
        public bool AllMembers;

        /// <summary>
        /// Set only on the attribute; nothing in this library reads it, so its effect depends on
        /// the linker that inspects it.
        /// </summary>
        public bool Conditional;
    }
}
