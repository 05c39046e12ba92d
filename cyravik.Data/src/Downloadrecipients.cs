/*
 * Ties one recipient user id to a Downloads object, together with a URL of at most 255 characters,
 * a status code and a quantity counter. Downloads keeps instances of this class in its
 * DownloadRecipients list, and Downloadoperations points back to one through its Downloadrecipient
 * property. Setters raise a sticky change flag, and equality and hashing use Downloadrecipientid
 * only.
 */
using System;
namespace cyravik.Data.Dal
{
    public class Downloadrecipients
    {
        public Downloadrecipients()
        {
            _downloadrecipientid = 0;
            _download = null;
            _recipientuser = 0;
            _url = null;
            _recipientuserstatus = 0;
            _downloadquantity = 0;
        }

        public virtual Int32 Downloadrecipientid
        {
            get { return _downloadrecipientid; }
            set
            {
                _isChanged |= !(_downloadrecipientid == value);
                _downloadrecipientid = value;
            }
        }

        public virtual Downloads Download
        {
            get { return _download; }
            set
            {
                // Compares references. Assigning this does not add the recipient to the Downloads
                // object's DownloadRecipients list, so the two sides must be kept in step
                // separately.
                _isChanged |= !ReferenceEquals(_download, value);
                _download = value;
            }
        }

        public virtual Int32 Recipientuser
        {
            get { return _recipientuser; }
            set
            {
                _isChanged |= !(_recipientuser == value);
                _recipientuser = value;
            }
        }

        public virtual System.String Url
        {
            get { return _url; }
            set
            {
                // Null is stored without a check. A 256-character URL throws before anything
                // changes, while 255 characters is accepted.
                if (value != null)
                {
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Url", value, value.ToString());
                }
                _isChanged |= _url != value; _url = value;
            }
        }

        public virtual Int32 Recipientuserstatus
        {
            get { return _recipientuserstatus; }
            set
            {
                _isChanged |= !(_recipientuserstatus == value);
                _recipientuserstatus = value;
            }
        }
        /// <summary>
        /// No range check is made, so negative values are stored as given.
        /// </summary>
        public virtual Int32 Downloadquantity
        {
            get { return _downloadquantity; }
            set
            {
                _isChanged |= !(_downloadquantity == value);
                _downloadquantity = value;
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
            // Requires an identical runtime type, not merely a compatible one.
            if (obj == null || obj.GetType() != (GetType()))
                return false;
            Downloadrecipients u = (Downloadrecipients)obj;
            return u != null && _downloadrecipientid == u.Downloadrecipientid;
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(new int?[] {_downloadrecipientid});
        }

        #region Fields

        private Boolean _isChanged = false;
        private Boolean _isDeleted = false;

        private Int32 _downloadrecipientid;
        private Downloads _download;
        private Int32 _recipientuser;
        private System.String _url;
        private Int32 _recipientuserstatus;
        private Int32 _downloadquantity;

        #endregion
    }
}
