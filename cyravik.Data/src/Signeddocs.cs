/*
 * Holds metadata for a signed document version: the version number, a short pending-task code, an
 * optional signing date and a short file extension. The class is serializable and uses one change
 * flag fed by its setters. Equals and GetHashCode are based on the version number alone.
 */
#pragma warning disable 1591

using System;

namespace cyravik.Data.Dal
{
    [Serializable]
	public class Signeddocs
	{
		#region Constructors
		public Signeddocs()
		{
			_version = 0;
			_taskpending = null;
			_datesigned = null;
			_fileextension = null;
		}
		#endregion
		
		#region Public Properties
		public virtual int Version
		{
			get	{ return _version; }
			set { _isChanged |= (_version != value); _version = value; }
		}
		public virtual string Taskpending
		{
			get	{ return _taskpending; }
			set 
			{
				// Three characters at most: a four-character value throws before the field or
				// change flag is updated.
				if(null != value && value.Length > 3) throw new ArgumentOutOfRangeException("Invalid value for Taskpending", value, value.ToString());
				_isChanged |= (_taskpending != value); _taskpending = value; 
			}
		}
		public virtual Nullable<DateTime> Datesigned
		{
			get	{ return _datesigned; }
			set { _isChanged |= (_datesigned != value); _datesigned = value; }
		}
		public virtual string Fileextension
		{
			get	{ return _fileextension; }
			set 
			{
				// The extension has the same three-character limit, so docx throws while pdf is
				// accepted.
				if(null != value && value.Length > 3) throw new ArgumentOutOfRangeException("Invalid value for Fileextension", value, value.ToString());
				_isChanged |= (_fileextension != value); _fileextension = value; 
			}
		}
		#endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private int _version;
		private string _taskpending;
		private System.Nullable<System.DateTime> _datesigned;
		private string _fileextension;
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
          // Two documents with the same version number compare equal whatever their other fields
          // hold.
          if ((obj == null) || !(obj is Signeddocs)) return false;
          var other = (Signeddocs)obj;
          return (null != other) &&
            _version == other.Version;
        }

        public override int GetHashCode()
        {
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _version
          });
        }

	}
}
