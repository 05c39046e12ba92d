/*
 * Holds two workflow records. One is a full workflow model definition with names, audit dates and
 * users, a type and definition text. The other is a running workflow instance tied to a
 * Workflowmodel, with its current task, creator and last-activity details, and lists of attached
 * objects and values. Each setter ORs a sticky change flag when the new value differs, and
 * MarkAsDeleted sets both the change and delete flags, so IsChanged and IsDeleted report what has
 * happened since construction. Each class's equality and hashing use its integer id alone.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// [Serializable] makes every field, including the change and delete flags, travel through
    /// runtime serialization, so a deserialized copy keeps its tracked state.
    /// </summary>
    [Serializable()]
    public class Workflowmodelfull
	{
		/// <summary>
		/// No member of this class clears it; setting a property back to its first value leaves it
		/// true.
		/// </summary>
		private bool _isChanged;
		private bool _isDeleted;
		private  int _workflowmodelid;
		private  Guid _workflowmodelguid;
		private  int _systemreference;
		private  int _workflowmodelversion;
		private  bool _enabled;
		private  string _name;
		private  string _displayname;
		private  string _description;
		private  string _category;
		private  DateTime _datecreated;
		private  DateTime? _dateedited;
		private  int _usercreated;
		private  int? _useredited;
		private  string _createdusername;
		private  string _editedusername;
		private  int _workflowmodeltype;
		private  string _workflowdefinition;

		public Workflowmodelfull()
		{
			_isChanged = false;
			_isDeleted = false;
			_workflowmodelid = 0;
			_workflowmodelguid = Guid.Empty;
			_systemreference = 0;
			_workflowmodelversion = 0;
			_enabled = false;
			_name = null;
			_displayname = null;
			_description = null;
			_category = null;
			// Defaults to a fixed constant date rather than DateTime.MinValue or the current time,
			// unlike Workflow, whose dates start at construction time.
			_datecreated = new DateTime(1900,1,1);
			// Null means never edited; the lifted != treats null-to-null as unchanged and
			// null-to-any-date as a change.
			_dateedited = null;
			_usercreated = 0;
			_useredited = null;
			_createdusername = null;
			_editedusername = null;
			_workflowmodeltype = 0;
			_workflowdefinition = null;
		}

		public virtual int Workflowmodelid
		{
			get { return _workflowmodelid; }
			set 
			{
				_isChanged = _isChanged || _workflowmodelid != value;
                		_workflowmodelid=value;
			}
		}
		public virtual Guid Workflowmodelguid
		{
			get { return _workflowmodelguid; }
			set 
			{
				// Guid compares by value, so setting an equal Guid leaves the flag alone; the
				// default is Guid.Empty.
				_isChanged = _isChanged || _workflowmodelguid != value;
                		_workflowmodelguid=value;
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
		public virtual int Workflowmodelversion
		{
			get { return _workflowmodelversion; }
			set 
			{
				_isChanged = _isChanged || _workflowmodelversion != value;
                		_workflowmodelversion=value;
			}
		}
		public virtual bool Enabled
		{
			get { return _enabled; }
			set 
			{
				// Toggling Enabled off and back on still leaves the record marked changed.
				_isChanged = _isChanged || _enabled != value;
                		_enabled=value;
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
		public virtual string Displayname
		{
			get { return _displayname; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Displayname", value, value.ToString());
				_isChanged = _isChanged || _displayname != value;
                		_displayname=value;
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
		public virtual string Category
		{
			get { return _category; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Category", value, value.ToString());
				_isChanged = _isChanged || _category != value;
                		_category=value;
			}
		}
		public virtual DateTime Datecreated
		{
			get { return _datecreated; }
			set 
			{
				// DateTime's != compares ticks only, so changing just the Kind does not mark the
				// record changed.
				_isChanged = _isChanged || _datecreated != value;
                		_datecreated=value;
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
		public virtual int Usercreated
		{
			get { return _usercreated; }
			set 
			{
				// Usercreated is a plain int while Useredited is nullable, so 0 is the unset
				// creator value.
				_isChanged = _isChanged || _usercreated != value;
                		_usercreated=value;
			}
		}
		public virtual int? Useredited
		{
			get { return _useredited; }
			set 
			{
				// Lifted comparison: null to 7 counts as a change, while 7 to 7 and null to null
				// do not.
				_isChanged = _isChanged || _useredited != value;
                		_useredited=value;
			}
		}
		public virtual string Createdusername
		{
			get { return _createdusername; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Createdusername", value, value.ToString());
				_isChanged = _isChanged || _createdusername != value;
                		_createdusername=value;
			}
		}
		public virtual string Editedusername
		{
			get { return _editedusername; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Editedusername", value, value.ToString());
				_isChanged = _isChanged || _editedusername != value;
                		_editedusername=value;
			}
		}
		public virtual int Workflowmodeltype
		{
			get { return _workflowmodeltype; }
			set 
			{
				_isChanged = _isChanged || _workflowmodeltype != value;
                		_workflowmodeltype=value;
			}
		}
		public virtual string Workflowdefinition
		{
			get { return _workflowdefinition; }
			set
			{
			    if (value != null && value.Length > 2147483647)
					throw new System.ArgumentOutOfRangeException("Invalid value for Workflowdefinition", value, value.ToString());
				// string's == compares text, so re-setting the same definition text from a new
				// string instance does not mark the record changed.
				_isChanged = _isChanged || _workflowdefinition != value;
                		_workflowdefinition=value;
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
			if ((obj == null) || !(obj is Workflowmodelfull)) return false;

            Workflowmodelfull cmp = (Workflowmodelfull)obj;
            // Name, version, GUID and definition text are ignored; two unsaved models both at id 0
            // compare equal.
            return cmp != null &&
                _workflowmodelid == cmp.Workflowmodelid; 
		}

		public override int GetHashCode()
		{
            // Matches Equals by using only the id; changing Workflowmodelid while the record sits
            // in a hash-based set leaves it under the old hash.
            return HashCodeHelper.Combine(_workflowmodelid);
		}
	}
    /// <summary>
    /// Represents one workflow instance; unlike Workflowmodelfull it references a Workflowmodel
    /// object and carries child lists.
    /// </summary>
    [Serializable()]
    public class Workflow
	{
		private bool _isChanged;
		private bool _isDeleted;
		private  int _workflowid;
		private  int _systemreference;
		/// <summary>
		/// A separate type from Workflowmodelfull; whether assigning a new instance counts as a
		/// change rests on Workflowmodel's == operator.
		/// </summary>
		private  Workflowmodel _workflowmodel;
		private  string _workflowname;
		private  string _workflowdisplayname;
		private  string _workflowdescription;
		/// <summary>
		/// Held as an int, and the setter compares ints, so 1 to 2 counts as a change just as 0 to
		/// 1 does.
		/// </summary>
		private  int _isrunning;
		private  int _currenttask;
		private  string _currenttaskdisplayname;
		private  string _currenttasktemplate;
		private  DateTime _datecreated;
		private  int _usercreated;
		private  string _createdusername;
		private  string _createduseremail;
		private  DateTime _datelastactivity;
		private  int _userlastactivity;
		private  string _lastactivityusername;
		private  string _lastactivityuseremail;
		/// <summary>
		/// Firstobjectid and Firstobjecttypeid are plain ids defaulting to 0, with no link to the
		/// WorkflowObjects list enforced here.
		/// </summary>
		private  int _firstobjectid;
		private  int _firstobjecttypeid;
		/// <summary>
		/// Both lists start null, not empty, so code that reads them on a new Workflow without a
		/// null check throws.
		/// </summary>
		private  IList<Workflowobject> _workflowobjects;
		private  IList<Workflowvalue> _workflowvalues;

		public Workflow()
		{
			_isChanged = false;
			_isDeleted = false;
			_workflowid = 0;
			_systemreference = 0;
			_workflowmodel = null;
			_workflowname = null;
			_workflowdisplayname = null;
			_workflowdescription = null;
			_isrunning = 0;
			_currenttask = 0;
			_currenttaskdisplayname = null;
			_currenttasktemplate = null;
			// Creation and last-activity dates take the local clock at construction through two
			// separate reads, so on a new instance they can differ by a few ticks.
			_datecreated = System.DateTime.Now;
			_usercreated = 0;
			_createdusername = null;
			_createduseremail = null;
			_datelastactivity = System.DateTime.Now;
			_userlastactivity = 0;
			_lastactivityusername = null;
			_lastactivityuseremail = null;
			_firstobjectid = 0;
			_firstobjecttypeid = 0;
			_workflowobjects = null;
			_workflowvalues = null;
		}

		/// <summary>
		/// Identity key for Equals and GetHashCode; it is 0 until set.
		/// </summary>
		public virtual int Workflowid
		{
			get { return _workflowid; }
			set 
			{
				_isChanged = _isChanged || _workflowid != value;
                		_workflowid=value;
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
		public virtual Workflowmodel Workflowmodel
		{
			get { return _workflowmodel; }
			set 
			{
				_isChanged = _isChanged || _workflowmodel != value;
                		_workflowmodel=value;
			}
		}
		public virtual int IsRunning
		{
			get { return _isrunning; }
			set 
			{
				_isChanged = _isChanged || _isrunning != value;
                		_isrunning=value;
			}
		}
		/// <summary>
		/// Holds an int id for the current task; the display name and template strings beside it
		/// are set independently, so nothing here keeps the three in step.
		/// </summary>
		public virtual int Currenttask
		{
			get { return _currenttask; }
			set 
			{
				_isChanged = _isChanged || _currenttask != value;
                		_currenttask=value;
			}
		}
		public virtual string Currenttaskdisplayname
		{
			get { return _currenttaskdisplayname; }
			set
			{
			    // Null passes; 256 characters or more throws before assignment, so neither the
			    // field nor the flag moves.
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Currenttaskdisplayname", value, value.ToString());
				_isChanged = _isChanged || _currenttaskdisplayname != value;
                		_currenttaskdisplayname=value;
			}
		}
		public virtual string Currenttasktemplate
		{
			get { return _currenttasktemplate; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Currenttasktemplate", value, value.ToString());
				_isChanged = _isChanged || _currenttasktemplate != value;
                		_currenttasktemplate=value;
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
		public virtual int Usercreated
		{
			get { return _usercreated; }
			set 
			{
				_isChanged = _isChanged || _usercreated != value;
                		_usercreated=value;
			}
		}
		public virtual string Createdusername
		{
			get { return _createdusername; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Createdusername", value, value.ToString());
				_isChanged = _isChanged || _createdusername != value;
                		_createdusername=value;
			}
		}
		public virtual string Createduseremail
		{
			get { return _createduseremail; }
			set
			{
			    // The email fields allow up to 900 characters, unlike the 255 allowed for the name
			    // fields.
			    if (value != null && value.Length > 900)
					throw new System.ArgumentOutOfRangeException("Invalid value for Createduseremail", value, value.ToString());
				_isChanged = _isChanged || _createduseremail != value;
                		_createduseremail=value;
			}
		}
		public virtual string Workflowname
		{
			get { return _workflowname; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Workflowname", value, value.ToString());
				_isChanged = _isChanged || _workflowname != value;
                		_workflowname=value;
			}
		}
		public virtual string Workflowdisplayname
		{
			get { return _workflowdisplayname; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Workflowdisplayname", value, value.ToString());
				_isChanged = _isChanged || _workflowdisplayname != value;
                		_workflowdisplayname=value;
			}
		}
		public virtual string Workflowdescription
		{
			get { return _workflowdescription; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Workflowdescription", value, value.ToString());
				_isChanged = _isChanged || _workflowdescription != value;
                		_workflowdescription=value;
			}
		}
		public virtual DateTime Datelastactivity
		{
			get { return _datelastactivity; }
			set 
			{
				// Same tick-only DateTime comparison as Datecreated.
				_isChanged = _isChanged || _datelastactivity != value;
                		_datelastactivity=value;
			}
		}
		public virtual int Userlastactivity
		{
			get { return _userlastactivity; }
			set 
			{
				_isChanged = _isChanged || _userlastactivity != value;
                		_userlastactivity=value;
			}
		}
		public virtual string Lastactivityusername
		{
			get { return _lastactivityusername; }
			set
			{
			    if (value != null && value.Length > 255)
					throw new System.ArgumentOutOfRangeException("Invalid value for Lastactivityusername", value, value.ToString());
				_isChanged = _isChanged || _lastactivityusername != value;
                		_lastactivityusername=value;
			}
		}
		public virtual string Lastactivityuseremail
		{
			get { return _lastactivityuseremail; }
			set
			{
			    if (value != null && value.Length > 900)
					throw new System.ArgumentOutOfRangeException("Invalid value for Lastactivityuseremail", value, value.ToString());
				_isChanged = _isChanged || _lastactivityuseremail != value;
                		_lastactivityuseremail=value;
			}
		}
		public virtual int Firstobjectid
		{
			get { return _firstobjectid; }
			set 
			{
				_isChanged = _isChanged || _firstobjectid != value;
                		_firstobjectid=value;
			}
		}
		public virtual int Firstobjecttypeid
		{
			get { return _firstobjecttypeid; }
			set 
			{
				_isChanged = _isChanged || _firstobjecttypeid != value;
                		_firstobjecttypeid=value;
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

		public virtual IList<Workflowobject> WorkflowObjects
		{
			get { return _workflowobjects; }
			set 
			{
				// IList has no == overload, so this is a reference test: adding or removing items
				// in the current list does not set the flag, and only assigning another list
				// instance does.
				_isChanged = _isChanged || _workflowobjects != value;
                		_workflowobjects=value;
			}
		}
		public virtual IList<Workflowvalue> WorkflowValues
		{
			get { return _workflowvalues; }
			set 
			{
				_isChanged = _isChanged || _workflowvalues != value;
                		_workflowvalues=value;
			}
		}
		public virtual void MarkAsDeleted()
		{
			// Sets only this record's flags and does not touch the items in WorkflowObjects or
			// WorkflowValues.
			_isDeleted = true;
			_isChanged = true;
		}
		public override bool Equals(Object obj)
		{
			if (this == obj) return true;
			if ((obj == null) || !(obj is Workflow)) return false;

            Workflow cmp = (Workflow)obj;
            // Only Workflowid counts, so a running instance and a reloaded copy with the same id
            // compare equal even when current task or activity fields differ.
            return cmp != null &&
                _workflowid == cmp.Workflowid; 
		}

		public override int GetHashCode()
		{
            // Hashes the same single id that Equals uses.
            return HashCodeHelper.Combine(_workflowid);
		}
	}
}
