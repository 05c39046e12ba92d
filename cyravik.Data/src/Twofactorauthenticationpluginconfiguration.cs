/*
 * Stores one two-factor authentication plugin configuration: owning system number, plugin name and
 * class, configuration text, active marker and position. It also tracks whether any of these has
 * been edited. Each setter ORs an inequality test into a change flag that no member clears. String
 * setters apply no length limit, so any string or null is stored. Identity for Equals and
 * GetHashCode is the configuration id only.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Twofactorauthenticationpluginconfigurations Entity.
    /// </summary>

    public class Twofactorauthenticationpluginconfiguration
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// MarkAsDeleted is the only writer, and it never sets this back to false.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _configurationid; //NotNull default: 0
        int _systemreference; //NotNull default: 0
        string _twofactorauthenticationpluginname; //Size: 255, NotNull default: null
        string _twofactorauthenticationpluginclass; //Size: 255, NotNull default: null
        string _configuration; //Size: 2147483647, NotNull default: null
        int _isactive; //NotNull default: 0
        int _position; //NotNull default: 0

        /// <summary>
        /// Direct field writes leave IsChanged false on a new instance.
        /// </summary>
        public Twofactorauthenticationpluginconfiguration()
        {
            _configurationid = 0;
            _systemreference = 0;
            _twofactorauthenticationpluginname = null;
            _twofactorauthenticationpluginclass = null;
            _configuration = null;
            _isactive = 0;
            _position = 0;
        }

        //access properties

        public virtual int Configurationid
        {
            get { return _configurationid; }
            set
            {
                // Only a differing id raises the flag.
                _isChanged |= ((Object)_configurationid == null || (Object)value == null || _configurationid != value); _configurationid = value;
                    
            }
        }

        public virtual int Systemreference
        {
            get { return _systemreference; }
            set
            {
                // The owning system is a bare number, and any int is accepted.
                _isChanged |= ((Object)_systemreference == null || (Object)value == null || _systemreference != value); _systemreference = value;
                    
            }
        }

        public virtual string Twofactorauthenticationpluginname
        {
            get { return _twofactorauthenticationpluginname; }
            // No length check is made. The flag rises only when the text differs from the stored
            // name.
            set { _isChanged |= (_twofactorauthenticationpluginname != value); _twofactorauthenticationpluginname = value; }
        }

        public virtual string Twofactorauthenticationpluginclass
        {
            get { return _twofactorauthenticationpluginclass; }
            // Behaves the same as the name property: any string, compared by content.
            set { _isChanged |= (_twofactorauthenticationpluginclass != value); _twofactorauthenticationpluginclass = value; }
        }

        public virtual string Configuration
        {
            get { return _configuration; }
            // Configuration text of any size is stored, and identical text leaves the flag off.
            set { _isChanged |= (_configuration != value); _configuration = value; }
        }

        public virtual int Isactive
        {
            get { return _isactive; }
            set
            {
                // Any integer is accepted, not only 0 or 1.
                _isChanged |= ((Object)_isactive == null || (Object)value == null || _isactive != value); _isactive = value;
                    
            }
        }

        public virtual int Position
        {
            get { return _position; }
            set
            {
                // No ordering rule across configurations is enforced, so duplicate positions are
                // possible.
                _isChanged |= ((Object)_position == null || (Object)value == null || _position != value); _position = value;
                    
            }
        }

        // change tracking properties

        public virtual bool IsChanged
        {
            get { return _isChanged; }
        }

        public virtual bool IsDeleted
        {
            get { return _isDeleted; }
        }

        /// <summary>
        /// Flags the object as deleted and changed while leaving its fields alone.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Equality is by Configurationid only, so two unsaved configurations at id 0 are equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Twofactorauthenticationpluginconfiguration)) return false;

            Twofactorauthenticationpluginconfiguration p = (Twofactorauthenticationpluginconfiguration)obj;

            if (p != null && _configurationid == p.Configurationid) return true;

            return false;
        }

        /// <summary>
        /// The hash uses the id alone. Changing the id of an instance already stored in a
        /// hash-based collection leaves it under the old hash.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_configurationid);
        }
        #endregion
    }
}
