/*
 * Models one configuration entry addressed by application, section and key, with a value and a
 * description attached. It has no numeric id: Equals requires the same runtime type and compares
 * those three strings, and GetHashCode combines their hashes, so the triple acts as a composite
 * key. Setters cap the three key parts at 50 characters and the value and description at 2000. Any
 * real change is recorded in a flag that only the setters and MarkAsDeleted ever raise.
 */
#pragma warning disable 1591

using System;

namespace cyravik.Data.Dal
{
	public class Configuration
	{
		#region Constructors
		public Configuration()
		{
			_application = null;
			_section = null;
			_key = null;
			_value = null;
			_description = null;
		}
		#endregion
		
		#region Public Properties
		public virtual string Application
		{
			get	{ return _application; }
			set 
			{
				// A length of 51 throws before assignment, while null bypasses the limit and is
				// stored.
				if(null != value && value.Length > 50) throw new ArgumentOutOfRangeException("Invalid value for Application", value, value.ToString());
				_isChanged |= (_application != value); _application = value; 
			}
		}
		public virtual string Section
		{
			get	{ return _section; }
			set 
			{
				if(null != value && value.Length > 50) throw new ArgumentOutOfRangeException("Invalid value for Section", value, value.ToString());
				_isChanged |= (_section != value); _section = value; 
			}
		}
		public virtual string Key
		{
			get	{ return _key; }
			set 
			{
				if(null != value && value.Length > 50) throw new ArgumentOutOfRangeException("Invalid value for Key", value, value.ToString());
				_isChanged |= (_key != value); _key = value; 
			}
		}
		public virtual string Value
		{
			get	{ return _value; }
			set 
			{
				if(null != value && value.Length > 2000) throw new ArgumentOutOfRangeException("Invalid value for Value", value, value.ToString());
				_isChanged |= (_value != value); _value = value; 
			}
		}
		public virtual string Description
		{
			get	{ return _description; }
			set 
			{
				if(null != value && value.Length > 2000) throw new ArgumentOutOfRangeException("Invalid value for Description", value, value.ToString());
				_isChanged |= (_description != value); _description = value; 
			}
		}
		#endregion
		
		#region Private Fields
		private bool _isChanged;
		private bool _isDeleted;
		private string _application;
		private string _section;
		private string _key;
		private string _value;
		private string _description;
		#endregion

		#region Public Methods
		public virtual bool IsChanged { get { return _isChanged; } }
		public virtual bool IsDeleted { get { return _isDeleted; } }
		
		public virtual void MarkAsDeleted()
		{
			_isDeleted = true;
			_isChanged = true;
		}
		#endregion

        public override bool Equals(object obj)
        {
          if (this == obj) return true;
          // The exact type match treats a derived instance as unequal even when it holds the same
          // key strings, unlike the is test used in sibling entities.
          if ((obj == null) || (obj.GetType() != GetType())) return false;
          var other = (Configuration)obj;
          // String equality here is ordinal and case-sensitive, so App/Main/Url and app/Main/Url
          // are distinct entries; two nulls in the same slot match.
          return (null != other) &&
            _application == other.Application &&
            _section == other.Section &&
            _key == other.Key;
        }

        public override int GetHashCode()
        {
          return HashCodeHelper.Combine(new System.Int32?[]
          {
            _application?.GetHashCode(),
            _section?.GetHashCode(),
            _key?.GetHashCode()
          });
        }
	}
}
