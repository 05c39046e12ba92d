/*
 * Holds an absolute path entry for an object, identified by numeric ids, and records whether it
 * has been edited. Setters OR an inequality test into a change flag that no member resets. The
 * path text is limited to 800 characters, and equality and hashing use only the path id.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Domain object for Objectpaths Entity.
    /// </summary>

    public class Objectpaths
    {
        //change tracking flags
        bool _isChanged = false;
        /// <summary>
        /// Raised by MarkAsDeleted and never cleared.
        /// </summary>
        bool _isDeleted = false;

        // member variables
        int _objectpathid; //NotNull default: 0
        int _object; //NotNull default: 0
        string _abspath; //Size: 800, NotNull default: null
        int _abspathtype; //NotNull default: 0

        /// <summary>
        /// Direct field initialisation keeps IsChanged false at construction.
        /// </summary>
        public Objectpaths()
        {
            _objectpathid = 0;
            _object = 0;
            _abspath = null;
            _abspathtype = 0;
        }

        //access properties

        public virtual int Objectpathid
        {
            get { return _objectpathid; }
            set
            {
                _isChanged |= ((Object)_objectpathid == null || (Object)value == null || _objectpathid != value); _objectpathid = value;
                    
            }
        }

        public virtual int Object
        {
            get { return _object; }
            set
            {
                // The owning object is stored as a plain int, and any value is accepted.
                _isChanged |= ((Object)_object == null || (Object)value == null || _object != value); _object = value;
                    
            }
        }

        public virtual string Abspath
        {
            get { return _abspath; }
            set
            {
                // Up to 800 characters are accepted. An 801-character path throws without changing
                // the stored path or the flag.
                if (value != null)
                    if (value.Length > 800)
                        throw new ArgumentOutOfRangeException("Invalid value for Abspath", value, value.ToString());
                _isChanged |= (_abspath != value); _abspath = value;
            }
        }

        public virtual int Abspathtype
        {
            get { return _abspathtype; }
            set
            {
                // Any int is stored; no set of path types is enforced here.
                _isChanged |= ((Object)_abspathtype == null || (Object)value == null || _abspathtype != value); _abspathtype = value;
                    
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
        /// Both flags go up, and the path data stays as it was.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
            _isDeleted = true;
            _isChanged = true;
        }

        #region System.Object Overrides

        /// <summary>
        /// Compares the other instance's field directly rather than its virtual property, so an
        /// override of Objectpathid in a derived type is not consulted on that side. Two entries
        /// still at id 0 are equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            if ((Object)this == obj) return true;
            if (obj == null || !(obj is Objectpaths)) return false;

            Objectpaths p = (Objectpaths)obj;

            if (p != null && _objectpathid == p._objectpathid) return true;

            return false;
        }

        /// <summary>
        /// Uses the id alone, matching Equals.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return HashCodeHelper.Combine(_objectpathid);
        }
        #endregion
    }
}
