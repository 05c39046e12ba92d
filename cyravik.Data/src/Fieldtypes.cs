/*
 * Holds an integer id plus two strings capped at 50 characters. It tracks whether any setter
 * changed a value and whether the row was marked deleted, and equality and hashing rest on the id
 * alone.
 */
using System;
using NHibernate;
namespace cyravik.Data.Dal
{
    public class Fieldtypes
    {
        private bool _isChanged;
        private bool _isDeleted;

        private int _fieldtypeid;
        private string _name;
        private string _table;

		public Fieldtypes()
		{
			this._fieldtypeid = 0;
			this._name = null;
			this._table = null;
		}

		public virtual int Fieldtypeid
		{ 
			get { return this._fieldtypeid; }
			set
			{
				this._isChanged |= !true.Equals(_fieldtypeid == value);
                this._fieldtypeid = value;
			}
		}

		public virtual string Name
		{ 
			get { return this._name; }
			set
			{
				// Null passes; 51 or more characters throws before assignment, leaving the old
				// value and the flag intact.
				if (value != null && value.Length > 50)
					throw new ArgumentOutOfRangeException("Invalid value for Name", value, value.ToString());

				// String != compares contents, so an equal but distinct string does not raise the
				// flag.
				_isChanged |= _name != value;
                this._name = value;
			}
		}

		public virtual string Table
		{ 
			get { return this._table; }
			set
			{
				if (value != null && value.Length > 50)
					throw new ArgumentOutOfRangeException("Invalid value for Table", value, value.ToString());

				_isChanged |= _table != value;
                this._table = value;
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
			// The runtime types must match exactly, so a derived instance never equals a
			// Fieldtypes even with the same id.
			if (obj == null || obj.GetType() != GetType()) return false;

			Fieldtypes other = obj as Fieldtypes;
      			
			return other != null
				&& _fieldtypeid == other.Fieldtypeid;
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.Combine(new int?[] {
				_fieldtypeid});
		}
    }
}
