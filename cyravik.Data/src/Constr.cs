/*
 * Describes a constraint: a named, typed rule owned by a system reference. It is made of ordered
 * item rows and lookup rows, can also carry free text, and can point to a base constraint of the
 * same class. It also holds a security token and audit data for creation and the last edit, with
 * the edit fields nullable so an entity can exist without any edit. As in the sibling entities,
 * setters check lengths where given and fold any real change into one change flag. Identity for
 * Equals and GetHashCode is the constraint id only.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;

namespace cyravik.Data.Dal
{
	public class Constr
	{
		#region Constructors
		public Constr()
		{
			_constrid = 0;
			_constraintname = null;
			_objecttype = 0;
			_constrainttype = null;
			_systemreference = 0;
			_constritems = null;
			_constrlookup = null;
			_complexconstrtext = null;
			_constrstatus = 0;
			_isHierarchic = false;
			_baseconstr = null;
			_sectoken = null;
			// Creation date starts at 1 January 1900 rather than the current time, and edit date,
			// editing user and edited name start null; assigning fields directly keeps IsChanged
			// false.
			_datecreated = new System.DateTime(1900, 1, 1);
			_usercreated = 0;
			_createdusername = null;
			_dateedited = null;
			_useredited = null;
			_editedusername = null;
		}
		#endregion
		
		#region Public Properties
		public virtual int Constrid
		{
			get	{ return _constrid; }
			set { _isChanged |= (_constrid != value); _constrid = value; }
		}
		public virtual string Constraintname
		{
			get	{ return _constraintname; }
			set 
			{
				if(null != value && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Constraintname", value, value.ToString());
				_isChanged |= (_constraintname != value); _constraintname = value; 
			}
		}
		public virtual int Objecttype
		{
			get	{ return _objecttype; }
			set { _isChanged |= (_objecttype != value); _objecttype = value; }
		}
		public virtual string Constrainttype
		{
			get	{ return _constrainttype; }
			set 
			{
				// Constraint type holds at most one character, so a two-character value such as AB
				// throws and leaves the field and change flag as they were.
				if(null != value && value.Length > 1) throw new ArgumentOutOfRangeException("Invalid value for Constrainttype", value, value.ToString());
				_isChanged |= (_constrainttype != value); _constrainttype = value; 
			}
		}
		public virtual int Systemreference
		{
			get	{ return _systemreference; }
			set { _isChanged |= (_systemreference != value); _systemreference = value; }
		}
		/// <summary>
		/// Collections are compared by reference: assigning a different list object marks a change,
		/// but adding to or removing from the current list never calls this setter and leaves the
		/// flag alone.
		/// </summary>
		public virtual IList<Constritems> Constritems
		{
			get	{ return _constritems; }
			set { _isChanged |= (_constritems != value); _constritems = value; }
		}
		public virtual IList<Constrlookup> Constrlookup
		{
			get	{ return _constrlookup; }
			set { _isChanged |= (_constrlookup != value); _constrlookup = value; }
		}
		public virtual string Complexconstrtext
		{
			get	{ return _complexconstrtext; }
			set 
			{
				if(null != value && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Complexconstrtext", value, value.ToString());
				_isChanged |= (_complexconstrtext != value); _complexconstrtext = value; 
			}
		}
		public virtual int Constrstatus
		{
			get	{ return _constrstatus; }
			set { _isChanged |= (_constrstatus != value); _constrstatus = value; }
		}
		public virtual bool IsHierarchic
		{
			get	{ return _isHierarchic; }
			set { _isChanged |= (_isHierarchic != value); _isHierarchic = value; }
		}
		/// <summary>
		/// Constr defines no == operator, so the base constraint is compared by reference, and a
		/// separate object with the same id still counts as a change.
		/// </summary>
		public virtual Constr Baseconstr
		{
			get	{ return _baseconstr; }
			set { _isChanged |= (_baseconstr != value); _baseconstr = value; }
		}
		/// <summary>
		/// Uses lifted comparison on the nullable token: going from null to a Guid, or from one
		/// Guid to another, marks a change, while null to null does not.
		/// </summary>
		public virtual Guid? Sectoken
		{
			get	{ return _sectoken; }
			set { _isChanged |= (_sectoken != value); _sectoken = value; }
		}
		public virtual System.DateTime Datecreated
		{
			get	{ return _datecreated; }
			set { _isChanged |= (_datecreated != value); _datecreated = value; }
		}
		public virtual System.DateTime? Dateedited
		{
			get	{ return _dateedited; }
			set { _isChanged |= (_dateedited != value); _dateedited = value; }
		}
		public virtual int Usercreated
		{
			get	{ return _usercreated; }
			set { _isChanged |= (_usercreated != value); _usercreated = value; }
		}
		public virtual string Createdusername
		{
			get	{ return _createdusername; }
			set 
			{
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Createdusername", value, value.ToString());
				_isChanged |= (_createdusername != value); _createdusername = value; 
			}
		}
		public virtual int? Useredited
		{
			get	{ return _useredited; }
			set { _isChanged |= (_useredited != value); _useredited = value; }
		}
		public virtual string Editedusername
		{
			get	{ return _editedusername; }
			set 
			{
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Editedusername", value, value.ToString());
				_isChanged |= (_editedusername != value); _editedusername = value; 
			}
		}
		#endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private int _constrid;
		private string _constraintname;
		private int _objecttype;
		private string _constrainttype;
		private int _systemreference;
		private IList<Constritems> _constritems;
		private IList<Constrlookup> _constrlookup;
		private string _complexconstrtext;
		private int _constrstatus;
		private bool _isHierarchic;
		private Constr _baseconstr;
		private Guid? _sectoken;
		private System.DateTime _datecreated;
		private int _usercreated;
		private string _createdusername;
		private System.DateTime? _dateedited;
		private int? _useredited;
		private string _editedusername;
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
          // Requires the exact same runtime type, then compares ids, so two unsaved instances with
          // id 0 are equal.
          if ((obj == null) || (obj.GetType() != GetType())) return false;
          var other = (Constr)obj;
          return (null != other) &&
            _constrid == other.Constrid;
        }

        public override int GetHashCode()
        {
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _constrid
          });
        }

	}
}
