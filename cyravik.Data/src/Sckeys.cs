/*
 * Links a user id and member type to an Sccollections object and carries one content string. Its
 * setters raise a sticky change flag, and MarkAsDeleted sets both the deleted and changed flags.
 * Equality and hashing rest on Sckeyid, so two unsaved keys with id 0 compare equal.
 */
using System;
namespace cyravik.Data.Dal
{
    [Serializable]
    public class Sckeys
    {
        public Sckeys()
        {
            _sckeyid = 0;
            _sccollection = null;
            _scuser = 0;
            _membertype = 0;
            _content = null;

        }

        public virtual Int32 Sckeyid
        {
            get { return _sckeyid; }
            set
            {
                _isChanged |= !(_sckeyid == value);
                _sckeyid = value;
            }
        }

        public virtual Sccollections Sccollection
        {
            get { return _sccollection; }
            set
            {
                // Setting this does not add the key to the collection's Users list, so the two
                // sides have to be kept in step separately.
                _isChanged |= !ReferenceEquals(_sccollection, value);
                _sccollection = value;
            }
        }

        public virtual Int32 Scuser
        {
            get { return _scuser; }
            set
            {
                _isChanged |= !(_scuser == value);
                // A plain integer id with no range check; 0 is both the default and an accepted
                // value.
                _scuser = value;
            }
        }
        public virtual Int32 Membertype
        {
            get { return _membertype; }
            set
            {
                _isChanged |= !(_membertype == value);
                _membertype = value;
            }
        }

        public virtual System.String Content
        {
            get { return _content; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 2147483647)
                        throw new ArgumentOutOfRangeException("Invalid value for Content", value, value.ToString());
                }
                // Compares string contents, so reassigning equal text leaves IsChanged as it was.
                _isChanged |= _content != value; _content = value;
            }
        }


        public virtual Boolean IsDeleted
        {
            get { return _isDeleted; }
        }

        public virtual Boolean IsChanged
        {
            get { return _isChanged; }
        }

        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            // The is test also lets subclass instances compare equal when their ids match.
            if (obj == null || !(obj is Sckeys))
                return false;
            Sckeys u = (Sckeys)obj;
            return u != null && _sckeyid == u.Sckeyid;
        }

        public override int GetHashCode()
        {
            // Uses the id only, so the hash moves whenever Sckeyid is reassigned.
            return HashCodeHelper.Combine(new int?[] {_sckeyid});
        }

        #region Fields

        private Boolean _isChanged = false;
        private Boolean _isDeleted = false;

        private Int32 _sckeyid;
        private Sccollections _sccollection;
        private Int32 _scuser;
        private Int32 _membertype;
        private System.String _content;

        #endregion
    }
}
