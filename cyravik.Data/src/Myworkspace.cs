#pragma warning disable 1591

namespace cyravik.Data.Dal {
	using System;

	/// <summary>
	/// Object representation of Entity 'Myworkspace'.<br/>
	/// Table: Myworkspace<br/>
	/// Table to hold a user-specific clipboard of objects<br/>
	/// </summary>
	public class Myworkspace {
		#region Variables

		private bool _isChanged;
		private bool _isDeleted;

        private int _object;
        private int _user;
        private DateTime _dateadded;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// The date added defaults to the local time at construction.
		/// </summary>
		public Myworkspace() {
            _object = 0;
            _user = 0;
            _dateadded = DateTime.Now;
		}

		#endregion Constructors

		#region Properties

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
		/// Dateadded .
		/// </summary>
		public virtual DateTime Dateadded {
		    get {
		        return _dateadded;
		    }
		    set {
		        _isChanged |= (_dateadded != value); _dateadded = value;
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
		/// The identity is the pair of object and user, so one object appears at most once per
		/// user. Both values form the hash, and changing either while the entry is in a hashed set
		/// corrupts the lookup.
		/// </summary>
		public override bool Equals(object obj) {
			if (this == obj) return true;
			if ((obj == null) || (obj.GetType() != this.GetType())) return false;
			Myworkspace castObj = (Myworkspace)obj;
			return (castObj != null) && 
				(this._object == castObj.Object)
				&& (this._user == castObj.User)
				;
		}

		/// <summary>
		/// Responsible for hash-key generation (e.g. used for Dictionaries/NHibernate).
		/// </summary>
		/// <returns>string containing hashcode.</returns>
		public override int GetHashCode() {
            return cyravik.Data.HashCodeHelper.Combine(_object, _user);
		}

		#endregion Methods
	}
}
#pragma warning restore 1591
