/*
 * Records one log entry of a workflow: the owning Workflow, an entry type, the current task and
 * its display name, the task result, the user behind it, a timestamp, a message and metadata text.
 * Setters throw on strings longer than 255 characters for the task and user fields. Otherwise they
 * fold any real change into one change flag that stays set. Identity for Equals and GetHashCode is
 * the log id only, and MarkAsDeleted marks the entry both deleted and changed.
 */
#pragma warning disable 1591

using System;

namespace cyravik.Data.Dal
{
	public class Workflowlog
	{
		#region Constructors
		public Workflowlog()
		{
			_workflowlogid = 0;
			_workflow = null;
			_logentrytype = 0;
			_currenttask = null;
			_currenttaskdisplayname = null;
			_taskresult = null;
			_logusername = null;
			_loguserid = 0;
			// The timestamp defaults to local time at construction, not to any later point;
			// because it is assigned to the field directly, the entry still starts unchanged.
			_logtimestamp = DateTime.Now;
			_logmessage = null;
			_metadata = null;
		}
		#endregion
		
		#region Public Properties
		public virtual int Workflowlogid
		{
			get	{ return _workflowlogid; }
			set { _isChanged |= (_workflowlogid != value); _workflowlogid = value; }
		}
		public virtual Workflow Workflow
		{
			get	{ return _workflow; }
			set { _isChanged |= (_workflow != value); _workflow = value; }
		}
		public virtual int Logentrytype
		{
			get	{ return _logentrytype; }
			set { _isChanged |= (_logentrytype != value); _logentrytype = value; }
		}
		public virtual string Currenttask
		{
			get	{ return _currenttask; }
			set 
			{
				// 255 characters pass and 256 throw ArgumentOutOfRangeException, leaving the field
				// and flag as they were; the same rule holds for the display name, result and user
				// name.
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Currenttask", value, value.ToString());
				_isChanged |= (_currenttask != value); _currenttask = value; 
			}
		}
		public virtual string Currenttaskdisplayname
		{
			get	{ return _currenttaskdisplayname; }
			set 
			{
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Currenttaskdisplayname", value, value.ToString());
				_isChanged |= (_currenttaskdisplayname != value); _currenttaskdisplayname = value; 
			}
		}
		public virtual string Taskresult
		{
			get	{ return _taskresult; }
			set 
			{
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Taskresult", value, value.ToString());
				_isChanged |= (_taskresult != value); _taskresult = value; 
			}
		}
		public virtual string Logusername
		{
			get	{ return _logusername; }
			set 
			{
				if(null != value && value.Length > 255) throw new ArgumentOutOfRangeException("Invalid value for Logusername", value, value.ToString());
				_isChanged |= (_logusername != value); _logusername = value; 
			}
		}
		public virtual int Loguserid
		{
			get	{ return _loguserid; }
			set { _isChanged |= (_loguserid != value); _loguserid = value; }
		}
		public virtual System.DateTime Logtimestamp
		{
			get	{ return _logtimestamp; }
			// Setting the same DateTime value leaves the flag alone, and any difference of even
			// one tick marks a change.
			set { _isChanged |= (_logtimestamp != value); _logtimestamp = value; }
		}
		public virtual string Logmessage
		{
			get	{ return _logmessage; }
			set 
			{
				if(null != value && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Logmessage", value, value.ToString());
				_isChanged |= (_logmessage != value); _logmessage = value; 
			}
		}
		public virtual string Metadata
		{
			get	{ return _metadata; }
			set 
			{
				if(null != value && value.Length > int.MaxValue) throw new ArgumentOutOfRangeException("Invalid value for Metadata", value, value.ToString());
				_isChanged |= (_metadata != value); _metadata = value; 
			}
		}
		#endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private int _workflowlogid;
		private Workflow _workflow;
		private int _logentrytype;
		private string _currenttask;
		private string _currenttaskdisplayname;
		private string _taskresult;
		private string _logusername;
		private int _loguserid;
		private DateTime _logtimestamp;
		private string _logmessage;
		private string _metadata;
		#endregion

		#region Public Methods
		public virtual bool IsChanged { get { return _isChanged; } }
		public virtual bool IsDeleted { get { return _isDeleted; } }
		
		public virtual void MarkAsDeleted()
		{
			// Deletion also sets the change flag, so IsChanged is true after MarkAsDeleted even if
			// no property was ever set.
			_isDeleted = true;
			_isChanged = true;
		}
		#endregion

        public override bool Equals(object obj)
        {
          if (this == obj) return true;
          // Matches by log id only; derived types pass the is test, and two new entries with id 0
          // are equal.
          if ((obj == null) || !(obj is Workflowlog)) return false;
          var other = (Workflowlog)obj;
          return (null != other) &&
            _workflowlogid == other.Workflowlogid;
        }

        public override int GetHashCode()
        {
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _workflowlogid
          });
        }


	}
}
