/*
 * Links a workflow to a data object and a version number as a change-tracked entity. Each setter
 * ORs a difference test into the shared _isChanged flag. MarkAsDeleted raises both the deletion
 * and changed flags. Equals and GetHashCode rely on Workflowobjectid alone.
 */
using System;

namespace cyravik.Data.Dal
{
    /// <summary>
    /// Verknüpfung des Datenobjekts mit dem Workflow
    /// </summary>
    public class Workflowobject
    {
        /// <summary>
        /// Shared by all setters and raised with |=, so reverting a value does not clear it.
        /// </summary>
        private bool _isChanged;
        private bool _isDeleted;

        private int _workflowobjectid;
        /// <summary>
        /// Both references start as null, so callers must handle a link that has no workflow or
        /// object yet.
        /// </summary>
        private Workflow _workflow;
        private Objects _object;
        private int _version;

        #region constructors

        /// <summary>
        /// Writes fields directly, so a new instance reports IsChanged false until a setter
        /// receives a differing value.
        /// </summary>
        public Workflowobject()
        {
            #region default values

            _workflowobjectid = 0;
			_workflow = null;
			_object = null;
			_version = 0;

            #endregion
        }

        #endregion

        #region public properties

        public virtual int Workflowobjectid
        {
            get { return _workflowobjectid; }
            set
            {
                _isChanged |= (_workflowobjectid != value);
                _workflowobjectid = value;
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
                // Uses the != operator of Workflow. Whatever that operator decides determines
                // whether the flag is set.
                _isChanged |= (_workflow != value);
                _workflow = value; 
            }
        }

        public virtual Objects Object
        {
            get 
            {
				return _object; 
            }
            set 
            {
                _isChanged |= (_object != value);
                _object = value; 
            }
        }

        public virtual int Version
        {
            get { return _version; }
            set
            {
                _isChanged |= (_version != value);
                _version = value;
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
            get { return _isChanged; }
        }

        public virtual bool IsDeleted
        {
            get { return _isDeleted; }
        }

        public virtual void MarkAsDeleted()
        {
            // Both flags are raised, and no member here lowers either again.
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
            else if (obj == null || !(obj is Workflowobject))
                return false;

            Workflowobject other = (Workflowobject)obj;

            // Identity is the id only. The workflow, object and version do not take part in
            // equality.
            return other != null &&
						this._workflowobjectid == other.Workflowobjectid;
        }

        /// <summary>
        /// Hashcode für die Klasse zu Verwendung in Assoziativen Container
        /// </summary>
        public override int GetHashCode()
        {
            // Feeds only _workflowobjectid, the same field that Equals compares.
            return HashCodeHelper.Combine(new int?[] {_workflowobjectid});
        }

        #endregion
    }
} // end of namespace
