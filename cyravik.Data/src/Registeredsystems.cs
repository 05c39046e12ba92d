/*
 * Holds one row of the registered systems table as a mutable object: its key, name and GUID,
 * remote host and port, default culture, status, several admin group ids, four storage or log
 * addresses, mail and signature settings, branding colors and four logo byte arrays. Each setter
 * compares the incoming value with the stored one and ORs the result into a shared dirty flag, so
 * IsChanged reports whether anything was altered since construction. Length-limited string setters
 * throw ArgumentOutOfRangeException before any state changes. MarkAsDeleted sets both the deleted
 * and the dirty flag. Equality and hashing use only the Systemreferenceid key. Two nested enums
 * give fixed numeric codes for status and file encryption.
 */
#pragma warning disable 1591

namespace cyravik.Data.Dal {
	using System;

	/// <summary>
	/// Object representation of Entity 'Registeredsystems'.<br/>
	/// Table: Registeredsystems<br/>
	/// Primary Key: Systemreferenceid<br/>
	/// Our central systems table which will help us to identify the systems we will connect to. At least one system is required.<br/>
	/// </summary>
	public class Registeredsystems {
		#region Variables

		/// <summary>
		/// Dirty flag shared by every setter and by MarkAsDeleted. It is only ever ORed with true
		/// inside this class, so it never resets: setting Systemname from "A" to "B" and back to
		/// "A" still leaves it true.
		/// </summary>
		private bool _isChanged;
		/// <summary>
		/// Set only by MarkAsDeleted; flagging does not clear any field values.
		/// </summary>
		private bool _isDeleted;

