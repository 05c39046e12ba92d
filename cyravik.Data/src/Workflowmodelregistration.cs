/*
 * Describes one registration of a Workflowmodel, with a role string of up to 255 characters and
 * integers for user, group, object type and registration type. It also carries change and deletion
 * flags and uses id-based equality and hashing. Every setter follows the same compare-then-store
 * pattern on the shared dirty flag.
 */
using System;
using NHibernate;
namespace cyravik.Data.Dal
{
    public class Workflowmodelregistration
    {
        private bool _isChanged;
        private bool _isDeleted;

        private int _workflowmodelregistrationid;
        private Workflowmodel _workflowmodel;
        private string _startbyrole;
        private int _startbyuser;
        private int _startbygroup;
        private int _objecttype;
        private int _registrationtype;

		public Workflowmodelregistration()
		{
			this._workflowmodelregistrationid = 0;
			this._workflowmodel = null;
			this._startbyrole = null;
			this._startbyuser = 0;
			this._startbygroup = 0;
			this._objecttype = 0;
			// Registration type starts at 1 while every other integer here starts at 0; because
			// the field is set directly, a new instance is still not marked changed.
			this._registrationtype = 1;
		}

		public virtual int Workflowmodelregistrationid
		{ 
			get { return this._workflowmodelregistrationid; }
			set
			{
				this._isChanged |= !true.Equals(_workflowmodelregistrationid == value);
                this._workflowmodelregistrationid = value;
			}
		}

		public virtual Workflowmodel Workflowmodel
		{ 
			get { return this._workflowmodel; }
			set
			{
				// Reference comparison, so swapping in another Workflowmodel object raises the
				// flag even if both represent the same model.
				this._isChanged |= !true.Equals((object)_workflowmodel == (object)value);
                this._workflowmodel = value;
			}
		}

		public virtual string Startbyrole
		{ 
			get { return this._startbyrole; }
			set
			{
				// Exactly 255 characters is stored; 256 throws and leaves the field and the flag
				// as they were.
				if (value != null && value.Length > 255)
					throw new ArgumentOutOfRangeException("Invalid value for Startbyrole", value, value.ToString());

				_isChanged |= _startbyrole != value;
                this._startbyrole = value;
			}
		}

		public virtual int Startbyuser
		{ 
			get { return this._startbyuser; }
			set
			{
				this._isChanged |= !true.Equals(_startbyuser == value);
                this._startbyuser = value;
			}
		}

		public virtual int Startbygroup
		{ 
			get { return this._startbygroup; }
			set
			{
				this._isChanged |= !true.Equals(_startbygroup == value);
                this._startbygroup = value;
			}
		}

		public virtual int Objecttype
		{ 
			get { return this._objecttype; }
			set
			{
				this._isChanged |= !true.Equals(_objecttype == value);
                this._objecttype = value;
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

		public virtual int Registrationtype
		{ 
			get { return this._registrationtype; }
			set
			{
				this._isChanged |= !true.Equals(_registrationtype == value);
                this._registrationtype = value;
			}
		}

		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			_isChanged = true;
		}

		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			// Derived types pass the is check, so equality reduces to comparing ids.
			if (obj == null || !(obj is Workflowmodelregistration)) return false;

			Workflowmodelregistration other = obj as Workflowmodelregistration;
      			
			return other != null
				&& _workflowmodelregistrationid == other.Workflowmodelregistrationid;
		}

		public override int GetHashCode()
		{
			// The hash follows the mutable id, so changing the id after placing the object in a
			// hashed collection strands it under its old hash.
			return HashCodeHelper.Combine(new int?[] {
				_workflowmodelregistrationid});
		}
    }
}
