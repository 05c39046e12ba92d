/*
 * Describes a collection owned by a registered system: type and status codes, a name, creation and
 * edit metadata, a public key string and the list of Sckeys entries that belong to it. Scalar and
 * reference setters follow the sticky change-flag pattern, with 255-character limits on the name
 * and user-name strings. The edit fields are nullable and start null, while Datecreated starts at
 * DateTime.MinValue rather than the current time. Sckeys points back here through its Sccollection
 * property, and equality and hashing use Sccollectionid only.
 */
using System;
using System.Collections.Generic;

namespace cyravik.Data.Dal
{
    [Serializable]
    public class Sccollections
    {
        public Sccollections()
        {
            _sccollectionid = 0;
            _systemreference = null;
            _coltype = 0;
            _colstatus = 0;
            _name = null;
            // Unlike Downloads, construction does not read the clock, so an unassigned creation
            // time stays at MinValue.
            _datecreated = DateTime.MinValue;
            _usercreated = 0;
            _createdusername = null;
            _dateedited = null;
            _useredited = null;
            _editedusername = null;
            _colpublickey = null;
            _users = null;

        }

        public virtual Int32 Sccollectionid
        {
            get { return _sccollectionid; }
            set
            {
                _isChanged |= !(_sccollectionid == value);
                _sccollectionid = value;
            }
        }

        public virtual Registeredsystems Systemreference
        {
            get { return _systemreference; }
            set
            {
                // Reference comparison: a different Registeredsystems instance counts as a change
                // even if it has the same identity.
                _isChanged |= !ReferenceEquals(_systemreference, value);
                _systemreference = value;
            }
        }

        public virtual Int32 Coltype
        {
            get { return _coltype; }
            set
            {
                _isChanged |= !(_coltype == value);
                _coltype = value;
            }
        }
        public virtual Int32 Colstatus
        {
            get { return _colstatus; }
            set
            {
                _isChanged |= !(_colstatus == value);
                _colstatus = value;
            }
        }

        public virtual System.String Name
        {
            get { return _name; }
            set
            {
                if (value != null)
                {
                    // Null is accepted. A 256-character name throws before the field or the flag
                    // changes.
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Name", value, value.ToString());
                }
                _isChanged |= _name != value; _name = value;
            }
        }

        public virtual DateTime Datecreated
        {
            get { return _datecreated; }
            set
            {
                _isChanged |= _datecreated != value;
                _datecreated = value;
            }
        }

        public virtual DateTime? Dateedited
        {
            get { return _dateedited; }
            set
            {
                // Lifted comparison: null to null is not a change, while null to a value or a
                // value to null raises the flag.
                _isChanged |= _dateedited != value;
                _dateedited = value;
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
                if (value != null)
                {
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Createdusername", value, value.ToString());
                }
                _isChanged |= _createdusername != value; _createdusername = value;
            }
        }

        public virtual Int32? Useredited
        {
            get { return _useredited; }
            set
            {
                // Behaves like Dateedited: a change is recorded only when the nullness or the
                // value actually differs.
                _isChanged |= _useredited != value;
                _useredited = value;
            }
        }

        public virtual System.String Editedusername
        {
            get { return _editedusername; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 255)
                        throw new ArgumentOutOfRangeException("Invalid value for Editedusername", value, value.ToString());
                }
                _isChanged |= _editedusername != value; _editedusername = value;
            }
        }

        public virtual System.String Colpublickey
        {
            get { return _colpublickey; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 2147483647)
                        throw new ArgumentOutOfRangeException("Invalid value for Colpublickey", value, value.ToString());
                }
                _isChanged |= _colpublickey != value; _colpublickey = value;
            }
        }

        /// <summary>
        /// Holds the Sckeys entries of this collection. Unlike the other setters, this one stores
        /// the list without touching IsChanged, so reassigning it never raises the flag.
        /// </summary>
        public virtual IList<Sckeys> Users
        {
            get { return _users; }
            set { _users = value; }
        }

        public virtual Boolean IsDeleted
        {
            get { return _isDeleted; }
        }

        public virtual Boolean IsChanged
        {
            get { return _isChanged; }
        }

        /// <summary>
        /// Marks only this collection. The Sckeys objects in Users keep their own IsDeleted
        /// unchanged.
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
            // Accepts subclasses through the is test. Two unsaved collections with id 0 compare
            // equal.
            if (obj == null || !(obj is Sccollections))
                return false;
            Sccollections u = (Sccollections)obj;
            return u != null && _sccollectionid == u.Sccollectionid;
        }

        /// <summary>
        /// Derived from Sccollectionid only, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(new int?[] {_sccollectionid});
        }

        #region Fields

        private Boolean _isChanged = false;
        private Boolean _isDeleted = false;
        private Int32 _sccollectionid;
        private Registeredsystems _systemreference;
        private Int32 _coltype;
        private Int32 _colstatus;
        private System.String _name;
        private DateTime _datecreated;
        private Int32 _usercreated;
        private System.String _createdusername;
        private DateTime? _dateedited;
        private Int32? _useredited;
        private System.String _editedusername;
        private System.String _colpublickey;
        private IList<Sckeys> _users;

        #endregion
    }
}
