/*
 * Describes a download offer: the object and version it refers to, who created it, a type code,
 * name and description, mail subject and body, an expiry moment, an allowed download count, a
 * status and the list of its recipients. Every setter ORs a comparison into a change flag that
 * nothing in the class clears. Five of the strings are limited to 255 characters and are checked
 * before they are stored. Creation and expiry times both default to the constructor's local time,
 * and equality and hashing use Downloadid alone.
 */
using System;
using System.Collections.Generic;

namespace cyravik.Data.Dal
{
    public class Downloads
    {
        public Downloads()
        {
            _downloadid = 0;
            _object = 0;
            _version = 0;
            // Datecreated and Validuntil each read DateTime.Now separately, so they can differ by
            // a few ticks. An instance whose Validuntil is never set carries a value close to its
            // creation time.
            _datecreated = DateTime.Now;
            _usercreated = 0;
            _createdusername = null;
            _dltype = 0;
            _name = null;
            _description = null;
            _mailsubject = null;
            _mailbody = null;
            _validuntil = DateTime.Now;
            _alloweddlqty = 0;
            _downloadstatus = 0;
            // The recipient list starts null, not empty, so a list must be assigned before
            // anything is added to it.
            _downloadrecipients = null;

        }

        public virtual Int32 Downloadid
        {
            get { return _downloadid; }
            set
            {
                _isChanged |= !(_downloadid == value);
                _downloadid = value;
            }
        }

        public virtual Int32 Object
        {
            get { return _object; }
            set
            {
                _isChanged |= !(_object == value);
                _object = value;
            }
        }

        public virtual Int32 Version
        {
            get { return _version; }
            set
            {
                _isChanged |= !(_version == value);
                _version = value;
            }
        }

        public virtual DateTime Datecreated
        {
            get { return _datecreated; }
            set
            {
                // DateTime != compares ticks only, so a Local and a Utc value with the same ticks
                // count as unchanged.
                _isChanged |= _datecreated != value;
                _datecreated = value;
            }
        }

        public virtual Int32 Usercreated
        {
            get { return _usercreated; }
            set
            {
                _isChanged |= !(_usercreated == value);
                _usercreated = value;
            }
        }

        public virtual System.String Createdusername
        {
            get { return _createdusername; }
            set
            {
                // Null passes unchecked. Anything over 255 characters throws
                // ArgumentOutOfRangeException and leaves the old value in place.
                if (value != null)
                {
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Createdusername", value, value.ToString());
                }
                _isChanged |= _createdusername != value; _createdusername = value;
            }
        }

        public virtual Int32 Dltype
        {
            get { return _dltype; }
            set
            {
                _isChanged |= !(_dltype == value);
                _dltype = value;
            }
        }

        public virtual System.String Name
        {
            get { return _name; }
            set
            {
                if (value != null)
                {
                    // Exactly 255 characters is allowed. With 256 characters, the setter throws
                    // and leaves both the old name and IsChanged as they were.
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Name", value, value.ToString());
                }
                _isChanged |= _name != value; _name = value;
            }
        }

        public virtual System.String Description
        {
            get { return _description; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Description", value, value.ToString());
                }
                _isChanged |= _description != value; _description = value;
            }
        }

        public virtual System.String Mailsubject
        {
            get { return _mailsubject; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Mailsubject", value, value.ToString());
                }
                _isChanged |= _mailsubject != value; _mailsubject = value;
            }
        }

        public virtual System.String Mailbody
        {
            get { return _mailbody; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 2147483647)
                        throw new ArgumentOutOfRangeException("Invalid value for Mailbody", value, value.ToString());
                }
                _isChanged |= _mailbody != value; _mailbody = value;
            }
        }

        public virtual DateTime Validuntil
        {
            get { return _validuntil; }
            set
            {
                // Tick comparison: moving the expiry by a single tick already counts as a change.
                _isChanged |= _validuntil != value;
                _validuntil = value;
            }
        }

        /// <summary>
        /// Stored as given with no range check; zero and negative counts are accepted.
        /// </summary>
        public virtual Int32 Alloweddlqty
        {
            get { return _alloweddlqty; }
            set
            {
                _isChanged |= !(_alloweddlqty == value);
                _alloweddlqty = value;
            }
        }
        public virtual Int32 Downloadstatus
        {
            get { return _downloadstatus; }
            set
            {
                _isChanged |= !(_downloadstatus == value);
                _downloadstatus = value;
            }
        }

        public virtual Boolean IsChanged
        {
            get { return _isChanged; }
        }

        public virtual Boolean IsDeleted
        {
            get { return _isDeleted; }
        }

        public virtual IList<Downloadrecipients> DownloadRecipients
        {
            get { return _downloadrecipients; }
            set
            {
                // Only replacing the list with another instance counts as a change. Adding to or
                // removing from the current list leaves IsChanged untouched.
                _isChanged |= !ReferenceEquals(_downloadrecipients, value);
                _downloadrecipients = value;
            }
        }

        /// <summary>
        /// Marks only this object. The recipient objects in DownloadRecipients keep their own
        /// IsDeleted unchanged.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            // The exact type check means a subclass instance never equals a Downloads instance,
            // even with the same Downloadid.
            if (obj == null || obj.GetType() != (GetType()))
                return false;
            Downloads u = (Downloads)obj;
            return u != null && _downloadid == u.Downloadid;
        }

        /// <summary>
        /// Derived from the id alone, matching Equals. Changing Downloadid changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(new int?[] { _downloadid });
        }

        #region Fields

        private Boolean _isChanged = false;
        private Boolean _isDeleted = false;

        private Int32 _downloadid;
        private Int32 _object;
        private Int32 _version;
        private DateTime _datecreated;
        private Int32 _usercreated;
        private System.String _createdusername;
        private Int32 _dltype;
        private System.String _name;
        private System.String _description;
        private System.String _mailsubject;
        private System.String _mailbody;
        private DateTime _validuntil;
        private Int32 _alloweddlqty;
        private Int32 _downloadstatus;
        private IList<Downloadrecipients> _downloadrecipients;

        #endregion
    }
}
