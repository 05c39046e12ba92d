/*
 * Describes where one external log store lives: the registered system it belongs to, a content
 * type code, the year and month it covers, and the server, path, file name and file password
 * strings. Setters follow the sticky change-flag pattern. The server, path and file name strings
 * are capped at 1000 characters, and the password at 255. The class is marked Serializable, so
 * every field, including the change and deleted flags, travels with a serialized copy.
 */
using System;
namespace cyravik.Data.Dal
{
    [Serializable]
    public class Extlogdb
    {
        public Extlogdb()
        {
            _extlogdbid = 0;
            _systemreference = null;
            _logcontenttype = 0;
            // Year and month start at 0, and no setter checks their range, so a month of 0 or 13
            // is stored as given.
            _logyear = 0;
            _logmonth = 0;
            _server = null;
            _path = null;
            _filename = null;
            _filepwd = null;
        }

        public virtual Int32 Extlogdbid
        {
            get { return _extlogdbid; }
            set
            {
                _isChanged |= !(_extlogdbid == value);
                _extlogdbid = value;
            }
        }

        public virtual Registeredsystems Systemreference
        {
            get { return _systemreference; }
            set
            {
                // Compares references: replacing the system with another instance raises the flag
                // even if both describe the same system.
                _isChanged |= !ReferenceEquals(_systemreference, value);
                _systemreference = value;
            }
        }

        public virtual Int32 Logcontenttype
        {
            get { return _logcontenttype; }
            set
            {
                _isChanged |= !(_logcontenttype == value);
                _logcontenttype = value;
            }
        }
        public virtual Int32 Logyear
        {
            get { return _logyear; }
            set
            {
                _isChanged |= !(_logyear == value);
                _logyear = value;
            }
        }
        public virtual Int32 Logmonth
        {
            get { return _logmonth; }
            set
            {
                _isChanged |= !(_logmonth == value);
                _logmonth = value;
            }
        }

        public virtual System.String Server
        {
            get { return _server; }
            set
            {
                // The limit here is 1000, not 255. A 1000-character server name is kept, and 1001
                // characters throws before any state changes.
                if (value != null)
                {
                    if (value.Length > 1000)
                        throw new ArgumentOutOfRangeException("Invalid value for Server", value, value.ToString());
                }
                _isChanged |= _server != value; _server = value;
            }
        }

        public virtual System.String Path
        {
            get { return _path; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 1000)
                        throw new ArgumentOutOfRangeException("Invalid value for Path", value, value.ToString());
                }
                _isChanged |= _path != value; _path = value;
            }
        }

        public virtual System.String Filename
        {
            get { return _filename; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 1000)
                        throw new ArgumentOutOfRangeException("Invalid value for Filename", value, value.ToString());
                }
                _isChanged |= _filename != value; _filename = value;
            }
        }

        public virtual System.String Filepwd
        {
            get { return _filepwd; }
            set
            {
                // Uses the 255 limit rather than the 1000 applied to the location strings just
                // above.
                if (value != null)
                {
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Filepwd", value, value.ToString());
                }
                _isChanged |= _filepwd != value; _filepwd = value;
            }
        }


        public virtual Boolean IsChanged {
            get { return _isChanged; }
        }

        public virtual Boolean IsDeleted {
            get { return _isDeleted; }
        }

        /// <summary>
        /// Sets IsDeleted and IsChanged together; nothing in the class clears either one again.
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
            // The is test also lets subclass instances with the same id compare equal.
            if (obj == null || !(obj is Extlogdb))
                return false;
            Extlogdb u = (Extlogdb)obj;
            return u != null && _extlogdbid == u.Extlogdbid;
        }

        /// <summary>
        /// Uses the id alone, so equal objects always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(new int?[] {_extlogdbid});
        }

        #region Fields

        private Boolean _isChanged = false;
        private Boolean _isDeleted = false;

        private Int32 _extlogdbid;
        private Registeredsystems _systemreference;
        private Int32 _logcontenttype;
        private Int32 _logyear;
        private Int32 _logmonth;
        private System.String _server;
        private System.String _path;
        private System.String _filename;
        private System.String _filepwd;

        #endregion
    }
}
