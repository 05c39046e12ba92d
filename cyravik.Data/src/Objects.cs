/*
 * Holds two shapes of an object record with a parent link: a flat form whose parent is an int id,
 * and a form whose parent is a reference to the flat type. Both carry object type, absolute and
 * object-type paths, a system reference, an int update marker and a level. Both track edits with a
 * sticky change flag and a delete flag. Equality and hashing in each use Objectid alone.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace cyravik.Data.Dal
{
    [Serializable()]
    public class ObjectsMaintenanceParent
	{
		/// <summary>
		/// Sticky: each setter only ORs it with whether the value differs, and no member here
		/// resets it.
		/// </summary>
		private bool _isChanged;
		private bool _isDeleted;
		private  int _objectid;
		private  int _parentobject;
		private  int _objecttype;
		private  string _abspath;
		private  string _otpath;
		private  int _systemreference;
		private  int _updateabspath;
		private  int _lvl;

		public ObjectsMaintenanceParent()
		{
			_isChanged = false;
			_isDeleted = false;
			_objectid = 0;
			_parentobject = 0;
			_objecttype = 0;
			_abspath = null;
			_otpath = null;
			_systemreference = 0;
			_updateabspath = 0;
			_lvl = 0;
		}

		public virtual int Objectid
		{
			get { return _objectid; }
			set 
			{
				_isChanged = _isChanged || _objectid != value;
                		_objectid=value;
			}
		}
		public virtual int Parentobject
		{
			get { return _parentobject; }
			set 
			{
				_isChanged = _isChanged || _parentobject != value;
                		_parentobject=value;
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
		public virtual string Abspath
		{
			get { return _abspath; }
			set
			{
			    // Null passes; a path of 801 characters or more throws before assignment, so the
			    // field and the flag stay as they were.
			    if (value != null && value.Length > 800)
					throw new System.ArgumentOutOfRangeException("Invalid value for Abspath", value, value.ToString());
				_isChanged = _isChanged || _abspath != value;
                		_abspath=value;
			}
		}
		public virtual string Otpath
		{
			get { return _otpath; }
			set
			{
			    if (value != null && value.Length > 800)
					throw new System.ArgumentOutOfRangeException("Invalid value for Otpath", value, value.ToString());
				_isChanged = _isChanged || _otpath != value;
                		_otpath=value;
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
		public virtual int Updateabspath
		{
			get { return _updateabspath; }
			set 
			{
				_isChanged = _isChanged || _updateabspath != value;
                		_updateabspath=value;
			}
		}
		public virtual int Lvl
		{
			get { return _lvl; }
			set 
			{
				_isChanged = _isChanged || _lvl != value;
                		_lvl=value;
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
			if ((obj == null) || !(obj is ObjectsMaintenanceParent)) return false;

            ObjectsMaintenanceParent cmp = (ObjectsMaintenanceParent)obj;
            // Paths, level and parent play no part, so two instances with the same Objectid
            // compare equal whatever else differs.
            return cmp != null &&
                _objectid == cmp.Objectid; 
		}

		public override int GetHashCode()
		{
            return HashCodeHelper.Combine(_objectid);
		}
	}
    [Serializable()]
    public class ObjectsMaintenance
	{
		private bool _isChanged;
		private bool _isDeleted;
		private  int _objectid;
		/// <summary>
		/// Starts null and holds the flat parent type rather than another ObjectsMaintenance, so
		/// the parent's own parent is only an int id.
		/// </summary>
		private  ObjectsMaintenanceParent _parentobject;
		private  int _objecttype;
		private  string _abspath;
		private  string _otpath;
		private  int _systemreference;
		private  int _updateabspath;
		private  int _lvl;

		public ObjectsMaintenance()
		{
			_isChanged = false;
			_isDeleted = false;
			_objectid = 0;
			_parentobject = null;
			_objecttype = 0;
			_abspath = null;
			_otpath = null;
			_systemreference = 0;
			_updateabspath = 0;
			_lvl = 0;
		}

		public virtual int Objectid
		{
			get { return _objectid; }
			set 
			{
				_isChanged = _isChanged || _objectid != value;
                		_objectid=value;
			}
		}
		public virtual ObjectsMaintenanceParent Parentobject
		{
			get { return _parentobject; }
			set 
			{
				// ObjectsMaintenanceParent does not overload ==, so this is a reference test:
				// assigning a different instance with the same Objectid still marks this record
				// changed, and edits made inside the parent instance do not.
				_isChanged = _isChanged || _parentobject != value;
                		_parentobject=value;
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
		public virtual string Abspath
		{
			get { return _abspath; }
			set
			{
			    // Same 800-character ceiling as the flat type's Abspath.
			    if (value != null && value.Length > 800)
					throw new System.ArgumentOutOfRangeException("Invalid value for Abspath", value, value.ToString());
				_isChanged = _isChanged || _abspath != value;
                		_abspath=value;
			}
		}
		public virtual string Otpath
		{
			get { return _otpath; }
			set
			{
			    if (value != null && value.Length > 800)
					throw new System.ArgumentOutOfRangeException("Invalid value for Otpath", value, value.ToString());
				_isChanged = _isChanged || _otpath != value;
                		_otpath=value;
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
		public virtual int Updateabspath
		{
			get { return _updateabspath; }
			set 
			{
				_isChanged = _isChanged || _updateabspath != value;
                		_updateabspath=value;
			}
		}
		public virtual int Lvl
		{
			get { return _lvl; }
			set 
			{
				_isChanged = _isChanged || _lvl != value;
                		_lvl=value;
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

		/// <summary>
		/// Marks only this record; the referenced parent's flags are untouched.
		/// </summary>
		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			_isChanged = true;
		}
		public override bool Equals(Object obj)
		{
			if (this == obj) return true;
			if ((obj == null) || !(obj is ObjectsMaintenance)) return false;

            ObjectsMaintenance cmp = (ObjectsMaintenance)obj;
            // The parent is not compared, so a record moved under a new parent still equals its
            // old self while Objectid is unchanged.
            return cmp != null &&
                _objectid == cmp.Objectid; 
		}

		public override int GetHashCode()
		{
            // Uses the same key as the flat type, but Equals requires an ObjectsMaintenance, so an
            // ObjectsMaintenance never equals an ObjectsMaintenanceParent with the same id.
            return HashCodeHelper.Combine(_objectid);
		}
	}
 }
