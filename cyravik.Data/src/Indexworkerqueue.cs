/*
 * Holds one index worker queue entry keyed by Idxobject, with a short pending-task code and an int
 * status, tracked by sticky change and delete flags.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace cyravik.Data.Dal
{
    [Serializable()]
    public class Indexworkerqueue
	{
		private bool _isChanged;
		private bool _isDeleted;
		private  int _idxobject;
		private  string _taskpending;
		private  int _status;

		public Indexworkerqueue()
		{
			_isChanged = false;
			_isDeleted = false;
			_idxobject = 0;
			_taskpending = null;
			_status = 0;
		}

		public virtual int Idxobject
		{
			get { return _idxobject; }
			set 
			{
				_isChanged = _isChanged || _idxobject != value;
                		_idxobject=value;
			}
		}
		public virtual string Taskpending
		{
			get { return _taskpending; }
			set
			{
			    // Taskpending holds at most three characters; "abcd" throws and leaves the field
			    // and flag untouched, while null and empty strings pass.
			    if (value != null && value.Length > 3)
					throw new System.ArgumentOutOfRangeException("Invalid value for Taskpending", value, value.ToString());
				_isChanged = _isChanged || _taskpending != value;
                		_taskpending=value;
			}
		}
		public virtual int Status
		{
			get { return _status; }
			set 
			{
				_isChanged = _isChanged || _status != value;
                		_status=value;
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
		/// Sets both flags; no member of this class clears either one.
		/// </summary>
		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			_isChanged = true;
		}
		public override bool Equals(Object obj)
		{
			if (this == obj) return true;
			if ((obj == null) || !(obj is Indexworkerqueue)) return false;

            Indexworkerqueue cmp = (Indexworkerqueue)obj;
            // Identity is Idxobject alone, so two entries for the same object with different
            // Status or Taskpending compare equal.
            return cmp != null &&
                _idxobject == cmp.Idxobject; 
		}

		public override int GetHashCode()
		{
            return HashCodeHelper.Combine(_idxobject);
		}
	}
 }
