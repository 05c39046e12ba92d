/*
 * Holds one plugin configuration row: two integer keys, three strings, an active flag and a
 * position. Each value sits behind a property whose setter records whether the new value differs
 * from the old one. The change flag only ever turns on: the constructor writes the fields
 * directly, so a new instance starts unchanged, and MarkAsDeleted raises both the deleted and
 * changed flags. Equality and hashing rest on Configurationid alone.
 */
using System;
namespace cyravik.Data.Dal
{
    public class Cloudservicegatewaypluginconfiguration
    {
        public Cloudservicegatewaypluginconfiguration()
        {
            // Fields are assigned directly, not through the properties, so building an instance
            // never raises IsChanged.
            _configurationid = 0;
            _systemreference = 0;
            _cloudservicegatewaypluginname = null;
            _cloudservicegatewaypluginclass = null;
            _configuration = null;
            _isactive = 0;
            _position = 0;
        }

        public virtual Int32 Configurationid
        {
            get { return _configurationid; }
            set
            {
                // The OR makes the flag sticky. Setting Position from 0 to 5 raises it, and
                // setting it back to 0 afterwards leaves it raised. No member of this class clears
                // it.
                _isChanged |= !(_configurationid == value);
                _configurationid = value;
            }
        }

        public virtual Int32 Systemreference
        {
            get { return _systemreference; }
            set
            {
                _isChanged |= !(_systemreference == value);
                _systemreference = value;
            }
        }

        public virtual System.String Cloudservicegatewaypluginname
        {
            get { return _cloudservicegatewaypluginname; }
            set
            {
                // String != compares contents, so assigning an equal but distinct string is not a
                // change. Going from null to an empty string is a change.
                _isChanged |= _cloudservicegatewaypluginname != value;
                _cloudservicegatewaypluginname = value;
            }
        }

        public virtual System.String Cloudservicegatewaypluginclass
        {
            get { return _cloudservicegatewaypluginclass; }
            set
            {
                _isChanged |= _cloudservicegatewaypluginclass != value;
                _cloudservicegatewaypluginclass = value;
            }
        }

        public virtual System.String Configuration
        {
            get { return _configuration; }
            set
            {
                _isChanged |= _configuration != value;
                _configuration = value;
            }
        }

        public virtual Int32 Isactive
        {
            get { return _isactive; }
            set
            {
                _isChanged |= !(_isactive == value);
                _isactive = value;
            }
        }
        public virtual Int32 Position
        {
            get { return _position; }
            set
            {
                _isChanged |= !(_position == value);
                _position = value;
            }
        }
        public virtual Boolean IsChanged { get { return _isChanged; } }

        public virtual Boolean IsDeleted { get { return _isDeleted; } }

        /// <summary>
        /// Raises IsChanged as well, so every deleted instance also reports itself changed.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            // The is test also accepts instances of subclasses. Two freshly built instances both
            // have id 0 and so compare equal.
            if (obj == null || !(obj is Cloudservicegatewaypluginconfiguration))
                return false;
            Cloudservicegatewaypluginconfiguration u = (Cloudservicegatewaypluginconfiguration)obj;
            return u != null && _configurationid == u.Configurationid;
        }

        /// <summary>
        /// Built from the id only, which matches Equals. Because the id is settable, the hash
        /// changes whenever Configurationid changes.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(new int?[] {_configurationid});
        }

        #region Fields

        private Boolean _isChanged = false;
        private Boolean _isDeleted = false;

        private Int32 _configurationid;
        private Int32 _systemreference;
        private System.String _cloudservicegatewaypluginclass;
        private System.String _cloudservicegatewaypluginname;
        private Int32 _isactive;
        private Int32 _position;
        private System.String _configuration;

        #endregion
    }
}
