/*
 * Records one download event: the recipient it belongs to, when it happened, agent and IP strings,
 * and a status code. Setters raise a sticky change flag, and both strings are limited to 255
 * characters before they are stored. Equality and hashing use Downloadoperationid only, and
 * MarkAsDeleted sets both the deleted and changed flags.
 */
using System;
namespace cyravik.Data.Dal
{
    public class Downloadoperations
    {
        public Downloadoperations()
        {
            _downloadoperationid = 0;
            _downloadrecipient = null;
            // Defaults to the local clock at construction, so an instance whose Datedownloaded is
            // never assigned carries the moment it was created.
            _datedownloaded = DateTime.Now;
            _agent = null;
            _ip = null;
            _downloadoperationstatus = 0;
        }

        public virtual Int32 Downloadoperationid
        {
            get { return _downloadoperationid; }
            set
            {
                _isChanged |= !(_downloadoperationid == value);
                _downloadoperationid = value;
            }
        }

        public virtual Downloadrecipients Downloadrecipient
        {
            get { return _downloadrecipient; }
            set
            {
                // Compares references: a different Downloadrecipients instance raises the flag
                // even when it has the same id.
                _isChanged |= !ReferenceEquals(_downloadrecipient, value);
                _downloadrecipient = value;
            }
        }

        public virtual DateTime Datedownloaded
        {
            get { return _datedownloaded; }
            set
            {
                _isChanged |= _datedownloaded != value;
                _datedownloaded = value;
            }
        }

        public virtual System.String Agent
        {
            get { return _agent; }
            set
            {
                // Null skips the check and is stored. A 256-character string throws before the
                // field or the flag is touched, while exactly 255 characters is accepted.
                if (value != null)
                {
                    // This overload puts the text "Invalid value for Agent" into ParamName and
                    // uses the rejected string as both ActualValue and Message.
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Agent", value, value.ToString());
                }
                _isChanged |= _agent != value; _agent = value;
            }
        }

        public virtual System.String Ip
        {
            get { return _ip; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Ip", value, value.ToString());
                }
                _isChanged |= _ip != value; _ip = value;
            }
        }

        public virtual Int32 Downloadoperationstatus
        {
            get { return _downloadoperationstatus; }
            set
            {
                _isChanged |= !(_downloadoperationstatus == value);
                _downloadoperationstatus = value;
            }
        }
        public virtual Boolean IsChanged { get { return _isChanged; } }
        public virtual Boolean IsDeleted { get { return _isDeleted; } }
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }
        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            // Exact runtime type match: subclass instances never compare equal here, whatever
            // their id.
            if (obj == null || obj.GetType() != (GetType()))
                return false;
            Downloadoperations u = (Downloadoperations)obj;
            return u != null && _downloadoperationid == u.Downloadoperationid;
        }

        /// <summary>
        /// Uses only the id, consistent with Equals. Two new instances with id 0 therefore share a
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(new int?[] {_downloadoperationid});
        }

        #region Fields

        private Boolean _isChanged = false;
        private Boolean _isDeleted = false;

        private Int32 _downloadoperationid;
        private Downloadrecipients _downloadrecipient;
        private DateTime _datedownloaded;
        private System.String _agent;
        private System.String _ip;
        private Int32 _downloadoperationstatus;

        #endregion
    }
}
