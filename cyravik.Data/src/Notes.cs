#pragma warning disable 1591

namespace cyravik.Data.Dal {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Object representation of Entity 'Notes'.<br/>
	/// Table: Notes<br/>
	/// Primary Key: Noteid<br/>
	/// Contains notes for objects<br/>
	/// </summary>
	public class Notes {

		#region Nested classes

		#endregion Nested classes

		#region Variables

		private bool _isChanged;
		private bool _isDeleted;

        private int _noteid;
        private int _object;
        private string _notetext;
        private int? _importance;
        private DateTime _datecreated;
        private DateTime? _dateedited;
        private int _usercreated;
        private string _createdusername;
        private int? _useredited;
        private string _editedusername;
        private int _notestate;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// The created date starts at the 1900-01-01 placeholder. It is not the time of creation.
		/// </summary>
		public Notes() {
            _noteid = 0;
            _object = 0;
            _notetext = null;
            _importance = null;
            _datecreated = new DateTime(1900,1,1);
            _dateedited = null;
            _usercreated = 0;
            _createdusername = null;
            _useredited = null;
            _editedusername = null;
            _notestate = 0;
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Noteid .
		/// </summary>
		public virtual int Noteid {
		    get {
		        return _noteid;
		    }
		    set {
		        _isChanged |= (_noteid != value); _noteid = value;
		    }
		}

		/// <summary>
		/// Object .
		/// </summary>
		public virtual int Object {
		    get {
		        return _object;
		    }
		    set {
		        _isChanged |= (_object != value); _object = value;
		    }
		}

		/// <summary>
		/// Notetext . May not be null. 
		/// </summary>
		public virtual string Notetext {
		    get {
		        return _notetext;
		    }
		    set {
		        // The string length is an int, so this test is never true and note text is
		        // unbounded.
		        if (value != null && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Notetext", value, value.ToString());
				_isChanged |= (_notetext != value); _notetext = value;
		    }
		}

		/// <summary>
		/// Importance . If null no release is being used.
		/// </summary>
		public virtual int? Importance {
		    get {
		        return _importance;
		    }
		    set {
				// Null and 0 are told apart because HasValue is compared as well as the value.
				_isChanged |= !(_importance.GetValueOrDefault() == value.GetValueOrDefault() && _importance.HasValue == value.HasValue); _importance = value;
		    }
		}

		/// <summary>
		/// Datecreated .
		/// </summary>
		public virtual DateTime Datecreated {
		    get {
		        return _datecreated;
		    }
		    set {
		        _isChanged |= (_datecreated != value); _datecreated = value;
		    }
		}

		/// <summary>
		/// Dateedited . If null no release is being used.
		/// </summary>
		public virtual DateTime? Dateedited {
		    get {
		        return _dateedited;
		    }
		    set {
				_isChanged |= !(_dateedited.HasValue == value.HasValue ? (_dateedited.HasValue ? (_dateedited.GetValueOrDefault() == value.GetValueOrDefault()):true) :false); _dateedited = value;
		    }
		}

		/// <summary>
		/// Usercreated .
		/// </summary>
		public virtual int Usercreated {
		    get {
		        return _usercreated;
		    }
		    set {
		        _isChanged |= (_usercreated != value); _usercreated = value;
		    }
		}

		/// <summary>
		/// Createdusername . May not be null. 
		/// </summary>
		public virtual string Createdusername {
		    get {
		        return _createdusername;
		    }
		    set {
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Createdusername", value, value.ToString());
				_isChanged |= (_createdusername != value); _createdusername = value;
		    }
		}

		/// <summary>
		/// Useredited . If null no release is being used.
		/// </summary>
		public virtual int? Useredited {
		    get {
		        return _useredited;
		    }
		    set {
				_isChanged |= !(_useredited.GetValueOrDefault() == value.GetValueOrDefault() && _useredited.HasValue == value.HasValue); _useredited = value;
		    }
		}

		/// <summary>
		/// Editedusername . May not be null. 
		/// </summary>
		public virtual string Editedusername {
		    get {
		        return _editedusername;
		    }
		    set {
		        if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Editedusername", value, value.ToString());
				_isChanged |= (_editedusername != value); _editedusername = value;
		    }
		}

		/// <summary>
		/// Notestate .
		/// </summary>
		public virtual int Notestate {
		    get {
		        return _notestate;
		    }
		    set {
		        _isChanged |= (_notestate != value); _notestate = value;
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
		/// This uses an "is" test, as Usersessions does, so subclass instances can compare equal.
		/// </summary>
		public override bool Equals(object obj) {
			if (this == obj) return true;
			if ((obj == null) || !(obj is Notes)) return false;
			Notes castObj = (Notes)obj;
			return (castObj != null) && 
				(this._noteid == castObj.Noteid);
		}

		/// <summary>
		/// Responsible for hash-key generation (e.g. used for Dictionaries/NHibernate).
		/// </summary>
		/// <returns>string containing hashcode.</returns>
		public override int GetHashCode() {
            return cyravik.Data.HashCodeHelper.Combine(_noteid);
		}

		#endregion Methods
	}
}

#pragma warning restore 1591
