/*
 * Represents one maintenance command with a status, a command name and an argument text, and
 * tracks whether it has been edited. Each setter compares old and new values and ORs the result
 * into a change flag that nothing resets. Status and command text are length-checked before
 * assignment. Equality and hashing rest on the command id.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Maintenancecommands Entity.
    /// </summary>

    public class Maintenancecommands
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// Set only by MarkAsDeleted.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _maintenancecommandid; //NotNull default: 0
        string _cmdstatus; //Size: 10, NotNull default: null
        string _cmd; //Size: 50, NotNull default: null
        string _cmdargs; //Size: 2147483647, NotNull default: null

        /// <summary>
        /// Fields are written directly, so a new command reports IsChanged false.
        /// </summary>
        public Maintenancecommands()
        {
            _maintenancecommandid = 0;
            _cmdstatus = null;
            _cmd = null;
            _cmdargs = null;
        }

        //access properties

        public virtual int Maintenancecommandid
        {
            get { return _maintenancecommandid; }
            set
            {
                // Reassigning the current id does not set the flag; any other value does.
                _isChanged |= ((Object)_maintenancecommandid == null || (Object)value == null || _maintenancecommandid != value); _maintenancecommandid = value;
                    
            }
        }

        public virtual string Cmdstatus
        {
            get { return _cmdstatus; }
            set
            {
                // The status may be at most 10 characters: a 10-character value is stored, and an
                // 11-character one throws before the field or flag changes.
                if (value != null)
                    if (value.Length > 10)
                        throw new ArgumentOutOfRangeException("Invalid value for Cmdstatus", value, value.ToString());
                _isChanged |= (_cmdstatus != value); _cmdstatus = value;
            }
        }

        public virtual string Cmd
        {
            get { return _cmd; }
            set
            {
                // The command name is capped at 50 characters, with null accepted unchecked.
                if (value != null)
                    if (value.Length > 50)
                        throw new ArgumentOutOfRangeException("Invalid value for Cmd", value, value.ToString());
                _isChanged |= (_cmd != value); _cmd = value;
            }
        }

        public virtual string Cmdargs
        {
            get { return _cmdargs; }
            set
            {
                if (value != null)
                    if (value.Length > 2147483647)
                        throw new ArgumentOutOfRangeException("Invalid value for Cmdargs", value, value.ToString());
                // Argument text is compared by content, so setting identical text leaves the flag
                // off.
                _isChanged |= (_cmdargs != value); _cmdargs = value;
            }
        }

        // change tracking properties

        public virtual bool IsChanged
        {
            get { return _isChanged; }
        }

        public virtual bool IsDeleted
        {
            get { return _isDeleted; }
        }

        /// <summary>
        /// Only the flags change; the command fields keep their values.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Commands are equal when their ids match, so two unsaved commands at id 0 compare equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Maintenancecommands)) return false;

            Maintenancecommands p = (Maintenancecommands)obj;

            if (p != null && _maintenancecommandid == p.Maintenancecommandid) return true;

            return false;
        }

        /// <summary>
        /// Hashes the id only, consistent with Equals.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_maintenancecommandid);
        }
        #endregion
    }
}
