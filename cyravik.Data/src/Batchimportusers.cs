/*
 * Represents a user imported in batch, with credentials kept as a salt and a hashed password, a
 * login switch, contact and type values, and network allow and block lists, all in a mutable,
 * serializable entity. Setters reject over-long strings before touching any state. Otherwise they
 * fold any real change into one change flag that is never cleared here. Identity for Equals and
 * GetHashCode is the batch import user id alone, and MarkAsDeleted flags the object as both
 * deleted and changed.
 */
#pragma warning disable 1591

using System;

namespace cyravik.Data.Dal
{
	[Serializable]
	public class Batchimportusers
	{
		#region Constructors
		/// <summary>
		/// Login is off by default, and fields are set directly, so a new instance starts with
		/// IsChanged false.
		/// </summary>
		public Batchimportusers()
		{
			_batchimportuserid = 0;
			_systemreference = 0;
			_username = null;
			_salt = null;
			_hashedpassword = null;
			_allowlogin = false;
			_batchimportuseremail = null;
			_batchimportusertype = 0;
			_allowednetworks = null;
			_blockednetworks = null;
		}
		#endregion
		
		#region Public Properties
		public virtual int Batchimportuserid
		{
			get	{ return _batchimportuserid; }
			set { _isChanged |= (_batchimportuserid != value); _batchimportuserid = value; }
		}
		public virtual int Systemreference
		{
			get	{ return _systemreference; }
			set { _isChanged |= (_systemreference != value); _systemreference = value; }
		}
		public virtual string Username
		{
			get	{ return _username; }
			set 
			{
				// A value of 256 characters or more throws ArgumentOutOfRangeException before
				// assignment, so neither the field nor the change flag moves; exactly 255 is
				// accepted, and null skips the check.
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Username", value, value.ToString());
				_isChanged |= (_username != value); _username = value; 
			}
		}
		public virtual string Salt
		{
			get	{ return _salt; }
			set 
			{
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Salt", value, value.ToString());
				_isChanged |= (_salt != value); _salt = value; 
			}
		}
		public virtual string Hashedpassword
		{
			get	{ return _hashedpassword; }
			set 
			{
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Hashedpassword", value, value.ToString());
				_isChanged |= (_hashedpassword != value); _hashedpassword = value; 
			}
		}
		public virtual bool Allowlogin
		{
			get	{ return _allowlogin; }
			set { _isChanged |= (_allowlogin != value); _allowlogin = value; }
		}
		public virtual string Batchimportuseremail
		{
			get	{ return _batchimportuseremail; }
			set 
			{
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Batchimportuseremail", value, value.ToString());
				_isChanged |= (_batchimportuseremail != value); _batchimportuseremail = value; 
			}
		}
		public virtual int Batchimportusertype
		{
			get	{ return _batchimportusertype; }
			set { _isChanged |= (_batchimportusertype != value); _batchimportusertype = value; }
		}
		/// <summary>
		/// Unlike the other string properties of this class, the two network lists have no length
		/// limit.
		/// </summary>
		public virtual string Allowednetworks
		{
			get	{ return _allowednetworks; }
			set { _isChanged |= (_allowednetworks != value); _allowednetworks = value; }
		}
		public virtual string Blockednetworks
		{
			get	{ return _blockednetworks; }
			set { _isChanged |= (_blockednetworks != value); _blockednetworks = value; }
		}
		#endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private int _batchimportuserid;
		private int _systemreference;
		private string _username;
		private string _salt;
		private string _hashedpassword;
		private bool _allowlogin;
		private string _batchimportuseremail;
		private int _batchimportusertype;
		private string _allowednetworks;
		private string _blockednetworks;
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
          // Matches by id only, and the is test also accepts derived types; two fresh instances
          // with the default id 0 are equal.
          if ((obj == null) || !(obj is Batchimportusers)) return false;
          var other = (Batchimportusers)obj;
          return (null != other) &&
            _batchimportuserid == other.Batchimportuserid;
        }

        public override int GetHashCode()
        {
          // Hashes the same single id that Equals compares, so equal objects give the same input,
          // but changing the id after putting the object into a hash-based collection changes its
          // hash.
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _batchimportuserid
          });
        }
	}
}
