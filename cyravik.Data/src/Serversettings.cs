/*
 * Stores one server setting as a key, a text body and a system reference, identified by its
 * setting id. Setters record real changes in a shared flag, and MarkAsDeleted raises both the
 * deleted and changed flags; nothing shown clears either one.
 */
#pragma warning disable 1591

using System;

namespace cyravik.Data.Dal
{
	public class Serversettings
	{
		#region Constructors
		/// <summary>
		/// Fields are set directly, so a new setting starts with IsChanged false and id 0.
		/// </summary>
		public Serversettings()
		{
			_settingid = 0;
			_settingkey = null;
			_systemreference = 0;
			_settingtext = null;
		}
		#endregion
		
		#region Public Properties
		public virtual int Settingid
		{
			get	{ return _settingid; }
			set { _isChanged |= (_settingid != value); _settingid = value; }
		}
		public virtual string Settingkey
		{
			get	{ return _settingkey; }
			set 
			{
				// Keys are limited to 50 characters; null is allowed and skips the check.
				if(null != value && value.Length > 50) throw new ArgumentOutOfRangeException("Invalid value for Settingkey", value, value.ToString());
				_isChanged |= (_settingkey != value); _settingkey = value; 
			}
		}
		public virtual int Systemreference
		{
			get	{ return _systemreference; }
			set { _isChanged |= (_systemreference != value); _systemreference = value; }
		}
		public virtual string Settingtext
		{
			get	{ return _settingtext; }
			set 
			{
				if(null != value && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Settingtext", value, value.ToString());
				_isChanged |= (_settingtext != value); _settingtext = value; 
			}
		}
		#endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private int _settingid;
		private string _settingkey;
		private int _systemreference;
		private string _settingtext;
		#endregion

		#region Public Methods
		public virtual bool IsChanged { get { return _isChanged; } }
        public virtual bool IsDeleted { get { return _isDeleted; } }

        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }
        #endregion

        public override bool Equals(object obj)
        {
          if (this == obj) return true;
          // Equality depends on the setting id only, not on the key, so two entries with the same
          // key but different ids differ; derived types pass the is test.
          if ((obj == null) || !(obj is Serversettings)) return false;
          var other = (Serversettings)obj;
          return (null != other) &&
            _settingid == other.Settingid;
        }

        public override int GetHashCode()
        {
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _settingid
          });
        }

	}
}
