/*
 * Holds one stamp record's values and tracks whether any were modified. Each setter raises a
 * changed flag when the new value differs, and MarkAsDeleted sets both the deleted and changed
 * flags. Equality and hashing rest on the stamp id alone.
 */
using System;


namespace cyravik.Data.Dal
{
	public class Stamps
	{
		#region Var

		private bool _isChanged;
		private bool _isDeleted;
		private int _stampid;
		private string _name;
		private string _template;
		private string _thumbnail;
		private int _systemreference;
		private int _isactive;
		private int _position;

		#endregion

		#region Ctor

		public Stamps()
		{
			_stampid = 0;
			_name = null;
			_template = null;
			_thumbnail = null;
			_systemreference = 0;
			_isactive = 0;
			_position = 0;
		}

		#endregion
		#region Props

		public virtual int Stampid
		{
			get
			{
				return _stampid;
			}
			set
			{
				// The compound OR keeps the flag true once any property has changed; assigning the
				// same value again leaves it as it was.
				_isChanged |= (_stampid != value);
				_stampid = value;
			}
		}

		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// String != compares contents, so assigning an equal string built elsewhere does
				// not mark the object changed.
				_isChanged |= (_name != value);
				_name = value;
			}
		}

		public virtual string Template
		{
			get
			{
				return _template;
			}
			set
			{
				_isChanged |= (_template != value);
				_template = value;
			}
		}

		public virtual string Thumbnail
		{
			get
			{
				return _thumbnail;
			}
			set
			{
				_isChanged |= (_thumbnail != value);
				_thumbnail = value;
			}
		}

		public virtual int Systemreference
		{
			get
			{
				return _systemreference;
			}
			set
			{
				_isChanged |= (_systemreference != value);
				_systemreference = value;
			}
		}

		public virtual int Isactive
		{
			get
			{
				return _isactive;
			}
			set
			{
				_isChanged |= (_isactive != value);
				_isactive = value;
			}
		}

		public virtual int Position
		{
			get
			{
				return _position;
			}
			set
			{
				_isChanged |= (_position != value);
				_position = value;
			}
		}


		public virtual bool IsChanged
		{
			get
			{
				return _isChanged;
			}
		}

		public virtual bool IsDeleted
		{
			get
			{
				return _isDeleted;
			}
		}

		#endregion
		#region Methods

		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			_isChanged = true;
		}

		public override bool Equals(Object obj)
		{
			// Only the id is compared, so two new objects both still holding the default id 0
			// count as equal.
			if (this == obj) { return true; }
			if ((obj == null) || (!(obj is Stamps))) { return false; }

			Stamps castObj = (Stamps)obj;
			return ((castObj != null) &&
					(this._stampid == castObj.Stampid));
		}

		public override int GetHashCode()
		{
			// With one value the result is 17 * 31 + id, so id 5 gives 532, and like Equals it
			// depends on the id only.
			return HashCodeHelper.Combine(
				_stampid);
		}

		#endregion
	}
}
