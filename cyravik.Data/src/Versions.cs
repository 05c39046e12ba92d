/*
 * Holds one version record of a stored object as a mutable entity with change tracking. Every
 * property setter compares the incoming value with the stored one and ORs the result into the
 * shared _isChanged flag. String setters first reject values longer than a fixed limit by throwing
 * ArgumentOutOfRangeException. The constructor writes the backing fields directly, so a new
 * instance starts out unchanged. MarkAsDeleted sets a separate deletion flag and also marks the
 * instance changed, and nothing here clears either flag again. Equality and hashing rest solely on
 * Versionid, so instances with the same id count as the same record.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Speichert die Versionsinformationen. Das Data-Feld sollte nur in Ausnahmen
    /// direkt über diese Klasse verwendet werden. Es steht nur für die Serialisierung
    /// und das Austauschen der Daten zwischen AppDomains zur Verfügung
    /// </summary>
    public class Versions
    {
        /// <summary>
        /// Dirty flag shared by every setter below. It is combined with |=, so once true it stays
        /// true, and no member here resets it.
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// Written only by MarkAsDeleted and read through IsDeleted. No setter touches it.
        /// </summary>
        private bool _isDeleted;

        private int _versionid;
        private int _object;
        private string _versioncomment;
        /// <summary>
        /// Three states: null means not set, which is distinct from false. Comparing null with
        /// false in the setter counts as a change.
        /// </summary>
        private bool? _storedindb;
        private string _server;
        private string _path;
        private string _filename;
        private string _previewfilename;
        /// <summary>
        /// Payload bytes. The constructor gives an empty array rather than null, so a fresh
        /// instance returns a zero-length array. The setter still accepts null.
        /// </summary>
        private Byte[] _data;
        private string _fileextension;
        private string _previewfileextension;
        private int _usercreated;
        private DateTime _datecreated;
        private int _deleteflag;
        private int _versionstatus;
        private int _filesize;
        private string _filehash;
        private int _previewfilesize;
        private string _previewfilehash;
        private string _extmetadata;
        private int _pagecount;
        private int? _deleteflagsetby;
        private DateTime? _deleteflagsetdate;
        private DateTime? _hiddenflagsetdate;
        private int? _deletereason;
        private int? _versionhidden;
        private string _originalfilename;
        private int _needsindexing;
        private string _fulltextcontent;
        private string _fulltextfilename;
        private string _fulltextfilehash;
        private int _fulltextstatus;
        private int _crypttype;
        /// <summary>
        /// Unlike _data, this array starts as null, so callers must handle a missing key on a fresh
        /// instance.
        /// </summary>
        private byte[] _cryptkey;
        private int _isscanneddoc;
        private int _versionmajor;
        private int _versionminor;
        private int _versionrevision;
        private string _versionlabel;
        private string _versioncomplete_number;
        #region constructors

        /// <summary>
        /// Assigns every field directly instead of through the setters. No length check runs here,
        /// and _isChanged and _isDeleted keep their default false, so a newly built instance
        /// reports IsChanged as false.
        /// </summary>
        public Versions()
        {
            #region default values

            _versionid = 0;
			_object = 0;
			_versioncomment = null;
			_storedindb = null;
			_server = null;
			_path = null;
			_filename = null;
			_previewfilename = null;
            _data = new byte[0];
			_fileextension = null;
			_previewfileextension = null;
			_usercreated = 0;
			// A fixed early date, not DateTime.MinValue. Code that checks whether a creation date
			// was set must compare against this value.
			_datecreated = new DateTime(1900, 1, 1);
			_deleteflag = 0;
			_versionstatus = 0;
			_filesize = 0;
			_filehash = null;
			_previewfilesize = 0;
			_previewfilehash = null;
			_extmetadata = null;
			_pagecount = 0;
			// Although this field and the two below are nullable, they start at 0 rather than
			// null, so HasValue is already true on a fresh instance.
			_deleteflagsetby = 0;
			_deleteflagsetdate = null;
            _hiddenflagsetdate = null;
            _deletereason = 0;
            _versionhidden = 0;
            _originalfilename = null;
            _needsindexing = 0;
            _fulltextcontent = null;
            _fulltextfilename = null;
            _fulltextfilehash = null;
            _fulltextstatus = 0;
            _crypttype = 0;
            _cryptkey = null;
            _isscanneddoc = 0;
            _versionmajor = 0;
            _versionminor = 0;
            _versionrevision = 0;
            _versionlabel = null;
            _versioncomplete_number = null;
        #endregion
        }
        #endregion

        #region public properties

        /// <summary>
        /// Only identity key. Equals and GetHashCode read it, so changing it while the instance
        /// sits in a hash-based collection leaves it under its old bucket.
        /// </summary>
        public virtual int Versionid
        {
            get 
            { 
                return _versionid; 
            }
            set 
            { 
                // Worked case: with _versionid at 5, setting 7 makes the flag true. Setting 5
                // again afterwards leaves it true, because |= never clears it.
                _isChanged |= (_versionid != value);
                _versionid = value;
            }
        }

        public virtual int Object
        {
            get 
            { 
                return _object; 
            }
            set 
            {
                _isChanged |= (_object != value);
                _object = value; 
            }
        }

        public virtual string Versioncomment
        {
            get 
            { 
                return _versioncomment; 
            }
            set 
            {
                // The limit is inclusive: 2000 characters pass and 2001 throw. Null skips the
                // check. The throw happens before assignment, so both the field and the flag
                // remain as they were.
                if (value != null && value.Length > 2000)
                    throw new ArgumentOutOfRangeException("Invalid value for Versioncomment", value, value.ToString());
                _isChanged |= (_versioncomment != value);
                _versioncomment = value; 
            }
        }

        public virtual bool? Storedindb
        {
            get
            {
                return _storedindb;
            }
            set
            {
                // Uses lifted nullable comparison. null to true, null to false and true to null
                // all count as changes, while null to null does not.
                _isChanged |= (_storedindb != value);
                _storedindb = value;
            }
        }

        public virtual string Server
        {
            get 
            { 
                return _server; 
            }
            set 
            {
                // The same 1000-character limit applies to Path, Filename, Previewfilename and
                // Fulltextfilename.
                if (value != null && value.Length > 1000)
                    throw new ArgumentOutOfRangeException("Invalid value for Server", value, value.ToString());
                _isChanged |= (_server != value);
                _server = value; 
            }
        }

        public virtual string Path
        {
            get 
            { 
                return _path; 
            }
            set 
            {
                if (value != null && value.Length > 1000)
                    throw new ArgumentOutOfRangeException("Invalid value for Path", value, value.ToString());
                _isChanged |= (_path != value);
                _path = value; 
            }
        }
        public virtual string Filename
        {
            get 
            { 
                return _filename; 
            }
            set 
            {
                if (value != null && value.Length > 1000)
                    throw new ArgumentOutOfRangeException("Invalid value for Filename", value, value.ToString());
                // String != compares contents, so assigning an equal string built elsewhere does
                // not mark the instance changed.
                _isChanged |= (_filename != value);
                _filename = value; 
            }
        }

        public virtual string Previewfilename
        {
            get { return _previewfilename; }
            set
            {
                if (value != null && value.Length > 1000)
                    throw new ArgumentOutOfRangeException("Invalid value for Previewfilename", value, value.ToString());
                _isChanged |= (_previewfilename != value);
                _previewfilename = value;
            }
        }

        public virtual Byte[] Data
        {
            get 
            {
                return _data;
            }
            set 
            {
                // Null is accepted here and replaces the empty array the constructor set.
                if (value != null && value.Length > Int32.MaxValue)
                    throw new ArgumentOutOfRangeException("Invalid value for Data", value, value.ToString());
                // Arrays are compared by reference. A different array with identical bytes still
                // sets the flag, but editing the current array in place does not.
                _isChanged |= (_data != value);
                _data = value; 
            }
        }

        public virtual string Fileextension
        {
            get 
            { 
                return _fileextension; 
            }
            set 
            {
                // Extensions are capped at 10 characters, and the check applies to whatever string
                // is passed, including any leading dot. For example, ".docx" is 5 characters and
                // passes.
                if (value != null && value.Length > 10)
                    throw new ArgumentOutOfRangeException("Invalid value for Fileextension", value, value.ToString());
                _isChanged |= (_fileextension != value);
                _fileextension = value; 
            }
        }

        public virtual string Previewfileextension
        {
            get
            {
                return _previewfileextension;
            }
            set
            {
                if (value != null && value.Length > 10)
                    throw new ArgumentOutOfRangeException("Invalid value for Previewfileextension", value, value.ToString());
                _isChanged |= (_previewfileextension != value);
                _previewfileextension = value;
            }
        }

        public virtual int Usercreated
        {
            get 
            { 
                return _usercreated; 
            }
            set 
            {
                _isChanged |= (_usercreated != value);
                _usercreated = value; 
            }
        }

        public virtual DateTime Datecreated
        {
            get 
            { 
                return _datecreated; 
            }
            set 
            {
                // DateTime equality compares ticks only. Two values with the same ticks but a
                // different Kind are treated as unchanged.
                _isChanged |= (_datecreated != value);
                _datecreated = value; 
            }
        }

        public virtual int Deleteflag
        {
            get 
            { 
                return _deleteflag; 
            }
            set 
            {
                _isChanged |= (_deleteflag != value);
                _deleteflag = value; 
            }
        }

        public virtual int Versionstatus
        {
            get 
            { 
                return _versionstatus; 
            }
            set 
            {
                _isChanged |= (_versionstatus != value);
                _versionstatus = value; 
            }
        }

        public virtual int Filesize
        {
            get 
            { 
                return _filesize; 
            }
            set 
            {
                _isChanged |= (_filesize != value);
                _filesize = value; 
            }
        }

        public virtual string Filehash
        {
            get 
            { 
                return _filehash; 
            }
            set 
            {
                // The 64-character cap also applies to Previewfilehash and Fulltextfilehash. A
                // 64-character string passes and a 65-character one throws.
                if (value != null && value.Length > 64)
                    throw new ArgumentOutOfRangeException("Invalid value for Filehash", value, value.ToString());
                _isChanged |= (_filehash != value);
                _filehash = value; 
            }
        }

        public virtual int Previewfilesize
        {
            get 
            { 
                return _previewfilesize; 
            }
            set 
            {
                _isChanged |= (_previewfilesize != value);
                _previewfilesize = value; 
            }
        }

        public virtual string Previewfilehash
        {
            get 
            { 
                return _previewfilehash; 
            }
            set 
            {
                if (value != null && value.Length > 64)
                    throw new ArgumentOutOfRangeException("Invalid value for Previewfilehash", value, value.ToString());
                _isChanged |= (_previewfilehash != value);
                _previewfilehash = value; 
            }
        }

        public virtual string Extmetadata
        {
            get 
            { 
                return _extmetadata; 
            }
            set 
            {
                // Extended metadata is limited to 800 characters. A longer value throws and leaves
                // the old value in place.
                if (value != null && value.Length > 800)
                    throw new ArgumentOutOfRangeException("Invalid value for Extmetadata", value, value.ToString());
                _isChanged |= (_extmetadata != value);
                _extmetadata = value; 
            }
        }

        public virtual int Pagecount
        {
            get 
            { 
                return _pagecount; 
            }
            set 
            {
                _isChanged |= (_pagecount != value);
                _pagecount = value; 
            }
        }

        public virtual int? Deleteflagsetby
        {
            get 
            { 
                return _deleteflagsetby; 
            }
            set 
            {
                // Lifted comparison: going from the constructor's 0 to null counts as a change,
                // and so does going from null to 0.
                _isChanged |= (_deleteflagsetby != value);
                _deleteflagsetby = value; 
            }
        }

        public virtual DateTime? Deleteflagsetdate
        {
            get 
            { 
                return _deleteflagsetdate; 
            }
            set 
            {
                // Nullable DateTime comparison. Clearing a set date to null marks the instance
                // changed.
                _isChanged |= (_deleteflagsetdate != value);
                _deleteflagsetdate = value; 
            }
        }

        public virtual DateTime? Hiddenflagsetdate
        {
            get
            {
                return _hiddenflagsetdate;
            }
            set
            {
                _isChanged |= (_hiddenflagsetdate != value);
                _hiddenflagsetdate = value;
            }
        }

        public virtual int? Deletereason
        {
            get 
            { 
                return _deletereason; 
            }
            set 
            {
                _isChanged |= (_deletereason != value);
                _deletereason = value; 
            }
        }

        public virtual int? Versionhidden
        {
            get
            {
                return _versionhidden;
            }
            set
            {
                _isChanged |= (_versionhidden != value);
                _versionhidden = value;
            }
        }

        public virtual string Originalfilename
        {
            get 
            { 
                return _originalfilename; 
            }
            set 
            {
                // Original file names are capped at 255 characters, which is much shorter than the
                // 1000 allowed for Filename.
                if (value != null && value.Length > 255)
                    throw new ArgumentOutOfRangeException("Invalid value for Originalfilename", value, value.ToString());
                _isChanged |= (_originalfilename != value);
                _originalfilename = value; 
            }
        }

        public virtual int Needsindexing
        {
            get 
            { 
                return _needsindexing; 
            }
            set 
            {
                _isChanged |= (_needsindexing != value);
                _needsindexing = value; 
            }
        }

        public virtual string Fulltextcontent
        {
            get 
            { 
                return _fulltextcontent; 
            }
            set 
            {
                if (value != null && value.Length > Int32.MaxValue)
                    throw new ArgumentOutOfRangeException("Invalid value for Fulltextcontent", value, value.ToString());
                // Compares by string content, so reloading identical full text leaves the flag
                // untouched.
                _isChanged |= (_fulltextcontent != value);
                _fulltextcontent = value; 
            }
        }

        public virtual string Fulltextfilename
        {
            get
            {
                return _fulltextfilename;
            }
            set
            {
                if (value != null && value.Length > 1000)
                    throw new ArgumentOutOfRangeException("Invalid value for Fulltextfilename", value, value.ToString());
                _isChanged |= (_fulltextfilename != value);
                _fulltextfilename = value;
            }
        }

        public virtual string Fulltextfilehash
        {
            get
            {
                return _fulltextfilehash;
            }
            set
            {
                if (value != null && value.Length > 64)
                    throw new ArgumentOutOfRangeException("Invalid value for Fulltextfilehash", value, value.ToString());
                _isChanged |= (_fulltextfilehash != value);
                _fulltextfilehash = value;
            }
        }

        public virtual int Crypttype
        {
            get { return _crypttype; }
            set
            {
                _isChanged |= (_crypttype != value);
                _crypttype = value;
            }
        }

        public virtual byte[] Cryptkey
        {
            get
            {
                return _cryptkey;
            }
            set
            {
                if (value != null && value.Length > Int32.MaxValue)
                    throw new ArgumentOutOfRangeException("Invalid value for Cryptkey", value, value.ToString());
                // Reference comparison, as with Data. Setting a new array holding the same key
                // bytes still counts as a change.
                _isChanged |= (_cryptkey != value);
                _cryptkey = value;
            }
        }

        /// <summary>
        /// Gibt an, ob es sich um ein Scanner Dokument handelt
        /// </summary>
        public virtual int Isccanneddoc 
        { 
            get 
            { 
                return _isscanneddoc; 
            }
            set 
            { 
                // An int flag rather than a bool. Any value other than the current one sets the
                // changed flag, and no range is enforced.
                _isChanged |= (_isscanneddoc != value);
                _isscanneddoc = value; 
            }
        }
        public virtual int Versionmajor 
        { 
            get 
            { 
                return _versionmajor; 
            }
            set 
            { 
                // Major, minor and revision are stored independently. Nothing here derives
                // Versioncompletenumber or Versionlabel from them.
                _isChanged |= (_versionmajor != value);
                _versionmajor = value; 
            }
        }
        public virtual int Versionminor 
        { 
            get 
            { 
                return _versionminor; 
            }
            set 
            { 
                _isChanged |= (_versionminor != value);
                _versionminor = value; 
            }
        }
        public virtual int Versionrevision 
        { 
            get 
            { 
                return _versionrevision; 
            }
            set 
            { 
                _isChanged |= (_versionrevision != value);
                _versionrevision = value; 
            }
        }

        public virtual string Versionlabel 
        { 
            get 
            { 
                return _versionlabel; 
            }
            set 
            {
                // The label is capped at 255 characters and the complete-number string at 300.
                if (value != null && value.Length > 255)
                    throw new ArgumentOutOfRangeException("Invalid value for Versionlabel", value, value.ToString());
                _isChanged |= (_versionlabel != value);
                _versionlabel = value; 
            }
        }

        public virtual string Versioncompletenumber
        {
            get
            {
                return _versioncomplete_number;
            }
            set
            {
                if (value != null && value.Length > 300)
                    throw new ArgumentOutOfRangeException("Invalid value for Versioncompletenumber", value, value.ToString());
                _isChanged |= (_versioncomplete_number != value);
                _versioncomplete_number = value;
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// Liefert zurück, ob sich die Werte für diese Instanz geändert haben,
        /// bzw. ob diese Instanz Neu ist.
        /// </summary>
        public virtual bool IsChanged
        {
            // Becomes true after any setter receives a value that differs from the stored one, or
            // after MarkAsDeleted is called. It never returns to false.
            get { return _isChanged; }
        }

        public virtual bool IsDeleted
        {
            get { return _isDeleted; }
        }

        /// <summary>
        /// This call cannot be undone: no member resets _isDeleted. It also raises the changed
        /// flag, so a pending deletion counts as a change.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        /// <summary>
        /// Bestimmt, ob das Objekt "obj" gleich dieser Instanz ist.
        /// </summary>
		public override bool Equals(object obj)
        {
            // Same reference means equal, which spares the type test and the id comparison.
            if ((object)this == obj)
                return true;
            else if (obj == null || !(obj is Versions))
                return false;

            // The cast cannot fail here, because the is check above has already ruled out other
            // types and null.
            Versions other = (Versions)obj;

            // Only ids are compared. Two unsaved instances that both still hold 0 compare equal,
            // whatever their other fields contain.
            return other != null &&
						this._versionid == other.Versionid;
        }

        /// <summary>
        /// Hashcode für die Klasse zu Verwendung in Assoziativen Container
        /// </summary>
        public override int GetHashCode()
        {
            // Wraps _versionid in a one-element nullable int array, so the hash input is exactly
            // the field that Equals compares.
            return HashCodeHelper.Combine(new int?[] {_versionid});
        }

        #endregion
    }
} // end of namespace
