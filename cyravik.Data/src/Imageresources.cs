/*
 * Holds an image resource record: an id, a type, a MIME type, a name, a description and five byte
 * arrays named by size. Each setter ORs a change flag that none of the class's members clear.
 * MarkAsDeleted sets that flag along with the deleted flag, so IsChanged and IsDeleted tell a
 * caller what state the record has reached. Equality and hashing use the id alone.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace cyravik.Data.Dal
{
    [Serializable()]
    public class Imageresources
	{
		private bool _isChanged;
		private bool _isDeleted;
		/// <summary>
		/// Sole identity key: two unsaved records both at 0 compare equal, and changing it after
		/// the record is placed in a hash-based collection leaves it under its old hash.
		/// </summary>
		private  int _imageresourceid;
		private  int _imagetype;
		private  string _mimetype;
		private  string _name;
		private  string _description;
		private  byte[] _imgsmall;
		private  byte[] _imgsmallselected;
		private  byte[] _imgmedium;
		private  byte[] _imglarge;
		private  byte[] _imgxlarge;

		public Imageresources()
		{
			_isChanged = false;
			_isDeleted = false;
			_imageresourceid = 0;
			_imagetype = 0;
			_mimetype = null;
			_name = null;
			_description = null;
			// All five image arrays start empty rather than null, so Length on a new record reads
			// 0; the setters still accept null, after which reading Length throws.
			_imgsmall = new byte[0];
			_imgsmallselected = new byte[0];
			_imgmedium = new byte[0];
			_imglarge = new byte[0];
			_imgxlarge = new byte[0];
		}

		public virtual int Imageresourceid
		{
			get { return _imageresourceid; }
			set 
			{
				_isChanged = _isChanged || _imageresourceid != value;
                		_imageresourceid=value;
			}
		}
		public virtual int Imagetype
		{
			get { return _imagetype; }
			set 
			{
				_isChanged = _isChanged || _imagetype != value;
                		_imagetype=value;
			}
		}
		public virtual string Mimetype
		{
			get { return _mimetype; }
			set
			{
			    // Null passes the check; a value of 256 characters or more throws before
			    // assignment, leaving the field and the flag as they were.
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Mimetype", value, value.ToString());
				_isChanged = _isChanged || _mimetype != value;
                		_mimetype=value;
			}
		}
		public virtual string Name
		{
			get { return _name; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Name", value, value.ToString());
				_isChanged = _isChanged || _name != value;
                		_name=value;
			}
		}
		public virtual string Description
		{
			get { return _description; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Description", value, value.ToString());
				_isChanged = _isChanged || _description != value;
                		_description=value;
			}
		}
		public virtual byte[] Imgsmall
		{
			get { return _imgsmall; }
			set
			{
			    if (value != null && value.Length > 2147483647)
					throw new System.ArgumentOutOfRangeException("Invalid value for Imgsmall", value, value.ToString());
				// Reference comparison: assigning a fresh copy of the same bytes marks the record
				// changed, while writing into the existing array does not.
				_isChanged = _isChanged || _imgsmall != value;
                		_imgsmall=value;
			}
		}
		public virtual byte[] Imgsmallselected
		{
			get { return _imgsmallselected; }
			set
			{
			    if (value != null && value.Length > 2147483647)
					throw new System.ArgumentOutOfRangeException("Invalid value for Imgsmallselected", value, value.ToString());
				_isChanged = _isChanged || _imgsmallselected != value;
                		_imgsmallselected=value;
			}
		}
		public virtual byte[] Imgmedium
		{
			get { return _imgmedium; }
			set
			{
			    if (value != null && value.Length > 2147483647)
					throw new System.ArgumentOutOfRangeException("Invalid value for Imgmedium", value, value.ToString());
				_isChanged = _isChanged || _imgmedium != value;
                		_imgmedium=value;
			}
		}
		public virtual byte[] Imglarge
		{
			get { return _imglarge; }
			set
			{
			    if (value != null && value.Length > 2147483647)
					throw new System.ArgumentOutOfRangeException("Invalid value for Imglarge", value, value.ToString());
				_isChanged = _isChanged || _imglarge != value;
                		_imglarge=value;
			}
		}
		public virtual byte[] Imgxlarge
		{
			get { return _imgxlarge; }
			set
			{
			    if (value != null && value.Length > 2147483647)
					throw new System.ArgumentOutOfRangeException("Invalid value for Imgxlarge", value, value.ToString());
				_isChanged = _isChanged || _imgxlarge != value;
                		_imgxlarge=value;
			}
		}

		/// <summary>
		/// Set by any setter whose new value differs from the current one, or by MarkAsDeleted, and
		/// stays true afterwards.
		/// </summary>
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
			if ((obj == null) || !(obj is Imageresources)) return false;

            Imageresources cmp = (Imageresources)obj;
            // Only the id takes part; name, MIME type, image data and IsDeleted are all ignored.
            return cmp != null &&
                _imageresourceid == cmp.Imageresourceid; 
		}

		public override int GetHashCode()
		{
            return HashCodeHelper.Combine(_imageresourceid);
		}
	}
 }
