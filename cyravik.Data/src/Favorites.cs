/*
 * Represents one pairing of two integer values with change and deletion tracking. Each setter
 * raises a shared dirty flag only when the new value differs, and MarkAsDeleted raises both flags.
 * Equals and GetHashCode use both integers together, so the pair itself acts as the identity.
 */
using System;
using NHibernate;
namespace cyravik.Data.Dal
{
    public class Favorites
    {
        private bool _isChanged;
        private bool _isDeleted;

        private int _favobject;
        private int _favuser;

		public Favorites()
		{
			this._favobject = 0;
			this._favuser = 0;
		}

		public virtual int Favobject
		{ 
			get { return this._favobject; }
			set
			{
				// Setting the same value again leaves the flag as it was; once raised, nothing
				// here clears it.
				this._isChanged |= !true.Equals(_favobject == value);
                this._favobject = value;
			}
		}

		public virtual int Favuser
		{ 
			get { return this._favuser; }
			set
			{
				this._isChanged |= !true.Equals(_favuser == value);
                this._favuser = value;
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
			if (obj == null || obj.GetType() != GetType()) return false;

			Favorites other = obj as Favorites;
      			
			return other != null
				&& _favobject == other.Favobject
				&& _favuser == other.Favuser;
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.Combine(new int?[] {
				_favobject,
				_favuser});
		}
    }
}
