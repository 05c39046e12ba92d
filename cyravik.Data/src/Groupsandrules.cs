/*
 * Holds one group–rule–object-type entry with its right value and records whether it was modified
 * or marked for deletion. Each setter ORs its comparison into the changed flag, so the flag never
 * resets, and deletion sets both flags.
 */
using System;
using NHibernate;
namespace cyravik.Data.Dal
{
    /// <summary>
    /// The key is group, rule and object type. Right is data only, so changing it never affects
    /// equality.
    /// </summary>
    public class Groupsandrules
    {
        private bool _isChanged;
        private bool _isDeleted;

        private int _group;
        private Constr _rule;
        private int _objecttype;
        private int _right;

		public Groupsandrules()
		{
			this._group = 0;
			this._rule = null;
			this._objecttype = 0;
			this._right = 0;
		}

		public virtual int Group
		{ 
			get { return this._group; }
			set
			{
				// Assigning the current value leaves the flag alone, but changing 3 to 5 and back
				// to 3 still leaves it true.
				this._isChanged |= !true.Equals(_group == value);
                this._group = value;
			}
		}

		public virtual Constr Rule
		{ 
			get { return this._rule; }
			set
			{
				// Compared by reference, so a different Constr instance for the same rule still
				// counts as a change.
				this._isChanged |= !true.Equals((object)_rule == (object)value);
                this._rule = value;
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

		public virtual int Right
		{ 
			get { return this._right; }
			set
			{
				this._isChanged |= !true.Equals(_right == value);
                this._right = value;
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

		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			// Deletion also sets the changed flag, so a check on IsChanged alone still catches
			// deleted rows.
			_isChanged = true;
		}

		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			// Exact runtime types must match, so a subclass instance never equals a base instance.
			if (obj == null || obj.GetType() != GetType()) return false;

			Groupsandrules other = obj as Groupsandrules;
      			
			// Rules are matched by Constrid, so two entries whose rules are both null count as
			// equal.
			return other != null
				&& _group == other.Group
				&& Equals(_rule?.Constrid, other.Rule?.Constrid)
				&& _objecttype == other.Objecttype;
		}

		public override int GetHashCode()
		{
			// Hashes the same fields Equals compares, using Constrid rather than the Constr
			// instance.
			return HashCodeHelper.Combine(new int?[] {
				_group,
				_rule?.Constrid,
				_objecttype});
		}
    }
}
