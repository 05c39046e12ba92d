/*
 * Stores one keyed form value for a workflow step as a change-tracked entity. A key and a
 * data-type string sit alongside several nullable value fields, one per value kind: bool, double,
 * DateTime, int and string. Nothing here ensures that only one of them is set or that it matches
 * Itemdatatype. Setters raise a shared _isChanged flag, string setters throw on over-long input,
 * and equality rests on Workflowvalueid.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Formularwerte für das aktuelle Schritt
    /// </summary>
    public class Workflowvalue
    {
        /// <summary>
        /// Raised by setters with |= and by MarkAsDeleted. It is never lowered.
        /// </summary>
        private bool _isChanged;
        private bool _isDeleted;

        private int _workflowvalueid;
        private Workflow _workflow;
        private string _itemkey;
        private string _itemdatatype;
        /// <summary>
        /// Every value field starts as null, so an unset value is distinguishable from false, 0 or
        /// an empty string.
        /// </summary>
        private bool? _itemvaluebool;
        private double? _itemvaluecurrency;
        private DateTime? _itemvaluedatetime;
        private int? _itemvaluenumeric;
        private string _itemvaluestring;
        #region constructors

        /// <summary>
        /// Assigns fields directly, so construction leaves IsChanged false.
        /// </summary>
        public Workflowvalue()
        {
            #region default values

            _workflowvalueid = 0;
			_workflow = null;
			_itemkey = null;
			_itemdatatype = null;
			_itemvaluebool = null;
			_itemvaluecurrency = null;
			_itemvaluedatetime = null;
			_itemvaluenumeric = null;
			_itemvaluestring = null;

            #endregion
        }

        #endregion

        #region public properties

        public virtual int Workflowvalueid
        {
            get { return _workflowvalueid; }
            set
            {
                _isChanged |= (_workflowvalueid != value);
                _workflowvalueid = value;
            }
        }

        public virtual Workflow Workflow
        {
            get 
            {
				return _workflow; 
            }
            set 
            {
                _isChanged |= (_workflow != value);
                _workflow = value; 
            }
        }

        public virtual string Itemkey
        {
            get 
            { 
                return _itemkey; 
            }
            set 
            {
                // Keys may have up to 255 characters. With 256 the setter throws before storing
                // anything.
                if (value != null && value.Length > 255)
                    throw new ArgumentOutOfRangeException("Invalid value for Itemkey", value, value.ToString());
                _isChanged |= (_itemkey != value);
                _itemkey = value; 
            }
        }

        public virtual string Itemdatatype
        {
            get 
            { 
                return _itemdatatype; 
            }
            set 
            {
                // The data-type string is limited to 10 characters. It is stored as given and
                // never checked against the value fields.
                if (value != null && value.Length > 10)
                    throw new ArgumentOutOfRangeException("Invalid value for Itemdatatype", value, value.ToString());
                _isChanged |= (_itemdatatype != value);
                _itemdatatype = value; 
            }
        }

        public virtual bool? Itemvaluebool
        {
            get { return _itemvaluebool; }
            set
            {
                _isChanged |= (_itemvaluebool != value);
                _itemvaluebool = value;
            }
        }

        public virtual double? Itemvaluecurrency
        {
            get { return _itemvaluecurrency; }
            set
            {
                // Lifted double comparison. Because NaN never equals NaN, assigning NaN while NaN
                // is already stored still marks the instance changed.
                _isChanged |= (_itemvaluecurrency != value);
                _itemvaluecurrency = value;
            }
        }

        public virtual DateTime? Itemvaluedatetime
        {
            get { return _itemvaluedatetime; }
            set
            {
                // Compared by ticks when both have values. A change from null to a date or back
                // counts as a change.
                _isChanged |= (_itemvaluedatetime != value);
                _itemvaluedatetime = value;
            }
        }

        public virtual int? Itemvaluenumeric
        {
            get 
            { 
                return _itemvaluenumeric; 
            }
            set 
            {
                // A change between null and 0 counts as a change, even though both might look
                // empty to a caller.
                _isChanged |= (_itemvaluenumeric != value);
                _itemvaluenumeric = value; 
            }
        }

        public virtual string Itemvaluestring
        {
            get 
            { 
                return _itemvaluestring; 
            }
            set 
            {
                if (value != null && value.Length > Int32.MaxValue)
                    throw new ArgumentOutOfRangeException("Invalid value for Itemvalue", value, value.ToString());
                // Compared by content, so an equal string does not raise the flag.
                _isChanged |= (_itemvaluestring != value);
                _itemvaluestring = value; 
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// Liefert zurück, ob sich die Werte für diese Instanz geändert haben,
        /// bzw. ob diese Instanz Neu ist.
        /// </summary>
        public virtual bool IsChanged
        {
            // True once any setter has received a differing value or the instance has been marked
            // deleted.
            get { return _isChanged; }
        }

        public virtual bool IsDeleted
        {
            get { return _isDeleted; }
        }

        public virtual void MarkAsDeleted()
        {
            // Permanent for this instance. The changed flag is raised too, so the deletion is
            // reported as a change.
            _isDeleted = true;
            _isChanged = true;
        }

        /// <summary>
        /// Bestimmt, ob das Objekt "obj" gleich dieser Instanz ist.
        /// </summary>
		public override bool Equals(object obj)
        {
            if ((object)this == obj)
                return true;
            else if (obj == null || !(obj is Workflowvalue))
                return false;

            Workflowvalue other = (Workflowvalue)obj;

            // Only ids are compared. Two new values with id 0 are equal even if their keys differ.
            return other != null &&
						this._workflowvalueid == other.Workflowvalueid;
        }

        /// <summary>
        /// Hashcode für die Klasse zu Verwendung in Assoziativen Container
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes only _workflowvalueid, which keeps the hash consistent with Equals.
            return HashCodeHelper.Combine(new int?[] {_workflowvalueid});
        }

        #endregion
    }
} // end of namespace
