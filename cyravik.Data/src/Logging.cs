#pragma warning disable 1591

namespace cyravik.Data.Dal {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Object representation of Entity 'Logging'.<br/>
	/// Table: Logging<br/>
	/// Primary Key: Loggingid<br/>
	/// Puts all replevant events into that table for the logview/watches functionality<br/>
	/// </summary>
	public class Logging {
		#region Variables

		private bool _isChanged;
		private bool _isDeleted;

        private int _loggingid;
        private int _loggingevent;
        private int? _object;
        private int _actinguser;
        private string _actingusername;
        private int? _version;
        private DateTime _eventraisedtimestamp;
        private string _eventcomment;
        private int _metadataavailable;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// The timestamp defaults to local DateTime.Now at construction, not at save time. It can
		/// be overwritten through Eventraisedtimestamp.
		/// </summary>
		public Logging() {
            _loggingid = 0;
            _loggingevent = 0;
            _object = null;
            _actinguser = 0;
            _actingusername = null;
            _version = null;
            _eventraisedtimestamp = DateTime.Now;
            _eventcomment = null;
            _metadataavailable = 0;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Loggingid .
		/// </summary>
		public virtual int Loggingid {
		    get {
		        return _loggingid;
		    }
		    set {
		        _isChanged |= (_loggingid != value); _loggingid = value;
		    }
		}

		/// <summary>
		/// Loggingevent .
		/// </summary>
		public virtual int Loggingevent {
		    get {
		        return _loggingevent;
		    }
		    set {
		        _isChanged |= (_loggingevent != value); _loggingevent = value;
		    }
		}

		/// <summary>
		/// Object . If null no release is being used.
		/// </summary>
		public virtual int? Object {
		    get {
		        return _object;
		    }
		    set {
				// This is equivalent to the nullable test used for dates. A change between null
				// and 0 sets the flag because HasValue differs even though GetValueOrDefault
				// matches.
				_isChanged |= !(_object.GetValueOrDefault() == value.GetValueOrDefault() && _object.HasValue == value.HasValue); _object = value;
		    }
		}

		/// <summary>
		/// Actinguser .
		/// </summary>
		public virtual int Actinguser {
		    get {
		        return _actinguser;
		    }
		    set {
		        _isChanged |= (_actinguser != value); _actinguser = value;
		    }
		}

		/// <summary>
		/// Actingusername . May not be null. 
		/// </summary>
		public virtual string Actingusername {
		    get {
		        return _actingusername;
		    }
		    set {
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Actingusername", value, value.ToString());
				_isChanged |= (_actingusername != value); _actingusername = value;
		    }
		}

		/// <summary>
		/// Version . If null no release is being used.
		/// </summary>
		public virtual int? Version {
		    get {
		        return _version;
		    }
		    set {
				_isChanged |= !(_version.GetValueOrDefault() == value.GetValueOrDefault() && _version.HasValue == value.HasValue); _version = value;
		    }
		}

		/// <summary>
		/// Eventraisedtimestamp .
		/// </summary>
		public virtual DateTime Eventraisedtimestamp {
		    get {
		        return _eventraisedtimestamp;
		    }
		    set {
		        _isChanged |= (_eventraisedtimestamp != value); _eventraisedtimestamp = value;
		    }
		}

		/// <summary>
		/// Eventcomment . May not be null. 
		/// </summary>
		public virtual string Eventcomment {
		    get {
		        return _eventcomment;
		    }
		    set {
		        // Comments are capped at 2000 characters. A longer one throws and leaves the entry
		        // unchanged.
		        if (value != null && value.Length > 2000) throw new ArgumentOutOfRangeException("Invalid value for Eventcomment", value, value.ToString());
				_isChanged |= (_eventcomment != value); _eventcomment = value;
		    }
		}

		/// <summary>
		/// Metadataavailable .
		/// </summary>
		public virtual int MetadataAvailable {
		    get {
		        return _metadataavailable;
		    }
		    set {
		        _isChanged |= (_metadataavailable != value); _metadataavailable = value;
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

		public virtual void MarkAsDeleted() {
		    _isDeleted = true;
		    _isChanged = true;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Equality uses only Loggingid, so any two unsaved entries with id 0 are equal.
		/// </summary>
		public override bool Equals(object obj) {
			if (this == obj) return true;
			if ((obj == null) || (obj.GetType() != this.GetType())) return false;
			Logging castObj = (Logging)obj;
			return (castObj != null) && 
				(this._loggingid == castObj.Loggingid);
		}

		/// <summary>
		/// Responsible for hash-key generation (e.g. used for Dictionaries/NHibernate).
		/// </summary>
		/// <returns>string containing hashcode.</returns>
		public override int GetHashCode() {
            return cyravik.Data.HashCodeHelper.Combine(_loggingid);
		}

		#endregion Methods
	}
}

#pragma warning restore 1591
