/*
 * Records one assignment of a Task to a role string or to an Objects instance, plus who resolved
 * it, when, and with what text. Setters raise a shared dirty flag only on a real change, and the
 * role, user name and result text setters refuse more than 255 characters. Identity for equality
 * and hashing is the assignment id alone.
 */
using System;
using NHibernate;
namespace cyravik.Data.Dal
{
    public class Taskassignment
    {
        private bool _isChanged;
        private bool _isDeleted;

        private int _taskassignmentid;
        private Task _task;
        private string _assignedtorole;
        private Objects _assignedtogrouporuser;
        private DateTime? _resolveddate;
        private int? _resolvedbyuser;
        private string _resolvedbyusername;
        private string _resolvedtext;
        private string _resolvedcomment;

		public Taskassignment()
		{
			this._taskassignmentid = 0;
			this._task = null;
			this._assignedtorole = null;
			this._assignedtogrouporuser = null;
			this._resolveddate = null;
			this._resolvedbyuser = null;
			this._resolvedbyusername = null;
			this._resolvedtext = null;
			this._resolvedcomment = null;
		}

		public virtual int Taskassignmentid
		{ 
			get { return this._taskassignmentid; }
			set
			{
				this._isChanged |= !true.Equals(_taskassignmentid == value);
                this._taskassignmentid = value;
			}
		}

		public virtual Task Task
		{ 
			get { return this._task; }
			set
			{
				// Compared by reference, so pointing at a different Task instance with the same id
				// still marks the assignment changed; the Task's own list is not updated by this
				// setter.
				this._isChanged |= !true.Equals((object)_task == (object)value);
                this._task = value;
			}
		}

		public virtual string Assignedtorole
		{ 
			get { return this._assignedtorole; }
			set
			{
				// 256 or more characters throws before anything is stored, so a refused value
				// leaves both the field and the flag unchanged.
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Assignedtorole", value, value.ToString());

				_isChanged |= _assignedtorole != value;
                this._assignedtorole = value;
			}
		}

		public virtual Objects Assignedtogrouporuser
		{ 
			get { return this._assignedtogrouporuser; }
			set
			{
				this._isChanged |= !true.Equals((object)_assignedtogrouporuser == (object)value);
                this._assignedtogrouporuser = value;
			}
		}

		public virtual DateTime? Resolveddate
		{ 
			get { return this._resolveddate; }
			set
			{
				// Null to null counts as unchanged; clearing a set date or setting a first one
				// raises the flag.
				_isChanged |= _resolveddate != value;
				this._resolveddate = value;
			}
		}

		public virtual int? Resolvedbyuser
		{ 
			get { return this._resolvedbyuser; }
			set
			{
				// Lifted int? comparison: null versus 0 differs, so assigning 0 to an unresolved
				// assignment raises the flag.
				_isChanged |= _resolvedbyuser != value;
				this._resolvedbyuser = value;
			}
		}

		public virtual string Resolvedbyusername
		{ 
			get { return this._resolvedbyusername; }
			set
			{
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Resolvedbyusername", value, value.ToString());

				_isChanged |= _resolvedbyusername != value;
                this._resolvedbyusername = value;
			}
		}

		public virtual string Resolvedtext
		{ 
			get { return this._resolvedtext; }
			set
			{
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Resolvedtext", value, value.ToString());

				_isChanged |= _resolvedtext != value;
                this._resolvedtext = value;
			}
		}

		public virtual string Resolvedcomment
		{ 
			get { return this._resolvedcomment; }
			set
			{
				if (value != null && value.Length > int.MaxValue)
					throw new ArgumentOutOfRangeException("Invalid value for Resolvedcomment", value, value.ToString());

				_isChanged |= _resolvedcomment != value;
                this._resolvedcomment = value;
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

		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			// Derived types pass the is test, so any subclass instance with an equal id is treated
			// as the same assignment.
			if (obj == null || !(obj is Taskassignment)) return false;

			Taskassignment other = obj as Taskassignment;
      			
			return other != null
				&& _taskassignmentid == other.Taskassignmentid;
		}

		public override int GetHashCode()
		{
			// Hashes only the id, matching Equals; changing the id while the object sits in a
			// hashed collection makes it unreachable there.
			return HashCodeHelper.Combine(new int?[] {
				_taskassignmentid});
		}
    }
}
