/*
 * Holds one record linking a user id to a query, with a one-character type code, a description and
 * a query text, and tracks whether it has been modified or flagged for removal. Every setter
 * compares the new value with the stored one and ORs the result into one shared changed flag. The
 * string setters reject overlong input before storing anything. Equality and hashing use only the
 * record id.
 */
using System;
namespace cyravik.Data.Dal
{
    [Serializable]
    public class Usersandqueries
    {
        #region Constructors...
        public Usersandqueries()
        {
           // A new instance starts with zero ids and null for the nullable id and all text, and
           // both flags are false, so it reports unchanged.
           _usersandqueriesid = 0;
           _userid = 0;
           _queryid = null;
           _querytype = null;
           _querydescription = null;
           _simplequerytext = null;
        }
        #endregion
        #region Public Properties...
        public virtual int Usersandqueriesid
        {
            get { return _usersandqueriesid; }
            // The |= makes the changed flag sticky. Assigning 5 over 3 sets it, and assigning 3
            // back afterwards leaves it true; assigning the value already stored leaves the flag
            // as it was.
            set { _isChanged |= (_usersandqueriesid != value); _usersandqueriesid = value; }
        }
        public virtual int Userid
        {
            get { return _userid; }
            set { _isChanged |= (_userid != value); _userid = value; }
        }
        public virtual int? Queryid
        {
            get { return _queryid; }
            // The lifted != on int? treats two nulls as equal, so assigning null over null does
            // not mark the record changed.
            set { _isChanged |= (_queryid != value); _queryid = value; }
        }
        public virtual string Querytype 
        {
          get { return _querytype;}
          set
          {
            // Null skips the length check and is stored. Only strings longer than one character
            // throw, so "" and "A" pass while "AB" throws before the field or the flag is touched.
            if(value != null)
              if (value.Length > 1)
                throw new ArgumentOutOfRangeException("Invalid value for Querytype", value, value.ToString());
            _isChanged |= (_querytype != value); _querytype = value;
          }
        }
        public virtual string Querydescription 
        {
          get { return _querydescription;}
          set
          {
            if(value != null)
              if (value.Length > 255)
                throw new ArgumentOutOfRangeException("Invalid value for Querydescription", value, value.ToString());
            _isChanged |= (_querydescription != value); _querydescription = value;
          }
        }
        public virtual string Simplequerytext 
        {
          get { return _simplequerytext;}
          set
          {
            if(value != null)
              if (value.Length > 3000)
                throw new ArgumentOutOfRangeException("Invalid value for Simplequerytext", value, value.ToString());
            _isChanged |= (_simplequerytext != value); _simplequerytext = value;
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
        /// Deletion also sets the changed flag, so a caller that checks only IsChanged still sees
        /// the record; nothing in this class clears either flag.
        /// </summary>
        public virtual void MarkAsDeleted()
        {
          _isDeleted = true;
          _isChanged = true;
        }
        #endregion            
        #region Private bookkeeping variables...
        private bool _isChanged;
        private bool _isDeleted;
        private int _usersandqueriesid;
        private int _userid;
        private int? _queryid;
        private string _querytype;
        private string _querydescription;
        private string _simplequerytext;
        #endregion

        #region Base Overrides Only
        public override bool Equals(Object obj)
        { 
          // Reference identity returns early. Otherwise any two instances of this type with the
          // same id are equal whatever their other fields hold, so two new records, both with id
          // 0, compare equal.
          if ((object)this == obj) return true;
          if ((obj == null) || !(obj is Dal.Usersandqueries)) return false;
          Dal.Usersandqueries castObj = (Dal.Usersandqueries)obj; 
          return (castObj != null) &&
            (this._usersandqueriesid == castObj.Usersandqueriesid);
        }
        /// <summary>
        /// Only the id is hashed, matching Equals. The id has a setter, so changing it gives the
        /// instance a different hash.
        /// </summary>
        public override int GetHashCode()
        {
          return HashCodeHelper.Combine(
            this._usersandqueriesid.GetHashCode());
        }        	
        #endregion
    }

}
