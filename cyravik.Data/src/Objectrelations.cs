using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// A link from one object to another (dwadmin.objectrelations). A relation is identified by
    /// its source object, related object and type; there is no separate id column.
    /// </summary>
    [Serializable()]
    public class Objectrelations
	{
		private bool _isChanged;
		private bool _isDeleted;
		private  Objects _sourceobject;
		private  Objects _relatedobject;
		private  int _relationtype;
		private  int _usercreated;
		private  string _usercreatedname;
		private  DateTime _datecreated;
		private  int? _useredited;
		private  string _usereditedname;
		private  DateTime? _dateedited;
		private  string _relationcomment;

		public Objectrelations()
		{
			_isChanged = false;
			_isDeleted = false;
			_sourceobject = null;
			_relatedobject = null;
			_relationtype = 0;
			_usercreated = 0;
			_usercreatedname = null;
			_datecreated = DateTime.MinValue;
			_useredited = null;
			_usereditedname = null;
			_dateedited = null;
			_relationcomment = null;
		}

		public virtual Objects Sourceobject
		{
			get { return _sourceobject; }
			set
			{
				_isChanged = _isChanged || _sourceobject != value;
                		_sourceobject=value;
			}
		}
		public virtual Objects Relatedobject
		{
			get { return _relatedobject; }
			set
			{
				_isChanged = _isChanged || _relatedobject != value;
                		_relatedobject=value;
			}
		}
		public virtual int Relationtype
		{
			get { return _relationtype; }
			set
			{
				_isChanged = _isChanged || _relationtype != value;
                		_relationtype=value;
			}
		}
		public virtual int Usercreated
		{
			get { return _usercreated; }
			set
			{
				_isChanged = _isChanged || _usercreated != value;
                		_usercreated=value;
			}
		}
		public virtual string Usercreatedname
		{
			get { return _usercreatedname; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Usercreatedname", value, value.ToString());
				_isChanged = _isChanged || _usercreatedname != value;
                		_usercreatedname=value;
			}
		}
		public virtual DateTime Datecreated
		{
			get { return _datecreated; }
			set
			{
				_isChanged = _isChanged || _datecreated != value;
                		_datecreated=value;
			}
		}
		public virtual int? Useredited
		{
			get { return _useredited; }
			set
			{
				_isChanged = _isChanged || _useredited != value;
                		_useredited=value;
			}
		}
		public virtual string Usereditedname
		{
			get { return _usereditedname; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Usereditedname", value, value.ToString());
				_isChanged = _isChanged || _usereditedname != value;
                		_usereditedname=value;
			}
		}
		public virtual DateTime? Dateedited
		{
			get { return _dateedited; }
			set
			{
				_isChanged = _isChanged || _dateedited != value;
                		_dateedited=value;
			}
		}
		public virtual string Relationcomment
		{
			get { return _relationcomment; }
			set
			{
			    if (value != null && value.Length > 2000)
					throw new System.ArgumentOutOfRangeException("Invalid value for Relationcomment", value, value.ToString());
				_isChanged = _isChanged || _relationcomment != value;
                		_relationcomment=value;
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
		/// <summary>
		/// The key is source object, related object and relation type.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (this == obj) return true;
			if ((obj == null) || !(obj is Objectrelations)) return false;

            Objectrelations cmp = (Objectrelations)obj;
            return cmp != null &&
                Equals(_sourceobject, cmp.Sourceobject) && 
                Equals(_relatedobject, cmp.Relatedobject) && 
                _relationtype == cmp.Relationtype; 
		}

		public override int GetHashCode()
		{
            return HashCodeHelper.Combine(_sourceobject?.Objectid, _relatedobject?.Objectid, _relationtype);
		}
	}
 }
