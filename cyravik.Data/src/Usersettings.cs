/*
 * Holds one stored setting: an id, a key of up to 50 characters, an integer for the user and free
 * text. Any setter that changes a value raises a dirty flag, and equality is by id alone.
 */
using System;
using NHibernate;
namespace cyravik.Data.Dal
{
    public class Usersettings
    {
        private bool _isChanged;
        private bool _isDeleted;

        private int _settingid;
        private string _settingkey;
        private int _user;
        private string _settingtext;
        private string _settingsguid;

		public Usersettings()
		{
			this._settingid = 0;
			this._settingkey = null;
			this._user = 0;
			this._settingtext = null;
		}

		public virtual int Settingid
		{ 
			get { return this._settingid; }
			set
			{
				this._isChanged |= !true.Equals(_settingid == value);
                this._settingid = value;
			}
		}

		public virtual string Settingkey
		{ 
			get { return this._settingkey; }
			set
			{
				// Null is allowed; a 51-character key throws and nothing is assigned.
				if (value != null && value.Length > 50)
					throw new ArgumentOutOfRangeException("Invalid value for Settingkey", value, value.ToString());

				_isChanged |= _settingkey != value;
                this._settingkey = value;
			}
		}

		public virtual int User
		{ 
			get { return this._user; }
			set
			{
				// Raises the flag only when the integer differs, e.g. 3 to 4 but not 3 to 3.
				this._isChanged |= !true.Equals(_user == value);
                this._user = value;
			}
		}

		public virtual string Settingtext
		{ 
			get { return this._settingtext; }
			set
			{
				if (value != null && value.Length > int.MaxValue)
					throw new ArgumentOutOfRangeException("Invalid value for Settingtext", value, value.ToString());

				_isChanged |= _settingtext != value;
                this._settingtext = value;
			}
		}

		public virtual bool IsChanged
		{
			get { return _isChanged; }
		}

		public virtual bool IsDeleted
		{
			get { return _isDeleted; }
		}

		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			_isChanged = true;
		}

		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			// The is test lets a derived instance equal this one when the ids match.
			if (obj == null || !(obj is Usersettings)) return false;

			Usersettings other = obj as Usersettings;
      			
			return other != null
				&& _settingid == other.Settingid;
		}

		public override int GetHashCode()
		{
			// Built from the id only, so two unsaved settings both at 0 share a hash and are
			// equal.
			return HashCodeHelper.Combine(new int?[] {
				_settingid});
		}
    }
}
