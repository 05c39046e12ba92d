/*
 * Holds one user session row as a mutable object: session key and GUID, owning system, user and
 * group identity, timestamps, client IP, a set of integer admin flags, expiry, a reactivation
 * token and connection times. As in the other entity classes, each persisted setter ORs a value
 * comparison into a dirty flag, and length rules throw before any state changes. Derived read-only
 * properties turn the stored culture name into a CultureInfo and the admin flag plus system
 * reference into global and local admin checks. Two runtime-only properties, the execution context
 * and the list of user and group ids, are plain fields that never touch the dirty flag. Equality
 * and hashing use Sessionid alone.
 */
#pragma warning disable 1591

namespace cyravik.Data.Dal {
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	/// <summary>
	/// Object representation of Entity 'Usersessions'.<br/>
	/// Table: Usersessions<br/>
	/// Primary Key: Sessionid<br/>
	/// Does Hold information about current sessions inside this system. The sessions are created by authenticating against a user table (either Users or LdapUsers)<br/>
	/// </summary>
	public class Usersessions {

		#region Nested classes

		#endregion Nested classes

		#region Variables

		/// <summary>
		/// Dirty flag ORed by every tracked setter and set by MarkAsDeleted; nothing in the class
		/// clears it.
		/// </summary>
		private bool _isChanged;
        private bool _isDeleted;

