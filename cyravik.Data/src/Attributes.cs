/*
 * Holds in-memory records of extended attribute values, each tying an Objects instance and an
 * Objecttypedefinition to a value. The abstract base carries all state and logic for the bool,
 * currency, datetime, numeric and string variants, which add nothing beyond their type. The image
 * variant stands apart: it is keyed by plain ints and holds a byte array. Every setter ORs a
 * sticky change flag, and MarkAsDeleted sets both flags, so callers read IsChanged and IsDeleted
 * to decide what to write back. Equality and hashing rest on the object/definition pair alone.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace cyravik.Data.Dal
{
    [Serializable()]
    public abstract class Extendedattributes
	{
		/// <summary>
		/// Sticky: setters only ever turn it on and no member of this class turns it off, so
		/// assigning a field back to its first value still leaves the record marked changed.
		/// </summary>
		private bool _isChanged;
		private bool _isDeleted;
		private  Objects _object;
		private  Objecttypedefinition _objecttypedefinition;
		private  object _value;

		public Extendedattributes()
		{
			_isChanged = false;
			_isDeleted = false;
			_object = null;
			_objecttypedefinition = null;
			_value = null;
		}

		public virtual Objects Object
		{
			get { return _object; }
			set 
			{
				_isChanged = _isChanged || _object != value;
                		_object=value;
			}
		}
		public virtual Objecttypedefinition Objecttypedefinition
		{
			get { return _objecttypedefinition; }
			set 
			{
				_isChanged = _isChanged || _objecttypedefinition != value;
                		_objecttypedefinition=value;
			}
		}
		public virtual object Value
		{
			get { return _value; }
			// Assigning a different Value sets the change flag, as Object, Objecttypedefinition
			// and MarkAsDeleted do.
			set
			{
				// object.Equals compares boxed values by content, so setting 5 when 5 is stored
				// leaves the flag alone, and setting null over null counts as equal too.
				_isChanged = _isChanged || !object.Equals(_value, value);
                		_value=value;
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
		public override bool Equals(Object obj)
		{
			if (this == obj) return true;
			// The type test is against the abstract base, so a bool and a string attribute for the
			// same object and definition compare equal; Value and both flags are ignored.
			if ((obj == null) || !(obj is Extendedattributes)) return false;

            Extendedattributes cmp = (Extendedattributes)obj;
            return cmp != null &&
                _object == cmp.Object && 
                _objecttypedefinition == cmp.Objecttypedefinition; 
		}

		public override int GetHashCode()
		{
            // Hashes the ids rather than the instances; ?. passes null for an unset Object or
            // definition instead of dereferencing it.
            return HashCodeHelper.Combine(_object?.Objectid, _objecttypedefinition?.Objecttypedefinitionid);
		}
		public override string ToString() 
		{
			// With object id 12 and definition id 3 this yields "O12-OTD3"; if either is unset,
			// the default type-name string is returned.
			if (_object != null && _objecttypedefinition != null)
			{
				return string.Format("O{0}-OTD{1}", 
					_object.Objectid, 
					_objecttypedefinition.Objecttypedefinitionid);
			}
			else return base.ToString();
		}
	}

    [Serializable()]
    public class Extendedboolattributes : Extendedattributes
    {        public Extendedboolattributes() : base()
        {
        }
    }

    [Serializable()]
    public class Extendedcurrencyattributes : Extendedattributes
    {        public Extendedcurrencyattributes() : base()
        {
        }
    }

    [Serializable()]
    public class Extendeddatetimeattributes : Extendedattributes
    {        public Extendeddatetimeattributes() : base()
        {
        }
    }

    [Serializable()]
    public class Extendedimageattributes
	{
		private bool _isChanged;
		private bool _isDeleted;
		private  int _object;
		private  int _objecttypedefinition;
		private  byte[] _value;

		public Extendedimageattributes()
		{
			_isChanged = false;
			_isDeleted = false;
			_object = 0;
			_objecttypedefinition = 0;
			// Value starts as an empty array rather than null, though the setter still accepts
			// null.
			_value = new byte[0];
		}

		public virtual int Object
		{
			get { return _object; }
			set 
			{
				_isChanged = _isChanged || _object != value;
                		_object=value;
			}
		}
		public virtual int Objecttypedefinition
		{
			get { return _objecttypedefinition; }
			set 
			{
				_isChanged = _isChanged || _objecttypedefinition != value;
                		_objecttypedefinition=value;
			}
		}
		public virtual byte[] Value
		{
			get { return _value; }
			set
			{
			    if (value != null && value.Length > 2147483647)
					throw new System.ArgumentOutOfRangeException("Invalid value for Value", value, value.ToString());
				// Arrays have no == overload, so this is a reference test: a new array with
				// identical bytes marks the record changed, while editing the current array in
				// place does not.
				_isChanged = _isChanged || _value != value;
                		_value=value;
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
		public override bool Equals(Object obj)
		{
			if (this == obj) return true;
			if ((obj == null) || !(obj is Extendedimageattributes)) return false;

            Extendedimageattributes cmp = (Extendedimageattributes)obj;
            return cmp != null &&
                _object == cmp.Object && 
                _objecttypedefinition == cmp.Objecttypedefinition; 
		}

		public override int GetHashCode()
		{
            return HashCodeHelper.Combine(_object, _objecttypedefinition);
		}
	}

    [Serializable()]
    public class Extendednumericattributes : Extendedattributes
    {        public Extendednumericattributes() : base()
        {
        }
    }

    [Serializable()]
    public class Extendedstringattributes : Extendedattributes
    {        public Extendedstringattributes() : base()
        {
        }
    }
 }
