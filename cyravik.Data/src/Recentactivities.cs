/*
 * Records one recent activity linking a user number, an object number, a logging event and an
 * object type, with a timestamp and a one-character type identifier. It also tracks whether any of
 * these has been edited. Setters OR a "differs" test into a change flag that no member resets.
 * Equality and hashing rest on the activity id alone.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Recentactivities Entity.
    /// </summary>

    public class Recentactivities
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// Set only by MarkAsDeleted.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _recentactivityid; //NotNull default: 0
        int _recentobject; //NotNull default: 0
        int _recentuser; //NotNull default: 0
        DateTime _dateadded; //NotNull default: DateTime.Now
        int _loggingevent; //NotNull default: 0
        int _objecttype; //NotNull default: 0
        string _typeidentifier; //Size: 1, NotNull default: null

        /// <summary>
        /// The date is taken from DateTime.Now, the local time when the object is built. Because
        /// the field is written directly, that timestamp does not raise IsChanged.
        /// </summary>
        public Recentactivities()
        {
            _recentactivityid = 0;
            _recentobject = 0;
            _recentuser = 0;
            _dateadded = DateTime.Now;
            _loggingevent = 0;
            _objecttype = 0;
            _typeidentifier = null;
        }

        //access properties

        public virtual int Recentactivityid
        {
            get { return _recentactivityid; }
            set
            {
                // Assigning the current id leaves the flag off; any other value sets it.
                _isChanged |= ((Object)_recentactivityid == null || (Object)value == null || _recentactivityid != value); _recentactivityid = value;
                    
            }
        }

        public virtual int Recentobject
        {
            get { return _recentobject; }
            set
            {
                // The object, user, logging event and object type are all plain ints, and no value
                // range is checked.
                _isChanged |= ((Object)_recentobject == null || (Object)value == null || _recentobject != value); _recentobject = value;
                    
            }
        }

        public virtual int Recentuser
        {
            get { return _recentuser; }
            set
            {
                _isChanged |= ((Object)_recentuser == null || (Object)value == null || _recentuser != value); _recentuser = value;
                    
            }
        }

        public virtual DateTime Dateadded
        {
            get { return _dateadded; }
            // Ticks alone decide inequality, so a value equal in ticks but differing in Kind is
            // not a change.
            set { _isChanged |= (_dateadded != value); _dateadded = value; }
        }

        public virtual int Loggingevent
        {
            get { return _loggingevent; }
            set
            {
                _isChanged |= ((Object)_loggingevent == null || (Object)value == null || _loggingevent != value); _loggingevent = value;
                    
            }
        }

        public virtual int Objecttype
        {
            get { return _objecttype; }
            set
            {
                _isChanged |= ((Object)_objecttype == null || (Object)value == null || _objecttype != value); _objecttype = value;
                    
            }
        }

        public virtual string Typeidentifier
        {
            get { return _typeidentifier; }
            set
            {
                // Accepts null, an empty string or a single character: "A" is stored, while "AB"
                // throws before the field or flag changes.
                if (value != null)
                    if (value.Length > 1)
                        throw new ArgumentOutOfRangeException("Invalid value for Typeidentifier", value, value.ToString());
                _isChanged |= (_typeidentifier != value); _typeidentifier = value;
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
        /// Raises both flags and keeps the activity data.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Activities are equal when their ids match, so two unsaved activities at id 0 compare
        /// equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Recentactivities)) return false;

            Recentactivities p = (Recentactivities)obj;

            if (p != null && _recentactivityid == p.Recentactivityid) return true;

            return false;
        }

        /// <summary>
        /// Uses the id alone, consistent with Equals.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_recentactivityid);
        }
        #endregion
    }
}