        /// <summary>
        /// Primary key and the only value read by Equals and GetHashCode.
        /// </summary>
        private int _systemreferenceid;
        private string _systemname;
        private string _systemguid;
        private int _isremote;
        private string _remotehost;
        private int _remoteport;
        private string _defaultculture;
        private int _systemstatus;
        private string _systemalias;
        private int _admingroup;
        private string _filestoreaddress;
        private string _objectlogdbaddress;
        private string _importstoreaddress;
        private string _importlogdbaddress;
        private int _importgroup;
        private int _deleteadmingroup;
        private int _deletemode;
        private int _workflowadmingroup;
        private string _mailconfiguration;
        private string _signatureconfig;
        private string _defaultpassword;
        private int _mailnewuserpassword;
        private string _systemurl;
        private int _crypttype;
        private int _constraintsadmingroup;
        private int _rightsadmingroup;
        private int _workflowrolesadmingroup;
        private int _externalusergroup;
        private string _primarycolor;
        private string _secondarycolor;
        /// <summary>
        /// Logo images as raw bytes; their setters detect changes by array reference, not by
        /// content.
        /// </summary>
        private byte[] _logosmall;
        private byte[] _logomedium;
        private byte[] _logolarge;
        private byte[] _logoxlarge;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// Assigns fields directly, bypassing the setters, so a new instance starts with IsChanged
		/// and IsDeleted false. Fields not listed here, such as _systemalias,
		/// _workflowrolesadmingroup or the two color fields, keep the language defaults of null or
		/// 0, which match what the listed ones are given.
		/// </summary>
		public Registeredsystems() {
            _systemreferenceid = 0;
            _systemname = null;
            _systemguid = null;
            _isremote = 0;
            _remotehost = null;
            _remoteport = 0;
            _defaultculture = null;
            _systemstatus = 0;
            _admingroup = 0;
            _filestoreaddress = null;
            _objectlogdbaddress = null;
            _importstoreaddress = null;
            _importlogdbaddress = null;
            _importgroup = 0;
            _deleteadmingroup = 0;
            _deletemode = 0;
            _workflowadmingroup = 0;
            _mailconfiguration = null;
            _signatureconfig = null;
            _defaultpassword = null;
            _mailnewuserpassword = 0;
            _systemurl = null;
            _crypttype = 0;
            _constraintsadmingroup = 0;
            _rightsadmingroup = 0;
            _externalusergroup = 0;
            _logosmall = null;
            _logomedium = null;
            _logolarge = null;
            _logoxlarge = null;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Systemreferenceid .
		/// </summary>
		public virtual int Systemreferenceid {
		    get {
		        return _systemreferenceid;
		    }
		    set {
		        // The |= means a later assignment of an equal value cannot clear a change recorded
		        // earlier. Because this key feeds GetHashCode, changing it while the object sits
		        // in a hashed collection leaves it under its old hash.
		        _isChanged |= (_systemreferenceid != value); _systemreferenceid = value;
		    }
		}

		/// <summary>
		/// Systemname . May not be null. 
		/// </summary>
		public virtual string Systemname {
		    get {
		        return _systemname;
		    }
		    set {
		        // Null passes the check; a 256-character name throws before the field or the dirty
		        // flag is touched. The exception receives the text "Invalid value for Systemname"
		        // as its parameter name and the rejected value itself as its message.
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Systemname", value, value.ToString());
				// String != compares content, so assigning a different string instance with the
				// same characters does not mark the object changed.
				_isChanged |= (_systemname != value); _systemname = value;
		    }
		}

		/// <summary>
		/// Systemguid . May not be null. 
		/// </summary>
		public virtual string Systemguid {
		    get {
		        return _systemguid;
		    }
		    set {
		        // Limit is 64 characters; null is accepted.
		        if (value != null && value.Length > 64) throw new ArgumentOutOfRangeException("Invalid value for Systemguid", value, value.ToString());
				_isChanged |= (_systemguid != value); _systemguid = value;
		    }
		}

		/// <summary>
		/// Isremote .
		/// </summary>
		public virtual int IsRemote {
		    get {
		        return _isremote;
		    }
		    set {
		        _isChanged |= (_isremote != value); _isremote = value;
		    }
		}

		/// <summary>
		/// Remotehost .
		/// </summary>
		public virtual string Remotehost {
		    get {
		        return _remotehost;
		    }
		    set {
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Remotehost", value, value.ToString());
				_isChanged |= (_remotehost != value); _remotehost = value;
		    }
		}

		/// <summary>
		/// Remoteport .
		/// </summary>
		public virtual int Remoteport {
		    get {
		        return _remoteport;
		    }
		    set {
		        _isChanged |= (_remoteport != value); _remoteport = value;
		    }
		}

		/// <summary>
		/// Defaultculture . May not be null. 
		/// </summary>
		public virtual string Defaultculture {
		    get {
		        return _defaultculture;
		    }
		    set {
		        // Limit is 8 characters, so a value like "de-DE" (5) passes while a 9-character
		        // one throws.
		        if (value != null && value.Length > 8) throw new ArgumentOutOfRangeException("Invalid value for Defaultculture", value, value.ToString());
				_isChanged |= (_defaultculture != value); _defaultculture = value;
		    }
		}

		/// <summary>
		/// Systemstatus .
		/// </summary>
		public virtual int Systemstatus {
		    get {
		        return _systemstatus;
		    }
		    set {
		        _isChanged |= (_systemstatus != value); _systemstatus = value;
		    }
		}

		/// <summary>
		/// Systemalias . May not be null. 
		/// </summary>
		public virtual string Systemalias {
		    get {
		        return _systemalias;
		    }
		    set {
		        // Limit is 32 characters; null is accepted.
		        if (value != null && value.Length > 32) throw new ArgumentOutOfRangeException("Invalid value for Systemalias", value, value.ToString());
				_isChanged |= (_systemalias != value); _systemalias = value;
		    }
		}

		/// <summary>
		/// Admingroup .
		/// </summary>
		public virtual int Admingroup {
		    get {
		        return _admingroup;
		    }
		    set {
		        _isChanged |= (_admingroup != value); _admingroup = value;
		    }
		}

		/// <summary>
		/// Filestoreaddress . May not be null. 
		/// </summary>
		public virtual string Filestoreaddress {
		    get {
		        return _filestoreaddress;
		    }
		    set {
		        // The four address properties share an 800-character limit; null is accepted.
		        if (value != null && value.Length > 800) throw new ArgumentOutOfRangeException("Invalid value for Filestoreaddress", value, value.ToString());
				_isChanged |= (_filestoreaddress != value); _filestoreaddress = value;
		    }
		}

		/// <summary>
		/// Objectlogdbaddress . May not be null. 
		/// </summary>
		public virtual string Objectlogdbaddress {
		    get {
		        return _objectlogdbaddress;
		    }
		    set {
		        if (value != null && value.Length > 800) throw new ArgumentOutOfRangeException("Invalid value for Objectlogdbaddress", value, value.ToString());
				_isChanged |= (_objectlogdbaddress != value); _objectlogdbaddress = value;
		    }
		}

		/// <summary>
		/// Importstoreaddress . May not be null. 
		/// </summary>
		public virtual string Importstoreaddress {
		    get {
		        return _importstoreaddress;
		    }
		    set {
		        if (value != null && value.Length > 800) throw new ArgumentOutOfRangeException("Invalid value for Importstoreaddress", value, value.ToString());
				_isChanged |= (_importstoreaddress != value); _importstoreaddress = value;
		    }
		}

		/// <summary>
		/// Importlogdbaddress . May not be null. 
		/// </summary>
		public virtual string Importlogdbaddress {
		    get {
		        return _importlogdbaddress;
		    }
		    set {
		        if (value != null && value.Length > 800) throw new ArgumentOutOfRangeException("Invalid value for Importlogdbaddress", value, value.ToString());
				_isChanged |= (_importlogdbaddress != value); _importlogdbaddress = value;
		    }
		}

		/// <summary>
		/// Importgroup .
		/// </summary>
		public virtual int Importgroup {
		    get {
		        return _importgroup;
		    }
		    set {
		        _isChanged |= (_importgroup != value); _importgroup = value;
		    }
		}

		/// <summary>
		/// Deleteadmingroup .
		/// </summary>
		public virtual int Deleteadmingroup {
		    get {
		        return _deleteadmingroup;
		    }
		    set {
		        _isChanged |= (_deleteadmingroup != value); _deleteadmingroup = value;
		    }
		}

		/// <summary>
		/// Deletemode .
		/// </summary>
		public virtual int Deletemode {
		    get {
		        return _deletemode;
		    }
		    set {
		        _isChanged |= (_deletemode != value); _deletemode = value;
		    }
		}

		/// <summary>
		/// Workflowadmingroup .
		/// </summary>
		public virtual int Workflowadmingroup {
		    get {
		        return _workflowadmingroup;
		    }
		    set {
		        _isChanged |= (_workflowadmingroup != value); _workflowadmingroup = value;
		    }
		}

		/// <summary>
		/// Mailconfiguration . May not be null. 
		/// </summary>
		public virtual string Mailconfiguration {
		    get {
		        return _mailconfiguration;
		    }
		    set {
		        if (value != null && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Mailconfiguration", value, value.ToString());
				_isChanged |= (_mailconfiguration != value); _mailconfiguration = value;
		    }
		}

		/// <summary>
		/// Signatureconfig . May not be null. 
		/// </summary>
		public virtual string Signatureconfig {
		    get {
		        return _signatureconfig;
		    }
		    set {
		        if (value != null && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Signatureconfig", value, value.ToString());
				_isChanged |= (_signatureconfig != value); _signatureconfig = value;
		    }
		}

		/// <summary>
		/// Defaultpassword . May not be null. 
		/// </summary>
		public virtual string Defaultpassword {
		    get {
		        return _defaultpassword;
		    }
		    set {
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Defaultpassword", value, value.ToString());
				_isChanged |= (_defaultpassword != value); _defaultpassword = value;
		    }
		}

		/// <summary>
		/// Mailnewuserpassword .
		/// </summary>
		public virtual int Mailnewuserpassword {
		    get {
		        return _mailnewuserpassword;
		    }
		    set {
		        _isChanged |= (_mailnewuserpassword != value); _mailnewuserpassword = value;
		    }
		}

		/// <summary>
		/// Systemurl .
		/// </summary>
		public virtual string Systemurl {
		    get {
		        return _systemurl;
		    }
		    set {
				// No length check here, so any string, including null, is stored and only the
				// content comparison affects the dirty flag.
				_isChanged |= (_systemurl != value); _systemurl = value;
		    }
		}

		/// <summary>
		/// Crypttype .
		/// </summary>
		public virtual int Crypttype {
		    get {
		        return _crypttype;
		    }
		    set {
		        _isChanged |= (_crypttype != value); _crypttype = value;
		    }
		}

		/// <summary>
		/// Constraintsadmingroup .
		/// </summary>
		public virtual int Constraintsadmingroup {
		    get {
		        return _constraintsadmingroup;
		    }
		    set {
		        _isChanged |= (_constraintsadmingroup != value); _constraintsadmingroup = value;
		    }
		}

		/// <summary>
		/// Rightsadmingroup .
		/// </summary>
		public virtual int Rightsadmingroup {
		    get {
		        return _rightsadmingroup;
		    }
		    set {
		        _isChanged |= (_rightsadmingroup != value); _rightsadmingroup = value;
		    }
		}

		/// <summary>
		/// Workflowrolesadmingroup .
		/// </summary>
		public virtual int Workflowrolesadmingroup {
		    get {
		        return _workflowrolesadmingroup;
		    }
		    set {
		        _isChanged |= (_workflowrolesadmingroup != value); _workflowrolesadmingroup = value;
		    }
		}

		/// <summary>
		/// Externalusergroup .
		/// </summary>
		public virtual int Externalusergroup {
		    get {
		        return _externalusergroup;
		    }
		    set {
		        _isChanged |= (_externalusergroup != value); _externalusergroup = value;
		    }
		}

		/// <summary>
		/// Primarycolor .
		/// </summary>
		public virtual string Primarycolor {
		    get {
		        return _primarycolor;
		    }
		    set {
				// Like Secondarycolor, accepts any string with no length check.
				_isChanged |= (_primarycolor != value); _primarycolor = value;
		    }
		}

		/// <summary>
		/// Secondarycolor .
		/// </summary>
		public virtual string Secondarycolor {
		    get {
		        return _secondarycolor;
		    }
		    set {
				_isChanged |= (_secondarycolor != value); _secondarycolor = value;
		    }
		}

		/// <summary>
		/// Logosmall . May not be null. 
		/// </summary>
		public virtual byte[] Logosmall {
		    get {
		        return _logosmall;
		    }
		    set {
		        if (value != null && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Logosmall", value, value.ToString());
				// Array != compares references: assigning a new array with identical bytes marks
				// the object changed, while editing bytes inside the stored array does not.
				_isChanged |= (_logosmall != value); _logosmall = value;
		    }
		}

		/// <summary>
		/// Logomedium . May not be null. 
		/// </summary>
		public virtual byte[] Logomedium {
		    get {
		        return _logomedium;
		    }
		    set {
		        if (value != null && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Logomedium", value, value.ToString());
				_isChanged |= (_logomedium != value); _logomedium = value;
		    }
		}

		/// <summary>
		/// Logolarge . May not be null. 
		/// </summary>
		public virtual byte[] Logolarge {
		    get {
		        return _logolarge;
		    }
		    set {
		        if (value != null && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Logolarge", value, value.ToString());
				_isChanged |= (_logolarge != value); _logolarge = value;
		    }
		}

		/// <summary>
		/// Logoxlarge . May not be null. 
		/// </summary>
		public virtual byte[] Logoxlarge {
		    get {
		        return _logoxlarge;
		    }
		    set {
		        if (value != null && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Logoxlarge", value, value.ToString());
				_isChanged |= (_logoxlarge != value); _logoxlarge = value;
		    }
		}

		/// <summary>
		/// Item has been changed.
		/// </summary>
		public virtual bool IsChanged {
		    get {
		        return _isChanged;
		    }
		}

		/// <summary>
		/// Item has been marked as deleted.
		/// </summary>
		public virtual bool IsDeleted {
		    get {
		        return _isDeleted;
		    }
		}

		/// <summary>
		/// Only flags the object; every property keeps its value, and the deletion is visible to
		/// callers solely through IsDeleted and IsChanged.
		/// </summary>
		public virtual void MarkAsDeleted() {
		    _isDeleted = true;
		    _isChanged = true;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Same reference returns true at once; otherwise the runtime types must match exactly, so
		/// an instance of a derived type never equals a plain Registeredsystems even with the same
		/// key. Two new instances both left at key 0 compare equal.
		/// </summary>
		public override bool Equals(object obj) {
			if (this == obj) return true;
			if ((obj == null) || (obj.GetType() != this.GetType())) return false;
			Registeredsystems castObj = (Registeredsystems)obj;
			// Reads the other instance's private key field directly instead of its virtual
			// property.
			return (castObj != null) && 
				(this._systemreferenceid == castObj._systemreferenceid);
		}

		/// <summary>
		/// Responsible for hash-key generation (e.g. used for Dictionaries/NHibernate).
		/// </summary>
		/// <returns>string containing hashcode.</returns>
		public override int GetHashCode() {
            // Hashes only the key, matching Equals, so objects that compare equal produce the same
            // hash.
            return cyravik.Data.HashCodeHelper.Combine(_systemreferenceid);
		}

		#endregion Methods

		/// <summary>
		/// Explicit numbers keep each member's integer value fixed even if members are reordered.
		/// </summary>
		public enum RegisteredSystemStatus {
		    Default = 0,
		    Disabled = 1,
		    Private = 2,
		    Deactivated = 3,
		}
		/// <summary>
		/// Explicit numbers fix NoEncryption at 0 and AES at 1.
		/// </summary>
		public enum dvFileCryptType {
		    NoEncryption = 0,
		    AES = 1,
		}
	}
}

#pragma warning restore 1591
