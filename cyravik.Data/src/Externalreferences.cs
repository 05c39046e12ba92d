/*
 * Holds one external reference record linking an object id and object type to an external
 * reference string and a system reference, with a sticky change flag set by each setter whose
 * value differs and by MarkAsDeleted.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace cyravik.Data.Dal
{
    [Serializable()]
    public class Externalreferences
	{
		private bool _isChanged;
		private bool _isDeleted;
		private  int _object;
		private  int _objecttype;
		private  string _externalreference;
		private  int _systemreference;

		public Externalreferences()
		{
			_isChanged = false;
			_isDeleted = false;
			_object = 0;
			_objecttype = 0;
			_externalreference = null;
			_systemreference = 0;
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
		public virtual int Objecttype
		{
			get { return _objecttype; }
			set 
			{
				_isChanged = _isChanged || _objecttype != value;
                		_objecttype=value;
			}
		}
		public virtual string Externalreference
		{
			get { return _externalreference; }
			set
			{
			    // Null is allowed; a 256-character value throws before assignment, so the field
			    // and the change flag keep their prior state.
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Externalreference", value, value.ToString());
				// string's == compares text ordinally, so re-assigning equal text, even from a
				// different string instance, leaves the flag unchanged.
				_isChanged = _isChanged || _externalreference != value;
                		_externalreference=value;
			}
		}
		public virtual int Systemreference
		{
			get { return _systemreference; }
			set 
			{
				_isChanged = _isChanged || _systemreference != value;
                		_systemreference=value;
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
			if ((obj == null) || !(obj is Externalreferences)) return false;

            Externalreferences cmp = (Externalreferences)obj;
            // Systemreference is left out of identity, so two records differing only there compare
            // equal; the text comparison is case-sensitive.
            return cmp != null &&
                _object == cmp.Object && 
                _objecttype == cmp.Objecttype && 
                _externalreference == cmp.Externalreference; 
		}

		public override int GetHashCode()
		{
            return HashCodeHelper.Combine(_object, _objecttype, _externalreference?.GetHashCode());
		}
	}
}
