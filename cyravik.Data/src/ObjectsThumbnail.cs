/*
 * Carries a thumbnail preview image as raw bytes for an object id, and that id is its identity for
 * Equals and GetHashCode; the setters track changes in one flag, and MarkAsDeleted flags the
 * entity as deleted.
 */
#pragma warning disable 1591

using System;

namespace cyravik.Data.Dal
{
	public class ObjectsThumbnail
	{
		#region Constructors
		public ObjectsThumbnail()
		{
			_objectid = 0;
			_thumbnailpreview = null;
		}
		#endregion
		
		#region Public Properties
		public virtual int Objectid
		{
			get	{ return _objectid; }
			set { _isChanged |= (_objectid != value); _objectid = value; }
		}
		public virtual byte[] Thumbnailpreview
		{
			get	{ return _thumbnailpreview; }
			set 
			{
				if(null != value && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Thumbnailpreview", value, value.ToString());
				// Arrays are compared by reference: assigning a new array with the same bytes
				// marks a change, while editing bytes inside the stored array does not.
				_isChanged |= (_thumbnailpreview != value); _thumbnailpreview = value; 
			}
		}
        #endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private int _objectid;
		private byte[] _thumbnailpreview;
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
          // The is test accepts derived types, and only the object id decides equality.
          if ((obj == null) ||
            !(obj is ObjectsThumbnail)) return false;
          var other = (ObjectsThumbnail)obj;
          return (null != other) &&
            _objectid == other.Objectid;
        }

        public override int GetHashCode()
        {
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _objectid
          });
        }

	}
}
