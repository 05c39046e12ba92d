/*
 * Links a Constr object to an integer object type under its own id. It uses the same sticky change
 * flag, deletion mark and id-only equality as the other entity classes here.
 */
using System;
namespace cyravik.Data.Dal
{
    public class Constrlookup
    {
        public Constrlookup()
        {
            _constrlookupid = 0;
            _constr = null;
            _objecttype = 0;
        }

        public virtual Int32 Constrlookupid
        {
            get { return _constrlookupid; }
            set
            {
                _isChanged |= !(_constrlookupid == value);
                _constrlookupid = value;
            }
        }

        public virtual Constr Constr
        {
            get { return _constr; }
            set
            {
                // Compares references. Assigning a different Constr instance raises IsChanged even
                // if that instance represents the same row. Reassigning the current instance does
                // not raise it.
                _isChanged |= !ReferenceEquals(_constr, value);
                _constr = value;
            }
        }

        public virtual Int32 Objecttype
        {
            get { return _objecttype; }
            set
            {
                _isChanged |= !(_objecttype == value);
                _objecttype = value;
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
            // Requires exactly the same runtime type, so an instance of a subclass never equals a
            // plain Constrlookup, even with the same id.
            if (obj == null || obj.GetType() != (GetType()))
                return false;
            Constrlookup u = (Constrlookup)obj;
            return u != null && _constrlookupid == u.Constrlookupid;
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(new int?[] {_constrlookupid});
        }

        #region Fields

        private Boolean _isChanged = false;
        private Boolean _isDeleted = false;

        private Int32 _constrlookupid;
        private Constr _constr;
        private Int32 _objecttype;

        #endregion
    }
}
