/*
 * Holds a task record: an integer id, a link to its Workflow, form and template text, state and
 * display integers, creation, deadline and completion timestamps, last-activity details and a list
 * of Taskassignment items. Every setter raises one shared dirty flag when the value differs, and
 * string setters check their length caps before storing. MarkAsDeleted raises both flags. Equality
 * and hashing depend only on the id, so two tasks with the same id count as the same task whatever
 * their other fields hold.
 */
using System;
using System.Collections.Generic;
using NHibernate;
namespace cyravik.Data.Dal
{
    public class Task
    {
        private bool _isChanged;
        private bool _isDeleted;

        private int _taskid;
        private Workflow _workflow;
        private string _tasktemplate;
        private int _tasktemplatetype;
        private int _taskformtype;
        private string _taskformdefinition;
        private string _taskformhtml;
        private int _tasksystemstate;
        private string _taskcomment;
        /// <summary>
        /// Datecreated, Datestarted and Datelastactivity are non-nullable and always hold a value,
        /// while the five nullable dates start empty.
        /// </summary>
        private DateTime _datecreated;
        private DateTime _datestarted;
        private DateTime? _duedate;
        private DateTime? _reminddate;
        private DateTime? _timeoutdate;
        private DateTime? _datesentreminder;
        private DateTime? _datecompleted;
        private string _taskresult;
        private string _taskdisplayname;
        private string _taskdescription;
        private int _taskdisplayoptions;
        private DateTime _datelastactivity;
        private int _userlastactivity;
        private string _lastactivityusername;
        private string _lastactivityuseremail;
        /// <summary>
        /// Starts null; the constructor does not create a list, so callers must assign one before
        /// adding items.
        /// </summary>
        private IList<Taskassignment> _taskassignments;

		public Task()
		{
			this._taskid = 0;
			this._workflow = null;
			this._tasktemplate = null;
			this._tasktemplatetype = 0;
			this._taskformtype = 0;
			this._taskformdefinition = null;
			this._taskformhtml = null;
			this._tasksystemstate = 0;
			this._taskcomment = null;
			// Each DateTime.Now call reads the local clock separately, so the created, started and
			// last-activity times can differ by a few ticks. Fields are assigned directly rather
			// than through the setters, so a fresh Task reports IsChanged as false.
			this._datecreated = DateTime.Now;
			this._datestarted = DateTime.Now;
			this._duedate = null;
			this._reminddate = null;
			this._timeoutdate = null;
			this._datesentreminder = null;
			this._datecompleted = null;
			this._taskresult = null;
			this._taskdisplayname = null;
			this._taskdescription = null;
			this._taskdisplayoptions = 0;
			this._datelastactivity = DateTime.Now;
			this._userlastactivity = 0;
			this._lastactivityusername = null;
			this._lastactivityuseremail = null;
			this._taskassignments = null;
		}

		public virtual int Taskid
		{ 
			get { return this._taskid; }
			set
			{
				// The expression is true exactly when the values differ, e.g. 5 to 7 raises the
				// flag and 5 to 5 does not; the OR-assignment means a later same-value write
				// cannot lower it.
				this._isChanged |= !true.Equals(_taskid == value);
                this._taskid = value;
			}
		}

		public virtual Workflow Workflow
		{ 
			get { return this._workflow; }
			set
			{
				// The object casts force reference comparison, so a different Workflow instance
				// raises the flag even if it would compare equal by Equals.
				this._isChanged |= !true.Equals((object)_workflow == (object)value);
                this._workflow = value;
			}
		}

		public virtual string Tasktemplate
		{ 
			get { return this._tasktemplate; }
			set
			{
				// 255 characters is accepted and 256 throws; the check runs before the flag
				// update, so a rejected value changes nothing.
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Tasktemplate", value, value.ToString());

				_isChanged |= _tasktemplate != value;
                this._tasktemplate = value;
			}
		}

		public virtual int Tasktemplatetype
		{ 
			get { return this._tasktemplatetype; }
			set
			{
				this._isChanged |= !true.Equals(_tasktemplatetype == value);
                this._tasktemplatetype = value;
			}
		}

		public virtual int Taskformtype
		{ 
			get { return this._taskformtype; }
			set
			{
				this._isChanged |= !true.Equals(_taskformtype == value);
                this._taskformtype = value;
			}
		}

		public virtual string Taskformdefinition
		{ 
			get { return this._taskformdefinition; }
			set
			{
				if (value != null && value.Length > int.MaxValue)
					throw new ArgumentOutOfRangeException("Invalid value for Taskformdefinition", value, value.ToString());

				_isChanged |= _taskformdefinition != value;
                this._taskformdefinition = value;
			}
		}

		public virtual string Taskformhtml
		{ 
			get { return this._taskformhtml; }
			set
			{
				if (value != null && value.Length > int.MaxValue)
					throw new ArgumentOutOfRangeException("Invalid value for Taskformhtml", value, value.ToString());

				_isChanged |= _taskformhtml != value;
                this._taskformhtml = value;
			}
		}

		public virtual int Tasksystemstate
		{ 
			get { return this._tasksystemstate; }
			set
			{
				this._isChanged |= !true.Equals(_tasksystemstate == value);
                this._tasksystemstate = value;
			}
		}

