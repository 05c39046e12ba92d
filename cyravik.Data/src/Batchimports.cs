/*
 * Represents one batch import with its location, owner, status and resolution and comment details,
 * and records whether any of them has been edited. Each setter ORs a "value differs" test into a
 * change flag that no member resets, so the flag reflects any edit since construction. String
 * setters reject text longer than their limit before storing anything, so a failed assignment
 * changes neither the value nor the flag. Resolution and comment data are kept as separate,
 * independent properties: a nullable user number, a user name and a date for each. Equality and
 * hashing rest solely on the integer id.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Batchimports Entity.
    /// </summary>

    [Serializable]
    public class Batchimports
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// Raised only by MarkAsDeleted and never lowered here.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _batchimportid; //NotNull default: 0
        Guid _batchimportguid; //NotNull default: System.Guid.Empty
        Registeredsystems _systemreference; //NotNull default: null
        string _name; //Size: 255, NotNull default: null
        string _tagname; //Size: 255, NotNull default: null
        DateTime _datecreated; //NotNull default: DateTime.MinValue
        Batchimportusers _owner; //NotNull default: null
        string _ownername; //Size: 255, NotNull default: null
        string _server; //Size: 2000, NotNull default: null
        string _path; //Size: 2000, NotNull default: null
        string _filename; //Size: 2000, NotNull default: null
        int _status; //NotNull default: 0
        int _needslogmigration; //NotNull default: 0
        DateTime? _dateresolved; //NotNull default: null
        DateTime? _datecommented; //NotNull default: null
        int? _userresolved; //NotNull default: null
        string _resolvedusername; //Size: 255, NotNull default: null
        int? _usercommented; //NotNull default: null
        string _commentedusername; //Size: 255, NotNull default: null
        string _comment; //Size: 2000, NotNull default: null

        /// <summary>
        /// Guid.Empty and DateTime.MinValue are assigned directly to the fields rather than through
        /// the setters, so construction leaves IsChanged false.
        /// </summary>
        public Batchimports()
        {
            _batchimportid = 0;
            _batchimportguid = Guid.Empty;
            _systemreference = null;
            _name = null;
            _tagname = null;
            _datecreated = DateTime.MinValue;
            _owner = null;
            _ownername = null;
            _server = null;
            _path = null;
            _filename = null;
            _status = 0;
            _needslogmigration = 0;
            _dateresolved = null;
            _datecommented = null;
            _usercommented = null;
            _userresolved = null;
            _resolvedusername = null;
            _commentedusername = null;
            _comment = null;
        }

        //access properties

        public virtual int Batchimportid
        {
            get { return _batchimportid; }
            set
            {
                // The flag follows plain int inequality. Setting 42 on a new object sets the flag,
                // while setting 0 again does not.
                _isChanged |= ((Object)_batchimportid == null || (Object)value == null || _batchimportid != value); _batchimportid = value;
                    
            }
        }

        public virtual Guid Batchimportguid
        {
            get { return _batchimportguid; }
            // Guids compare by value, so assigning a Guid equal to the stored one leaves the flag
            // as it was.
            set { _isChanged |= (_batchimportguid != value); _batchimportguid = value; }
        }

        public virtual Registeredsystems Systemreference
        {
            get { return _systemreference; }
            set {
                _isChanged |= (_systemreference != value); _systemreference = value;
                    
            }
        }

        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Name", value, value.ToString());
                // Names of up to 255 characters are stored. At 256 characters the setter throws
                // before the field or flag changes. Null is accepted.
                _isChanged |= (_name != value); _name = value;
            }
        }

        public virtual string Tagname
        {
            get { return _tagname; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Tagname", value, value.ToString());
                // Uses the same 255-character guard as Name.
                _isChanged |= (_tagname != value); _tagname = value;
            }
        }

        public virtual DateTime Datecreated
        {
            get { return _datecreated; }
            // DateTime inequality looks at ticks only, so the same instant with a different Kind
            // is not treated as a change.
            set { _isChanged |= (_datecreated != value); _datecreated = value; }
        }

        public virtual Batchimportusers Owner
        {
            get { return _owner; }
            set {
                _isChanged |= (_owner != value); _owner = value;
                    
            }
        }

        public virtual string Ownername
        {
            get { return _ownername; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Ownername", value, value.ToString());
                // The owner name is a separate string from the Owner reference, and nothing here
                // keeps the two in agreement.
                _isChanged |= (_ownername != value); _ownername = value;
            }
        }

        public virtual string Server
        {
            get { return _server; }
            set
            {
                if (value != null)
                    if (value.Length > 2000)
                        throw new ArgumentOutOfRangeException("Invalid value for Server", value, value.ToString());
                // Server, Path and Filename each allow up to 2000 characters, so a 2001-character
                // value throws here without altering state.
                _isChanged |= (_server != value); _server = value;
            }
        }

        public virtual string Path
        {
            get { return _path; }
            set
            {
                if (value != null)
                    if (value.Length > 2000)
                        throw new ArgumentOutOfRangeException("Invalid value for Path", value, value.ToString());
                // The limit is checked against this value alone, not against the combined length
                // of Server, Path and Filename.
                _isChanged |= (_path != value); _path = value;
            }
        }

        public virtual string Filename
        {
            get { return _filename; }
            set
            {
                if (value != null)
                    if (value.Length > 2000)
                        throw new ArgumentOutOfRangeException("Invalid value for Filename", value, value.ToString());
                _isChanged |= (_filename != value); _filename = value;
            }
        }

        public virtual int Status
        {
            get { return _status; }
            set
            {
                // Any int is stored as given, and no set of allowed codes is enforced in this
                // class.
                _isChanged |= ((Object)_status == null || (Object)value == null || _status != value); _status = value;
                    
            }
        }

        public virtual int Needslogmigration
        {
            get { return _needslogmigration; }
            set
            {
                // Held as an int rather than a bool, and any value is accepted. The flag rises
                // only when the number actually differs.
                _isChanged |= ((Object)_needslogmigration == null || (Object)value == null || _needslogmigration != value); _needslogmigration = value;
                    
            }
        }

        public virtual DateTime? Dateresolved
        {
            get { return _dateresolved; }
            set
            {
                // Null means no date has been assigned; the constructor leaves it null. Going
                // between null and a date counts as a change, and null to null does not.
                _isChanged |= (_dateresolved != value); _dateresolved = value;
                    
            }
        }

        public virtual int? Userresolved
        {
            get { return _userresolved; }
            set
            {
                // Stores a plain user number rather than a linked object. Nothing ties it to
                // Resolvedusername or Dateresolved, so each must be set on its own.
                _isChanged |= (_userresolved != value); _userresolved = value;
                    
            }
        }

        public virtual string Resolvedusername
        {
            get { return _resolvedusername; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Resolvedusername", value, value.ToString());
                // Limited to 255 characters and independent of Userresolved.
                _isChanged |= (_resolvedusername != value); _resolvedusername = value;
            }
        }

        public virtual DateTime? Datecommented
        {
            get { return _datecommented; }
            set
            {
                // Behaves like Dateresolved: a lifted nullable comparison, with null as the
                // starting value.
                _isChanged |= (_datecommented != value); _datecommented = value;
                    
            }
        }

        public virtual int? Usercommented
        {
            get { return _usercommented; }
            set
            {
                // Like Userresolved, this is a bare nullable number that is not checked against
                // Commentedusername.
                _isChanged |= (_usercommented != value); _usercommented = value;
                    
            }
        }

        public virtual string Commentedusername
        {
            get { return _commentedusername; }
            set
            {
                if (value != null)
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Commentedusername", value, value.ToString());
                // Limited to 255 characters, with null accepted.
                _isChanged |= (_commentedusername != value); _commentedusername = value;
            }
        }

        public virtual string Comment
        {
            get { return _comment; }
            set
            {
                if (value != null)
                    if (value.Length > 2000)
                        throw new ArgumentOutOfRangeException("Invalid value for Comment", value, value.ToString());
                // Accepts up to 2000 characters. A longer value throws and leaves the existing
                // comment in place.
                _isChanged |= (_comment != value); _comment = value;
            }
        }

        // change tracking properties

        public virtual bool IsDeleted
        {
            get { return _isDeleted; }
        }

        public virtual bool IsChanged
        {
            get { return _isChanged; }
        }

        /// <summary>
        /// Sets both flags. The fields keep their values, and no member undoes the deletion mark.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Equality depends only on Batchimportid. Two distinct unsaved imports, both at id 0, are
        /// therefore equal even if every other field differs.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Batchimports)) return false;

            Batchimports p = (Batchimports)obj;

            if (p != null && _batchimportid == p.Batchimportid) return true;

            return false;
        }

        /// <summary>
        /// Hashes only the id, in step with Equals. Changing the id of an import held in a
        /// hash-based collection leaves it stored under its previous hash.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_batchimportid);
        }
        #endregion
    }
}
