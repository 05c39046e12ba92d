/*
 * Represents one item of a constraint: a row linked back to its owning Constr, with a position for
 * ordering, an integer and/or connector, a field number, a short operator string and a comparison
 * value. Setters record real changes in a single flag and throw on over-long strings before
 * assigning anything. Equality needs the same runtime type and matching item ids.
 */
#pragma warning disable 1591

using System;

namespace cyravik.Data.Dal
{
	public class Constritems
	{
		#region Constructors
		public Constritems()
		{
			_constraintitemid = 0;
			_constr = null;
			_position = 0;
			_andor = 0;
			_field = 0;
			_operator = null;
			_value = null;
		}
		#endregion
		
		#region Public Properties
		public virtual int Constraintitemid
		{
			get	{ return _constraintitemid; }
			set { _isChanged |= (_constraintitemid != value); _constraintitemid = value; }
		}
		public virtual Constr Constr
		{
			get	{ return _constr; }
			// The owning constraint is compared by reference, so pointing at another Constr object
			// with the same id still sets the change flag.
			set { _isChanged |= (_constr != value); _constr = value; }
		}
		public virtual int Position
		{
			get	{ return _position; }
			set { _isChanged |= (_position != value); _position = value; }
		}
		public virtual int Andor
		{
			get	{ return _andor; }
			set { _isChanged |= (_andor != value); _andor = value; }
		}
		public virtual int Field
		{
			get	{ return _field; }
			set { _isChanged |= (_field != value); _field = value; }
		}
		public virtual string Operator
		{
			get	{ return _operator; }
			set 
			{
				// Operators may be up to five characters long; six or more throw
				// ArgumentOutOfRangeException carrying the rejected value.
				if(null != value && value.Length > 5) throw new ArgumentOutOfRangeException("Invalid value for Operator", value, value.ToString());
				_isChanged |= (_operator != value); _operator = value; 
			}
		}
		public virtual string Value
		{
			get	{ return _value; }
			set 
			{
				// Values of up to 2000 characters pass, and 2001 throws.
				if(null != value && value.Length > 2000) throw new ArgumentOutOfRangeException("Invalid value for Value", value, value.ToString());
				_isChanged |= (_value != value); _value = value; 
			}
		}
		#endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private int _constraintitemid;
		private Constr _constr;
		private int _position;
		private int _andor;
		private int _field;
		private string _operator;
		private string _value;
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
          if ((obj == null) || (obj.GetType() != GetType())) return false;
          var other = (Constritems)obj;
          return (null != other) &&
            _constraintitemid == other.Constraintitemid;
        }

        public override int GetHashCode()
        {
          // Hashes only the item id, matching the single field Equals compares.
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _constraintitemid
          });
        }
	}
}
