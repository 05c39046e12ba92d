/*
 * Stores one operation plugin configuration: owning system number, plugin name and class,
 * configuration text, active marker and position. It also tracks whether any of these has been
 * edited. Every setter ORs an inequality check into a change flag that no member resets. String
 * values are stored at any length, including null. Equals and GetHashCode depend solely on the
 * configuration id.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Operationpluginconfigurations Entity.
    /// </summary>

    public class Operationpluginconfiguration
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// Only MarkAsDeleted sets this.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _configurationid; //NotNull default: 0
        int _systemreference; //NotNull default: 0
        string _operationpluginclass; //Size: 255, NotNull default: null
        string _operationpluginname; //Size: 255, NotNull default: null
        string _configuration; //Size: 2147483647, NotNull default: null
        int _isactive; //NotNull default: 0
        int _position; //NotNull default: 0

        /// <summary>
        /// Fields are set directly, so a new configuration starts unchanged.
        /// </summary>
        public Operationpluginconfiguration()
        {
            _configurationid = 0;
            _systemreference = 0;
            _operationpluginname = null;
            _operationpluginclass = null;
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
                // The flag rises only when the new id differs from the stored one.
                _isChanged |= ((Object)_configurationid == null || (Object)value == null || _configurationid != value); _configurationid = value;
                    
            }
        }

        public virtual int Systemreference
        {
            get { return _systemreference; }
            set
            {
                // A bare system number; no reference to a system object is held, and any int is
                // accepted.
                _isChanged |= ((Object)_systemreference == null || (Object)value == null || _systemreference != value); _systemreference = value;
                    
            }
        }

        public virtual string Operationpluginname
        {
            get { return _operationpluginname; }
            // There is no length guard, so a string of any size is stored. An equal string does
            // not mark a change.
            set { _isChanged |= (_operationpluginname != value); _operationpluginname = value; }
        }

        public virtual string Operationpluginclass
        {
            get { return _operationpluginclass; }
            // Same behaviour as Operationpluginname.
            set { _isChanged |= (_operationpluginclass != value); _operationpluginclass = value; }
        }

        public virtual string Configuration
        {
            get { return _configuration; }
            // Configuration text of any length is accepted and compared by content.
            set { _isChanged |= (_configuration != value); _configuration = value; }
        }

        public virtual int Isactive
        {
            get { return _isactive; }
            set
            {
                // Any integer is stored, so values other than 0 and 1 pass unchanged.
                _isChanged |= ((Object)_isactive == null || (Object)value == null || _isactive != value); _isactive = value;
                    
            }
        }

        public virtual int Position
        {
            get { return _position; }
            set
            {
                // Nothing here keeps positions unique or contiguous across configurations.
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
        /// Marks the object deleted and changed without clearing its values.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Equal whenever Configurationid matches, regardless of plugin name, class or
        /// configuration text.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Operationpluginconfiguration)) return false;

            Operationpluginconfiguration p = (Operationpluginconfiguration)obj;

            if (p != null && _configurationid == p.Configurationid) return true;

            return false;
        }

        /// <summary>
        /// Hashes the id only, so the id should not change while the object is in a hash-based
        /// collection.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_configurationid);
        }
        #endregion
    }
}
