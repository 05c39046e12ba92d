/*
 * Holds one row of authentication module settings as a mutable entity whose identity is its
 * integer configuration id. Every property setter compares the incoming value with the stored one
 * and ORs the result into a shared change flag. That flag turns true on the first real change, and
 * nothing here turns it back off. MarkAsDeleted sets both the deleted and changed flags, and
 * Equals and GetHashCode both look only at the configuration id.
 */
#pragma warning disable 1591

using System;

namespace cyravik.Data.Dal
{
	public class Authenticationmoduleconfiguration
	{
		#region Constructors
		/// <summary>
		/// Assigns fields directly rather than through the setters, so a freshly built instance
		/// reports IsChanged as false.
		/// </summary>
		public Authenticationmoduleconfiguration()
		{
			_configurationid = 0;
			_systemreference = 0;
            _authenticationmodulename = null;
			_authenticationmoduleclass = null;
			_configuration = null;
			_isactive = 0;
			_position = 0;
			_allowednetworks = null;
			_blockednetworks = null;
		}
		#endregion
		
		#region Public Properties

        public virtual int Configurationid
		{
			get	{ return _configurationid; }
			// Example: setting 5 when the id is already 5 leaves the flag as it was, while setting
			// 6 turns it true, and it stays true even if 5 is set back afterwards.
			set { _isChanged |= (_configurationid != value); _configurationid = value; }
		}

		public virtual int Systemreference
		{
			get	{ return _systemreference; }
			set { _isChanged |= (_systemreference != value); _systemreference = value; }
		}

		public virtual string Authenticationmodulename
		{
			get	{ return _authenticationmodulename; }
			set 
			{
				// String inequality compares contents, so assigning an equal but separate string
				// does not mark the entity changed.
				_isChanged |= (_authenticationmodulename != value); _authenticationmodulename = value; 
			}
		}

		public virtual string Authenticationmoduleclass
		{
			get	{ return _authenticationmoduleclass; }
			set 
			{
				_isChanged |= (_authenticationmoduleclass != value); _authenticationmoduleclass = value; 
			}
		}


		public virtual string Configuration
		{
			get	{ return _configuration; }
			set 
			{
				_isChanged |= (_configuration != value); _configuration = value; 
			}
		}
		public virtual int Isactive
		{
			get	{ return _isactive; }
			set { _isChanged |= (_isactive != value); _isactive = value; }
		}
		public virtual int Position
		{
            get { return _position; }
			set { _isChanged |= (_position != value); _position = value; }
		}
		public virtual string Allowednetworks
		{
			get	{ return _allowednetworks; }
			set 
			{
				_isChanged |= (_allowednetworks != value); _allowednetworks = value; 
			}
		}
		public virtual string Blockednetworks
		{
			get	{ return _blockednetworks; }
			set 
			{
				_isChanged |= (_blockednetworks != value); _blockednetworks = value; 
			}
		}
		#endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private int _configurationid;
		private int _systemreference;
		private string _authenticationmoduleclass;
		private string _authenticationmodulename;
		private int _isactive;
		private int _position;
		private string _configuration;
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
          // The is test lets an instance of a derived type compare equal to this type when the ids
          // match, and two new instances that both still hold id 0 compare equal.
          if ((obj == null) ||
            !(obj is Authenticationmoduleconfiguration)) return false;
          var other = (Authenticationmoduleconfiguration)obj;
          return (null != other) &&
            _configurationid == other.Configurationid;
        }

        public override int GetHashCode()
        {
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _configurationid
          });
        }

	}
}