        /// <summary>
        /// Primary key; the sole input to Equals and GetHashCode.
        /// </summary>
        private int _sessionid;
        private int _systemreference;
        private string _sessionguid;
        private int _sessiontype;
        private string _uiculture;
        private int _user;
        private string _userloginname;
        private string _useremail;
        private int _usergroup;
        private string _usergroupname;
        private DateTime _sessionstarted;
        private DateTime _lastactivity;
        private string _hostip;
        private int _isadmin;
        private int _isimportadmin;
        private int _isbatchdeletionadmin;
        private int _isworkflowadmin;
        private int _isrightsadmin;
        private int _isconstraintsadmin;
        private int _isworkflowrolesadmin;
        private int _sessionstate;
        private DateTime? _expires;
        private string _reactivationtoken;
        private int _authenticationmoduleconfigurationid;
        private int _disconnectioninterval;
        private DateTime _lastconnect;
        private DateTime? _lastdisconnect;
        private int _workflowuserstatus;
        private int _isworkflowmonitor;
        /// <summary>
        /// Runtime state, not tracked by _isChanged; starts as UserContext.
        /// </summary>
        private ExecutionContext _executionContext;
        /// <summary>
        /// Stays null until a caller assigns a list through AllUserAndGroupIds.
        /// </summary>
        private List<int> _allUserAndGroupIds;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// Fields are assigned directly, so the new session starts with IsChanged false. The three
		/// DateTime fields are set to 1 January 1900 rather than DateTime.MinValue; fields not
		/// listed keep the language defaults of 0 or null.
		/// </summary>
		public Usersessions() {
            _sessionid = 0;
            _systemreference = 0;
            _sessionguid = null;
            _sessiontype = 0;
            _uiculture = null;
            _user = 0;
            _userloginname = null;
            _useremail = null;
            _usergroup = 0;
            _usergroupname = null;
            _sessionstarted = new DateTime(1900,1,1);
            _lastactivity = new DateTime(1900,1,1);
            _hostip = null;
            _isadmin = 0;
            _isimportadmin = 0;
            _isworkflowadmin = 0;
            _isbatchdeletionadmin = 0;
            _isrightsadmin = 0;
            _isconstraintsadmin = 0;
            _sessionstate = 0;
            _expires = null;
            _reactivationtoken = null;
            _authenticationmoduleconfigurationid = 0;
            _lastconnect = new DateTime(1900,1,1);
            _workflowuserstatus = 0;
            _isworkflowmonitor = 0;
            _executionContext = ExecutionContext.UserContext;
            _allUserAndGroupIds = null;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Sessionid .
		/// </summary>
		public virtual int Sessionid {
		    get {
		        return _sessionid;
		    }
		    set {
		        _isChanged |= (_sessionid != value); _sessionid = value;
		    }
		}

		/// <summary>
		/// Systemreference .
		/// </summary>
		public virtual int Systemreference {
		    get {
		        return _systemreference;
		    }
		    set {
		        _isChanged |= (_systemreference != value); _systemreference = value;
		    }
		}

		/// <summary>
		/// Sessionguid . May not be null. 
		/// </summary>
		public virtual string Sessionguid {
		    get {
		        return _sessionguid;
		    }
		    set {
		        // Limit is 64 characters; null is accepted.
		        if (value != null && value.Length > 64) throw new ArgumentOutOfRangeException("Invalid value for Sessionguid", value, value.ToString());
				_isChanged |= (_sessionguid != value); _sessionguid = value;
		    }
		}

		/// <summary>
		/// Sessiontype .
		/// </summary>
		public virtual int Sessiontype {
		    get {
		        return _sessiontype;
		    }
		    set {
		        _isChanged |= (_sessiontype != value); _sessiontype = value;
		    }
		}

		/// <summary>
		/// UiCulture . May not be null. 
		/// </summary>
		public virtual string UiCulture {
		    get {
		        return _uiculture;
		    }
		    set {
		        // Limit is 10 characters. CurrentUICultureInfo reads this value and falls back to
		        // "en" when it is empty or not a recognised culture.
		        if (value != null && value.Length > 10) throw new ArgumentOutOfRangeException("Invalid value for UiCulture", value, value.ToString());
				_isChanged |= (_uiculture != value); _uiculture = value;
		    }
		}

		/// <summary>
		/// User .
		/// </summary>
		public virtual int User {
		    get {
		        return _user;
		    }
		    set {
		        _isChanged |= (_user != value); _user = value;
		    }
		}

		/// <summary>
		/// Userloginname . May not be null. 
		/// </summary>
		public virtual string Userloginname {
		    get {
		        return _userloginname;
		    }
		    set {
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Userloginname", value, value.ToString());
				_isChanged |= (_userloginname != value); _userloginname = value;
		    }
		}

		/// <summary>
		/// Useremail . May not be null. 
		/// </summary>
		public virtual string Useremail {
		    get {
		        return _useremail;
		    }
		    set {
		        // Limit is 900 characters; null is accepted.
		        if (value != null && value.Length > 900) throw new ArgumentOutOfRangeException("Invalid value for Useremail", value, value.ToString());
				_isChanged |= (_useremail != value); _useremail = value;
		    }
		}

		/// <summary>
		/// Usergroup .
		/// </summary>
		public virtual int Usergroup {
		    get {
		        return _usergroup;
		    }
		    set {
		        _isChanged |= (_usergroup != value); _usergroup = value;
		    }
		}

		/// <summary>
		/// Usergroupname . May not be null. 
		/// </summary>
		public virtual string Usergroupname {
		    get {
		        return _usergroupname;
		    }
		    set {
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Usergroupname", value, value.ToString());
				_isChanged |= (_usergroupname != value); _usergroupname = value;
		    }
		}

		/// <summary>
		/// Sessionstarted .
		/// </summary>
		public virtual DateTime Sessionstarted {
		    get {
		        return _sessionstarted;
		    }
		    set {
		        _isChanged |= (_sessionstarted != value); _sessionstarted = value;
		    }
		}

		/// <summary>
		/// Lastactivity .
		/// </summary>
		public virtual DateTime Lastactivity {
		    get {
		        return _lastactivity;
		    }
		    set {
		        _isChanged |= (_lastactivity != value); _lastactivity = value;
		    }
		}

		/// <summary>
		/// Hostip .
		/// </summary>
		public virtual string Hostip {
		    get {
		        return _hostip;
		    }
		    set {
		        // Limit is 255 characters; null is accepted.
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Hostip", value, value.ToString());
				_isChanged |= (_hostip != value); _hostip = value;
		    }
		}

		/// <summary>
		/// Isadmin .
		/// </summary>
		public virtual int IsAdmin {
		    // Stored as an int, not a bool; IsGlobalAdmin and IsLocalAdmin treat only the value 1
		    // as admin, so 2 or -1 count as not admin.
		    get {
		        return _isadmin;
		    }
		    set {
		        _isChanged |= (_isadmin != value); _isadmin = value;
		    }
		}

		/// <summary>
		/// Isimportadmin .
		/// </summary>
		public virtual int IsImportAdmin {
		    get {
		        return _isimportadmin;
		    }
		    set {
		        _isChanged |= (_isimportadmin != value); _isimportadmin = value;
		    }
		}

		/// <summary>
		/// Isbatchdeletionadmin .
		/// </summary>
		public virtual int IsBatchDeletionAdmin {
		    get {
		        return _isbatchdeletionadmin;
		    }
		    set {
		        _isChanged |= (_isbatchdeletionadmin != value); _isbatchdeletionadmin = value;
		    }
		}

		/// <summary>
		/// Isworkflowadmin .
		/// </summary>
		public virtual int IsWorkflowAdmin {
		    get {
		        return _isworkflowadmin;
		    }
		    set {
		        _isChanged |= (_isworkflowadmin != value); _isworkflowadmin = value;
		    }
		}

		/// <summary>
		/// Isrightsadmin .
		/// </summary>
		public virtual int IsRightsAdmin {
		    get {
		        return _isrightsadmin;
		    }
		    set {
		        _isChanged |= (_isrightsadmin != value); _isrightsadmin = value;
		    }
		}

		/// <summary>
		/// Isconstraintsadmin .
		/// </summary>
		public virtual int IsConstraintsAdmin {
		    get {
		        return _isconstraintsadmin;
		    }
		    set {
		        _isChanged |= (_isconstraintsadmin != value); _isconstraintsadmin = value;
		    }
		}

		/// <summary>
		/// Isworkflowrolesadmin .
		/// </summary>
		public virtual int IsWorkflowRolesAdmin {
		    get {
		        return _isworkflowrolesadmin;
		    }
		    set {
		        _isChanged |= (_isworkflowrolesadmin != value); _isworkflowrolesadmin = value;
		    }
		}

		/// <summary>
		/// Sessionstate .
		/// </summary>
		public virtual int Sessionstate {
		    get {
		        return _sessionstate;
		    }
		    set {
		        _isChanged |= (_sessionstate != value); _sessionstate = value;
		    }
		}

		/// <summary>
		/// Expires . If null no release is being used.
		/// </summary>
		public virtual DateTime? Expires {
		    get {
		        return _expires;
		    }
		    set {
				// Both null counts as unchanged, one null and one set counts as changed, and two
				// set values are compared. Example: null to null leaves the flag alone, null to a
				// date sets it, and equal dates leave it alone.
				_isChanged |= !(_expires.HasValue == value.HasValue ? (_expires.HasValue ? (_expires.GetValueOrDefault() == value.GetValueOrDefault()):true) :false); _expires = value;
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
		/// Reactivationtoken .
		/// </summary>
		public virtual string ReactivationToken {
		    get {
		        return _reactivationtoken;
		    }
		    set {
		        // Unlike the other strings this requires an exact length: null is accepted, but
		        // 127 or 129 characters, or an empty string, throw.
		        if (value != null && value.Length != 128) throw new ArgumentOutOfRangeException("Invalid value for Reactivationtoken", value, value.ToString());
				_isChanged |= (_reactivationtoken != value); _reactivationtoken = value;
		    }
		}

		/// <summary>
		/// Authenticationmoduleconfigurationid .
		/// </summary>
		public virtual int AuthenticationModuleConfigurationId {
		    get {
		        return _authenticationmoduleconfigurationid;
		    }
		    set {
		        _isChanged |= (_authenticationmoduleconfigurationid != value); _authenticationmoduleconfigurationid = value;
		    }
		}

		/// <summary>
		/// Disconnectioninterval .
		/// </summary>
		public virtual int DisconnectionInterval {
		    get {
		        return _disconnectioninterval;
		    }
		    set {
		        _isChanged |= (_disconnectioninterval != value); _disconnectioninterval = value;
		    }
		}

		/// <summary>
		/// Lastconnect .
		/// </summary>
		public virtual DateTime LastConnect {
		    get {
		        return _lastconnect;
		    }
		    set {
		        _isChanged |= (_lastconnect != value); _lastconnect = value;
		    }
		}

		/// <summary>
		/// Lastdisconnect . If null no release is being used.
		/// </summary>
		public virtual DateTime? LastDisconnect {
		    get {
		        return _lastdisconnect;
		    }
		    set {
				// Uses the same null-aware comparison as Expires.
				_isChanged |= !(_lastdisconnect.HasValue == value.HasValue ? (_lastdisconnect.HasValue ? (_lastdisconnect.GetValueOrDefault() == value.GetValueOrDefault()):true) :false); _lastdisconnect = value;
		    }
		}

		/// <summary>
		/// Workflowuserstatus .
		/// </summary>
		public virtual int Workflowuserstatus {
		    get {
		        return _workflowuserstatus;
		    }
		    set {
		        _isChanged |= (_workflowuserstatus != value); _workflowuserstatus = value;
		    }
		}

		/// <summary>
		/// Isworkflowmonitor .
		/// </summary>
		public virtual int IsWorkflowMonitor {
		    get {
		        return _isworkflowmonitor;
		    }
		    set {
		        _isChanged |= (_isworkflowmonitor != value); _isworkflowmonitor = value;
		    }
		}

		/// <summary>
		/// Builds a new CultureInfo on every read. Null or empty _uiculture gives "en"; a name the
		/// CultureInfo constructor rejects is caught by the bare catch and also gives "en".
		/// </summary>
		public virtual CultureInfo CurrentUICultureInfo {
			get {
                if(string.IsNullOrEmpty(_uiculture)) {
                    return new CultureInfo("en");
                } else {
                    try {
                        return new CultureInfo(_uiculture);
                    } catch {
                        return new CultureInfo("en");
                    }
                }
			}
		}

		public virtual bool IsGlobalAdmin {
			get {
                // Both conditions are needed: system reference 2 with _isadmin 1 gives false here,
                // while IsLocalAdmin gives true.
                if (_systemreference == 1 && _isadmin == 1) {
                    return true;
                } else {
                    return false;
                }
			}
		}

		public virtual bool IsLocalAdmin {
			get {
                // Checks only the admin flag, regardless of which system the session belongs to.
                if (_isadmin == 1) {
                    return true;
                } else {
                    return false;
                }
			}
		}

		/// <summary>
		/// Determines the current executioncontext with which the session is acting:
		/// Usersession: impersonates the SessionUser
		/// Systemsession: Performs a system operation
		/// </summary>
		public virtual ExecutionContext CurrentExecutionContext {
			get {
				return _executionContext;
			}
			// Not tracked: changing the context leaves IsChanged as it was.
			set {
				_executionContext = value;
			}
		}

		/// <summary>
		/// Collection of user and groups ids.
		/// <para>The structure is <code>{ 1, GroupId, GroupId1, GroupId2, ...}</code></para>
		/// </summary>
		public virtual List<int> AllUserAndGroupIds {
			// Returns the stored list itself, so callers adding or removing ids change the
			// session's list; the setter stores the given reference and does not mark the object
			// changed.
			get {
                return _allUserAndGroupIds;
			}
			set {
				_allUserAndGroupIds = value;
			}
		}

		/// <summary>
		/// Only flags the session; every field keeps its value.
		/// </summary>
		public virtual void MarkAsDeleted() {
		    _isDeleted = true;
		    _isChanged = true;
		}

		#endregion Properties

		#region Methods

		public override bool Equals(object obj) {
			if (this == obj) return true;
			// Uses "is", so an instance of a derived type with the same Sessionid compares equal,
			// unlike Registeredsystems, which requires the exact type.
			if ((obj == null) || !(obj is Usersessions)) return false;
			Usersessions castObj = (Usersessions)obj;
			return (castObj != null) && 
				(this._sessionid == castObj.Sessionid);
		}

		/// <summary>
		/// Responsible for hash-key generation (e.g. used for Dictionaries/NHibernate).
		/// </summary>
		/// <returns>string containing hashcode.</returns>
		public override int GetHashCode() {
            // Hashes only Sessionid, consistent with Equals.
            return cyravik.Data.HashCodeHelper.Combine(_sessionid);
		}

		#endregion Methods
	} // Usersessions
}

#pragma warning restore 1591
