/*
 * Declares an attribute that can be applied to assemblies, types, members, delegates, events and
 * parameters, several times on the same target, and that derived types do not inherit.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// AllowMultiple lets one target carry several instances, for example with different Feature
    /// values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
    public class MemorySettings : Attribute
    {
        public MemorySettings() { }

        /// <summary>
        /// The three flags start as true and Feature starts as "default", so an attribute with no
        /// named arguments carries these values.
        /// </summary>
        private bool _exclude = true;
        private string _feature = "default";
        private bool _applyToMembers = true;
        private bool _strip = true;

        public bool Exclude
        {
            get { return _exclude; }
            set { _exclude = value; }
        }

        public string Feature
        {
            get { return _feature; }
            set { _feature = value; }
        }

        public bool ApplyToMembers
        {
            get { return _applyToMembers; }
            set { _applyToMembers = value; }
        }

        public bool StripAfterObfuscation
        {
            get { return _strip; }
            set { _strip = value; }
        }
    }
}
