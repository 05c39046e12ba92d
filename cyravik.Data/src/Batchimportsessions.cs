/*
 * Describes one run of a batch import: who started it, when it started and finished, and its
 * error, warning and progress counters. It also tracks whether any of these has been edited. Each
 * setter ORs an inequality test into a change flag that only MarkAsDeleted otherwise touches and
 * nothing clears. String setters validate length before assigning, and numeric counters are stored
 * without range checks. Identity for Equals and GetHashCode is the session id alone.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Batchimportsessions Entity.
    /// </summary>

    [Serializable]
    public class Batchimportsessions
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// Set by MarkAsDeleted only and never reset.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _batchimportsessionid; //NotNull default: 0
        Batchimports _batchimport; //NotNull default: null
        Batchimportusers _startedbyuser; //NotNull default: null
        string _startedbyusername; //Size: 255, NotNull default: null
        DateTime _datestarted; //NotNull default: DateTime.MinValue
        DateTime? _datefinished; //NotNull default: null
        string _operationmode; //Size: 255, NotNull default: null
        int _errorcount; //NotNull default: 0
        string _errorset; //Size: 255, NotNull default: null
        int _warncount; //NotNull default: 0
        int _percentfinished; //NotNull default: 0

        /// <summary>
        /// Fields are written directly, bypassing the setters, so a new session starts with
        /// IsChanged false and Datefinished null.
        /// </summary>
        public Batchimportsessions()
        {
            _batchimportsessionid = 0;
            _batchimport = null;
            _startedbyuser = null;
            _startedbyusername = null;
            _datestarted = DateTime.MinValue;
            _datefinished = null;
            _operationmode = null;
            _errorcount = 0;
            _errorset = null;
            _warncount = 0;
            _percentfinished = 0;
        }

        //access properties

        public virtual int Batchimportsessionid
        {
            get { return _batchimportsessionid; }
            set
            {
                // Only a real difference from the stored id sets the flag. Reassigning the current
                // value leaves it alone.
                _isChanged |= ((Object)_batchimportsessionid == null || (Object)value == null || _batchimportsessionid != value); _batchimportsessionid = value;
                    
            }
        }

        public virtual Batchimports Batchimport
        {
            get { return _batchimport; }
            set {
                // Batchimports defines Equals but no != operator, so this is a reference
                // comparison. A separate Batchimports instance with the same id still counts as a
                // change.
                _isChanged |= (_batchimport != value); _batchimport = value;
                    
            }
        }

        public virtual Batchimportusers Startedbyuser
        {
            get { return _startedbyuser; }
            set {
                _isChanged |= (_startedbyuser != value); _startedbyuser = value;
                    
            }
        }

        public virtual string Startedbyusername
        {
            get { return _startedbyusername; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Startedbyusername", value, value.ToString());
                // The value may be up to 255 characters; a longer one throws before anything is
                // stored.
                _isChanged |= (_startedbyusername != value); _startedbyusername = value;
            }
        }

        public virtual DateTime Datestarted
        {
            get { return _datestarted; }
            set { _isChanged |= (_datestarted != value); _datestarted = value; }
        }

        public virtual DateTime? Datefinished
        {
            get { return _datefinished; }
            set
            {
                // Null is the starting value. Assigning a date or clearing it back to null both
                // raise the flag.
                _isChanged |= (_datefinished != value); _datefinished = value;
                    
            }
        }

        public virtual string Operationmode
        {
            get { return _operationmode; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Operationmode", value, value.ToString());
                // Checked against 255 characters, with null stored without a check.
                _isChanged |= (_operationmode != value); _operationmode = value;
            }
        }

        public virtual int Errorcount
        {
            get { return _errorcount; }
            set
            {
                // Any int is stored, negative values included. The flag rises only on a
                // difference.
                _isChanged |= ((Object)_errorcount == null || (Object)value == null || _errorcount != value); _errorcount = value;
                    
            }
        }

        public virtual string Errorset
        {
            get { return _errorset; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Errorset", value, value.ToString());
                // A value over 255 characters throws and leaves the existing error set and flag
                // unchanged.
                _isChanged |= (_errorset != value); _errorset = value;
            }
        }

        public virtual int Percentfinished
        {
            get { return _percentfinished; }
            set
            {
                // No range check applies, so a value such as 150 or -1 is stored as given. Moving
                // from 40 to 40 leaves the flag off, while 40 to 41 sets it.
                _isChanged |= ((Object)_percentfinished == null || (Object)value == null || _percentfinished != value); _percentfinished = value;
                    
            }
        }

        public virtual int Warncount
        {
            get { return _warncount; }
            set
            {
                // Stored like Errorcount, without bounds.
                _isChanged |= ((Object)_warncount == null || (Object)value == null || _warncount != value); _warncount = value;
                    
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
        /// Raises both flags and leaves all session data in place.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Sessions are equal when their Batchimportsessionid values match, so two unsaved sessions
        /// at id 0 compare equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Batchimportsessions)) return false;

            Batchimportsessions p = (Batchimportsessions)obj;

            if (p != null && _batchimportsessionid == p.Batchimportsessionid) return true;

            return false;
        }

        /// <summary>
        /// Derived from the id alone. Altering the id of a session already in a hash-based
        /// collection strands it under the old hash.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_batchimportsessionid);
        }
        #endregion
    }
}