		public virtual string Taskcomment
		{ 
			get { return this._taskcomment; }
			set
			{
				if (value != null && value.Length > int.MaxValue)
					throw new ArgumentOutOfRangeException("Invalid value for Taskcomment", value, value.ToString());

				_isChanged |= _taskcomment != value;
                this._taskcomment = value;
			}
		}

		public virtual DateTime Datecreated
		{ 
			get { return this._datecreated; }
			set
			{
				// DateTime equality compares ticks and ignores Kind, so the same clock reading
				// tagged local versus UTC still counts as unchanged.
				_isChanged |= _datecreated != value;
				this._datecreated = value;
			}
		}

		public virtual DateTime Datestarted
		{ 
			get { return this._datestarted; }
			set
			{
				_isChanged |= _datestarted != value;
				this._datestarted = value;
			}
		}

		public virtual DateTime? Duedate
		{ 
			get { return this._duedate; }
			set
			{
				// The lifted comparison treats null to null as unchanged, and null to any date or
				// a date to null as a change.
				_isChanged |= _duedate != value;
				this._duedate = value;
			}
		}

		public virtual DateTime? Reminddate
		{ 
			get { return this._reminddate; }
			set
			{
				_isChanged |= _reminddate != value;
				this._reminddate = value;
			}
		}

		public virtual DateTime? Timeoutdate
		{ 
			get { return this._timeoutdate; }
			set
			{
				_isChanged |= _timeoutdate != value;
				this._timeoutdate = value;
			}
		}

		public virtual DateTime? Datesentreminder
		{ 
			get { return this._datesentreminder; }
			set
			{
				_isChanged |= _datesentreminder != value;
				this._datesentreminder = value;
			}
		}

		public virtual DateTime? Datecompleted
		{ 
			get { return this._datecompleted; }
			set
			{
				_isChanged |= _datecompleted != value;
				this._datecompleted = value;
			}
		}

		public virtual string Taskresult
		{ 
			get { return this._taskresult; }
			set
			{
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Taskresult", value, value.ToString());

				_isChanged |= _taskresult != value;
                this._taskresult = value;
			}
		}

		public virtual string Taskdisplayname
		{ 
			get { return this._taskdisplayname; }
			set
			{
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Taskdisplayname", value, value.ToString());

				_isChanged |= _taskdisplayname != value;
                this._taskdisplayname = value;
			}
		}

		public virtual string Taskdescription
		{ 
			get { return this._taskdescription; }
			set
			{
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Taskdescription", value, value.ToString());

				_isChanged |= _taskdescription != value;
                this._taskdescription = value;
			}
		}

		public virtual int Taskdisplayoptions
		{ 
			get { return this._taskdisplayoptions; }
			set
			{
				this._isChanged |= !true.Equals(_taskdisplayoptions == value);
                this._taskdisplayoptions = value;
			}
		}

		public virtual DateTime Datelastactivity
		{ 
			get { return this._datelastactivity; }
			set
			{
				_isChanged |= _datelastactivity != value;
				this._datelastactivity = value;
			}
		}

		public virtual int Userlastactivity
		{ 
			get { return this._userlastactivity; }
			set
			{
				this._isChanged |= !true.Equals(_userlastactivity == value);
                this._userlastactivity = value;
			}
		}

		public virtual string Lastactivityusername
		{ 
			get { return this._lastactivityusername; }
			set
			{
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Lastactivityusername", value, value.ToString());

				_isChanged |= _lastactivityusername != value;
                this._lastactivityusername = value;
			}
		}

		public virtual string Lastactivityuseremail
		{ 
			get { return this._lastactivityuseremail; }
			set
			{
				// This field alone allows up to 900 characters; 901 throws.
				if (value != null && value.Length > 900)
					throw new ArgumentOutOfRangeException("Invalid value for Lastactivityuseremail", value, value.ToString());

				_isChanged |= _lastactivityuseremail != value;
                this._lastactivityuseremail = value;
			}
		}

		public virtual IList<Taskassignment> TaskAssignments
		{ 
			get { return this._taskassignments; }
			set
			{
				// Only replacing the list reference raises the flag; adding or removing items in
				// the existing list leaves IsChanged untouched.
				this._isChanged |= !true.Equals((object)_taskassignments == (object)value);
                this._taskassignments = value;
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
		/// Both flags are set and neither can be lowered again through this class, so a deleted
		/// task always reports itself as changed.
		/// </summary>
		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			_isChanged = true;
		}

		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			// The is test admits derived types, so a subclass instance with the same Taskid
			// compares equal.
			if (obj == null || !(obj is Task)) return false;

			Task other = obj as Task;
      			
			// Only Taskid is compared: two new tasks both still at id 0 are equal, as are two
			// tasks with id 42 but different text.
			return other != null
				&& _taskid == other.Taskid;
		}

		public override int GetHashCode()
		{
			// The hash follows the mutable Taskid, so changing the id of a task already stored in
			// a hashed set or used as a dictionary key leaves it filed under its old hash.
			return HashCodeHelper.Combine(new int?[] {
				_taskid});
		}
    }
}
