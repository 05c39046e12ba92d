/*
 * Stores one lookup plugin configuration: the system it belongs to, the plugin name and class, a
 * configuration text, an active marker and an ordering position. It also records whether any of
 * these has been edited. Every setter ORs an inequality test into a change flag that no member
 * clears. None of the string setters checks length, so any string, including null, is stored.
 * Equality and hashing use only the configuration id.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Lookuppluginconfigurations Entity.
    /// </summary>

    public class Lookuppluginconfiguration
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// Changed only through MarkAsDeleted.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _configurationid; //NotNull default: 0
        int _systemreference; //NotNull default: 0
        string _lookuppluginclass; //Size: 255, NotNull default: null
        string _lookuppluginname; //Size: 255, NotNull default: null
        string _configuration; //Size: 2147483647, NotNull default: null
        int _isactive; //NotNull default: 0
        int _position; //NotNull default: 0

        /// <summary>
        /// Direct field writes keep IsChanged false for a new instance.
        /// </summary>
        public Lookuppluginconfiguration()
        {
            _configurationid = 0;
            _systemreference = 0;
            _lookuppluginname = null;
            _lookuppluginclass = null;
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
                _isChanged |= ((Object)_configurationid == null || (Object)value == null || _configurationid != value); _configurationid = value;
                    
            }
        }

        public virtual int Systemreference
        {
            get { return _systemreference; }
            set
            {
                // The owning system is held as a bare int here, not as an object reference, and
                // any value is accepted.
                _isChanged |= ((Object)_systemreference == null || (Object)value == null || _systemreference != value); _systemreference = value;
                    
            }
        }

        public virtual string Lookuppluginname
        {
            get { return _lookuppluginname; }
            // Any length is accepted, and null is stored as is. String inequality compares
            // contents, so assigning an equal string does not raise the flag.
            set { _isChanged |= (_lookuppluginname != value); _lookuppluginname = value; }
        }

        public virtual string Lookuppluginclass
        {
            get { return _lookuppluginclass; }
            // Behaves like Lookuppluginname, with no length check and a content comparison.
            set { _isChanged |= (_lookuppluginclass != value); _lookuppluginclass = value; }
        }

        public virtual string Configuration
        {
            get { return _configuration; }
            // Takes any string, and the flag rises only when the text differs.
            set { _isChanged |= (_configuration != value); _configuration = value; }
        }

        public virtual int Isactive
        {
            get { return _isactive; }
            set
            {
                // Stored as an int; any number is accepted, not just 0 and 1.
                _isChanged |= ((Object)_isactive == null || (Object)value == null || _isactive != value); _isactive = value;
                    
            }
        }

        public virtual int Position
        {
            get { return _position; }
            set
            {
                // No uniqueness or ordering across configurations is enforced here. Two instances
                // may hold the same position.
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
        /// Raises both flags while leaving the configuration values intact.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Only Configurationid decides equality, so two new instances at id 0 are equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Lookuppluginconfiguration)) return false;

            Lookuppluginconfiguration p = (Lookuppluginconfiguration)obj;

            if (p != null && _configurationid == p.Configurationid) return true;

            return false;
        }

        /// <summary>
        /// Uses the id alone, so changing the id while the object is in a hash-based collection
        /// leaves it under the old hash.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_configurationid);
        }
        #endregion
    }
}
