/*
 * Holds one access-control row as a mutable record: integer codes, a validity window, creator and
 * editor stamps and an optional token. Each setter checks whether the assigned value differs from
 * the stored one and records that, so callers can read IsChanged to decide whether the record
 * needs saving. MarkAsDeleted marks the record for removal. Equals and GetHashCode depend on
 * Securityid alone.
 */
using System;

namespace cyravik.Data.Dal
{
	public class Aclsecurity
	{
		/// <summary>
		/// Set only by a setter that stores a different value and by MarkAsDeleted. No member here
		/// clears it, so once true it stays true, even if a later assignment restores the old
		/// value.
		/// </summary>
		private bool _isChanged;
		private bool _isDeleted;
		
		private int _securityid;
		private int _secobject;
		private int _secuser;
		private int _secrule;
		private int _sectype;
		private int _secright;
		private DateTime _validfrom;
		private DateTime _validto;
		private DateTime _datecreated;
		private int _usercreated;
		private string _createdusername;
		private DateTime? _dateedited;
		private int? _useredited;
		private string _editedusername;
		private Guid? _sectoken;
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Aclsecurity()
		{
			_securityid = 0;
			_secobject = 0;
			_secuser = 0;
			_secrule = 0;
			_sectype = 0;
			_secright = 0;
			// Both validity bounds start at 1 January 1900, so a fresh record has a zero-length
			// window on that date until callers set them.
			_validfrom = new DateTime(1900, 1, 1);
			_validto = new DateTime(1900, 1, 1);
			// Creation time comes from the local clock at construction. Assigning Datecreated
			// afterwards with another time also sets the changed flag.
			_datecreated = DateTime.Now;
			_usercreated = 0;
			_createdusername = null;
			_dateedited = null;
			_useredited = null;
			_editedusername = null;
			_sectoken = null;

		}



		
		public virtual int Securityid
		{
			get { return _securityid; }
			set { _isChanged |= _securityid != value; _securityid = value; }
		}
		
		public virtual int Secobject
		{
			get { return _secobject; }
			set { _isChanged |= _secobject != value; _secobject = value; }
		}
		
		public virtual int Secuser
		{
			get { return _secuser; }
			set { _isChanged |= _secuser != value; _secuser = value; }
		}
		
		public virtual int Secrule
		{
			get { return _secrule; }
			set { _isChanged |= _secrule != value; _secrule = value; }
		}
		
		public virtual int Sectype
		{
			get { return _sectype; }
			set { _isChanged |= _sectype != value; _sectype = value; }
		}
		
		public virtual int Secright
		{
			get { return _secright; }
			set { _isChanged |= _secright != value; _secright = value; }
		}
		
		public virtual DateTime Validfrom
		{
			get { return _validfrom; }
			set { _isChanged |= _validfrom != value; _validfrom = value; }
		}
		
		public virtual DateTime Validto
		{
			get { return _validto; }
			set { _isChanged |= _validto != value; _validto = value; }
		}
		
		public virtual DateTime Datecreated
		{
			get { return _datecreated; }
			set { _isChanged |= _datecreated != value; _datecreated = value; }
		}
		
		public virtual int Usercreated
		{
			get { return _usercreated; }
			set { _isChanged |= _usercreated != value; _usercreated = value; }
		}
		
		public virtual string Createdusername
		{
			get { return _createdusername; }
			// The length check runs before any assignment. A string longer than 255 characters
			// therefore throws and leaves both the field and the changed flag as they were. Null
			// passes the check.
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Createdusername", value, value.ToString()); _isChanged |= _createdusername != value; _createdusername = value; }
		}
		
		public virtual DateTime? Dateedited
		{
			get { return _dateedited; }
			set { _isChanged |= _dateedited != value; _dateedited = value; }
		}
		
		public virtual int? Useredited
		{
			get { return _useredited; }
			set { _isChanged |= _useredited != value; _useredited = value; }
		}
		
		public virtual string Editedusername
		{
			get { return _editedusername; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Editedusername", value, value.ToString()); _isChanged |= _editedusername != value; _editedusername = value; }
		}
		
		public virtual Guid? Sectoken
		{
			get { return _sectoken; }
			set { _isChanged |= _sectoken != value; _sectoken = value; }
		}
		

		
		public virtual bool IsChanged { get { return _isChanged; } }
		public virtual bool IsDeleted { get { return _isDeleted; } }
		
		/// <summary>
		/// Sets the changed flag as well, so a caller that checks only IsChanged still sees the
		/// pending deletion.
		/// </summary>
		public virtual void MarkAsDeleted() 
		{
			_isDeleted = true;
			_isChanged = true;
		}

		/// <summary>
		/// Records are equal when their Securityid values match, whatever else differs. Two newly
		/// built records both hold 0 and so compare equal. The is test also admits subclass
		/// instances.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			if (obj == null || !(obj is Aclsecurity)) return false;
			
			Aclsecurity equalityCheck = (Aclsecurity) obj;

			return ( (equalityCheck != null) && (_securityid == equalityCheck.Securityid) );

		}

		public override int GetHashCode()
		{
			return HashCodeHelper.Combine(_securityid);

		}

	}
}
