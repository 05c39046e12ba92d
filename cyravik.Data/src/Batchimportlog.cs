/*
 * Holds one log entry of a batch import session as a mutable object that tracks whether it has
 * been edited. Each property setter compares the incoming value with the stored one and ORs the
 * result into a change flag. The flag turns on at the first real change, and no member of the
 * class turns it off again. String setters check length before touching any state. MarkAsDeleted
 * raises both flags, and Equals and GetHashCode look only at the numeric id, so entries are
 * compared by key rather than by content.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Batchimportlog Entity.
    /// </summary>

    [Serializable]
    public class Batchimportlog
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// Only MarkAsDeleted sets this, and no member clears it, so a deleted entry stays marked
        /// for the life of the object.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _batchimportlogid; //NotNull default: 0
        Batchimportsessions _batchimportsession; //NotNull default: null
        DateTime _eventdate; //NotNull default: DateTime.MinValue
        string _level; //Size: 255, NotNull default: null
        string _action; //Size: 255, NotNull default: null
        string _message; //Size: 2147483647, NotNull default: null
        string _exception; //Size: 2147483647, NotNull default: null
        string _originalfilename; //Size: 255, NotNull default: null
        int? _objectid; //NotNull default: null

        /// <summary>
        /// Every field starts empty and both flags start false, so a fresh entry reports IsChanged
        /// false until a setter receives a differing value.
        /// </summary>
        public Batchimportlog()
        {
            _batchimportlogid = 0;
            _batchimportsession = null;
            _eventdate = DateTime.MinValue;
            _level = null;
            _action = null;
            _message = null;
            _exception = null;
            _originalfilename = null;
            _objectid = null;
        }

        //access properties

        public virtual int Batchimportlogid
        {
            get { return _batchimportlogid; }
            set
            {
                // Only inequality decides the flag here. On a new object, assigning 0 leaves
                // IsChanged false and assigning 5 sets it. Setting the id back to 0 afterwards
                // keeps it true.
                _isChanged |= ((Object)_batchimportlogid == null || (Object)value == null || _batchimportlogid != value); _batchimportlogid = value;
                    
            }
        }

        public virtual Batchimportsessions Batchimportsession
        {
            get { return _batchimportsession; }
            set {
                // Batchimportsessions overrides Equals but not the != operator, so this compares
                // references. Assigning a different instance that carries the same session id
                // still marks the entry changed.
                _isChanged |= (_batchimportsession != value); _batchimportsession = value;
                    
            }
        }

        public virtual DateTime Eventdate
        {
            get { return _eventdate; }
            // DateTime inequality compares ticks and ignores Kind, so a value with the same ticks
            // but a different Kind does not set the flag.
            set { _isChanged |= (_eventdate != value); _eventdate = value; }
        }

        public virtual string Level
        {
            get { return _level; }
            set
            {
                // The guard runs before the assignment. A value over 255 characters throws and
                // leaves both the field and the change flag untouched. Null skips the check and is
                // stored.
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Level", value, value.ToString());
                _isChanged |= (_level != value); _level = value;
            }
        }

        public virtual string Action
        {
            get { return _action; }
            set
            {
                // Same guard as Level: up to 255 characters, null allowed, and nothing changes
                // when a value is rejected.
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Action", value, value.ToString());
                _isChanged |= (_action != value); _action = value;
            }
        }

        public virtual string Message
        {
            get { return _message; }
            set
            {
                if (value != null)
                    if (value.Length > 2147483647)
                        throw new ArgumentOutOfRangeException("Invalid value for Message", value, value.ToString());
                _isChanged |= (_message != value); _message = value;
            }
        }

        public virtual string Exception
        {
            get { return _exception; }
            set
            {
                if (value != null)
                    if (value.Length > 2147483647)
                        throw new ArgumentOutOfRangeException("Invalid value for Exception", value, value.ToString());
                _isChanged |= (_exception != value); _exception = value;
            }
        }

        public virtual string Originalfilename
        {
            get { return _originalfilename; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Originalfilename", value, value.ToString());
                _isChanged |= (_originalfilename != value); _originalfilename = value;
            }
        }

        public virtual int? Objectid
        {
            get { return _objectid; }
            set
            {
                // The comparison is lifted to int?. Going from null to 5, or from 5 to null, sets
                // the flag, while null to null does not.
                _isChanged |= (_objectid != value); _objectid = value;
                    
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
        /// Only the two flags move. The data fields keep their values, so a deleted entry still
        /// reads as before apart from IsDeleted and IsChanged.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Two entries are equal when their Batchimportlogid values match, whatever their other
        /// fields hold. Two unsaved entries both still at id 0 therefore compare equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Batchimportlog)) return false;

            Batchimportlog p = (Batchimportlog)obj;

            if (p != null && _batchimportlogid == p.Batchimportlogid) return true;

            return false;
        }

        /// <summary>
        /// The hash uses only the id, consistent with Equals. If the id changes while the object
        /// sits in a hash-based collection, the collection keeps it under its old hash and may no
        /// longer find it.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_batchimportlogid);
        }
        #endregion
    }
}
