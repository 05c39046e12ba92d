/*
 * Holds one workflow model record: its ids, version, enabled state, descriptive text, and who
 * created and last edited it and when. It also tracks whether the record has been modified or
 * flagged for removal. Each setter ORs a comparison of the old and new value into a single shared
 * changed flag, and the six string setters reject values over 255 characters before anything is
 * stored. MarkAsDeleted sets both the deleted and the changed flags. Equals and GetHashCode look
 * only at the integer id, not at the Guid.
 */
using System;
namespace cyravik.Data.Dal
{
    [Serializable]
    public class Workflowmodel
    {
        #region Constructors...
        public Workflowmodel()
        {
           // Defaults are zero ints, an empty Guid, disabled, null text and null edit fields. Both
           // flags stay false until a setter assigns a different value.
           _workflowmodelid = 0;
           _workflowmodelguid = Guid.Empty;
           _systemreference = 0;
           _workflowmodelversion = 0;
           _enabled = false;
           _name = null;
           _displayname = null;
           _description = null;
           _category = null;
           // The creation date gets a fixed literal instead of DateTime.MinValue, so a new
           // instance never carries the type's default date.
           _datecreated = new DateTime(1900 , 1 , 1);
           _dateedited = null;
           _usercreated = 0;
           _useredited = null;
           _createdusername = null;
           _editedusername = null;
           _workflowmodeltype = 0;
        }
        #endregion
        #region Public Properties...
        public virtual int Workflowmodelid
        {
            get { return _workflowmodelid; }
            // Every setter follows the same sticky pattern: once any property receives a different
            // value, IsChanged stays true, even if the old value is later restored.
            set { _isChanged |= (_workflowmodelid != value); _workflowmodelid = value; }
        }
        public virtual Guid Workflowmodelguid
        {
            get { return _workflowmodelguid; }
            // Guids compare by value, so assigning a Guid equal to the stored one leaves the
            // changed flag as it was.
            set { _isChanged |= (_workflowmodelguid != value); _workflowmodelguid = value; }
        }
        public virtual int Systemreference
        {
            get { return _systemreference; }
            set { _isChanged |= (_systemreference != value); _systemreference = value; }
        }
        public virtual int Workflowmodelversion
        {
            get { return _workflowmodelversion; }
            set { _isChanged |= (_workflowmodelversion != value); _workflowmodelversion = value; }
        }
        public virtual bool Enabled
        {
            get { return _enabled; }
            set { _isChanged |= (_enabled != value); _enabled = value; }
        }
        public virtual string Name 
        {
          get { return _name;}
          set
          {
            // Null bypasses the check and is stored. A 255-character string is accepted, while a
            // 256-character one throws ArgumentOutOfRangeException and leaves the old value and
            // the flag unchanged.
            if(value != null)
              if (value.Length > 255)
                throw new ArgumentOutOfRangeException("Invalid value for Name", value, value.ToString());
            _isChanged |= (_name != value); _name = value;
          }
        }
        public virtual string Displayname 
        {
          get { return _displayname;}
          set
          {
            if(value != null)
              if (value.Length > 255)
                throw new ArgumentOutOfRangeException("Invalid value for Displayname", value, value.ToString());
            _isChanged |= (_displayname != value); _displayname = value;
          }
        }
        public virtual string Description 
        {
          get { return _description;}
          set
          {
            if(value != null)
              if (value.Length > 255)
                throw new ArgumentOutOfRangeException("Invalid value for Description", value, value.ToString());
            _isChanged |= (_description != value); _description = value;
          }
        }
        public virtual string Category 
        {
          get { return _category;}
          set
          {
            if(value != null)
              if (value.Length > 255)
                throw new ArgumentOutOfRangeException("Invalid value for Category", value, value.ToString());
            _isChanged |= (_category != value); _category = value;
          }
        }
        public virtual DateTime Datecreated
        {
            get { return _datecreated; }
            // DateTime != compares ticks only, so two values with the same ticks but a different
            // Kind count as equal and do not set the flag.
            set { _isChanged |= (_datecreated != value); _datecreated = value; }
        }
        public virtual DateTime? Dateedited
        {
            get { return _dateedited; }
            // The creation date and creator id are non-nullable, while the edit date and editor id
            // are nullable, so a record that has never been edited can keep null in both.
            // Assigning null over null leaves the flag untouched.
            set { _isChanged |= (_dateedited != value); _dateedited = value; }
        }
        public virtual int Usercreated
        {
            get { return _usercreated; }
            set { _isChanged |= (_usercreated != value); _usercreated = value; }
        }
        public virtual int? Useredited
        {
            get { return _useredited; }
            set { _isChanged |= (_useredited != value); _useredited = value; }
        }
        public virtual string Createdusername 
        {
          get { return _createdusername;}
          set
          {
            if(value != null)
              if (value.Length > 255)
                throw new ArgumentOutOfRangeException("Invalid value for Createdusername", value, value.ToString());
            _isChanged |= (_createdusername != value); _createdusername = value;
          }
        }
        public virtual string Editedusername 
        {
          get { return _editedusername;}
          set
          {
            if(value != null)
              if (value.Length > 255)
                throw new ArgumentOutOfRangeException("Invalid value for Editedusername", value, value.ToString());
            _isChanged |= (_editedusername != value); _editedusername = value;
          }
        }
        public virtual int Workflowmodeltype
        {
            get { return _workflowmodeltype; }
            set { _isChanged |= (_workflowmodeltype != value); _workflowmodeltype = value; }
        }
        /// <summary>
        /// The two flags are read-only here. Their only writers are the setters above and
        /// MarkAsDeleted, and nothing in this class resets them, so a record keeps reporting
        /// changed after any modification.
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
        #endregion            
        #region Private bookkeeping variables...
        private bool _isChanged;
        private bool _isDeleted;
        private int _workflowmodelid;
        private Guid _workflowmodelguid;
        private int _systemreference;
        private int _workflowmodelversion;
        private bool _enabled;
        private string _name;
        private string _displayname;
        private string _description;
        private string _category;
        private DateTime _datecreated;
        private DateTime? _dateedited;
        private int _usercreated;
        private int? _useredited;
        private string _createdusername;
        private string _editedusername;
        private int _workflowmodeltype;
        #endregion

        #region Base Overrides Only
        public override bool Equals(Object obj)
        { 
          // Reference identity returns early. Otherwise two instances with the same integer id are
          // equal even when their Guids, versions or names differ, and two new instances, both
          // with id 0, compare equal.
          if ((object)this == obj) return true;
          if ((obj == null) || !(obj is Dal.Workflowmodel)) return false;
          Dal.Workflowmodel castObj = (Dal.Workflowmodel)obj; 
          return (castObj != null) &&
            (this._workflowmodelid == castObj.Workflowmodelid);
        }
        public override int GetHashCode()
        {
          // Only the id is hashed, to stay consistent with Equals. The id is settable, so an
          // instance placed in a hashed collection is found there only under the id it had when
          // inserted.
          return HashCodeHelper.Combine(
            this._workflowmodelid.GetHashCode());
        }        	
        #endregion
    }

}
