/*
 * Describes one field definition as a mutable record: its owning object type and field type,
 * display texts, lookup and plugin settings, and auto-calculation and lock settings. Each setter
 * compares the new value with the stored one and ORs the result into a change flag. String setters
 * first throw on values longer than a fixed limit. MarkAsDeleted sets both flags, and Equals and
 * GetHashCode depend only on Objecttypedefinitionid. Two nested enums name the auto-calculation
 * modes, which can be combined, and the lock states.
 */
using System;

namespace cyravik.Data.Dal
{
	public class Objecttypedefinition
	{
		/// <summary>
		/// Only ever set to true, by setters and MarkAsDeleted. Reading false means no property
		/// assignment has changed a value since construction.
		/// </summary>
		private bool _isChanged;
		private bool _isDeleted;
		
		private int _objecttypedefinitionid;
		private cyravik.Data.Dal.Objecttypes _objecttype;
		private cyravik.Data.Dal.Fieldtypes _fieldtype;
		private string _fieldname;
		private string _prompt;
		private string _description;
		private string _category;
		private bool? _required;
		private bool? _valuelookup;
		private string _predefinedvalues;
		private bool _system;
		private bool? _public;
		private int? _position;
		private string _defaultvalue;
		private int _lockstate;
		private int? _fieldhidden;
		private string _fieldformat;
		private int _autocalc;
		private string _autocalcexpression;
		private int? _multiline;
		private int _fieldlookuptype;
		private string _fieldlookupfilter;
		private string _fieldlookuppluginname;
		private string _fieldlookupvaluemapping;
		private string _fieldlookuppluginlistener;
		private string _fieldlookuppluginfilter;
		private string _customfunctions;
		private string _customrenderer;

		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Objecttypedefinition()
		{
			// The constructor does not assign _customfunctions and _customrenderer, so they keep
			// the default null like the other strings. _system, _lockstate, _autocalc and
			// _fieldlookuptype start at false or 0 rather than null.
			_objecttypedefinitionid = 0;
			_objecttype = null;
			_fieldtype = null;
			_fieldname = null;
			_prompt = null;
			_description = null;
			_category = null;
			_required = null;
			_valuelookup = null;
			_predefinedvalues = null;
			_system = false;
			_public = null;
			_position = null;
			_defaultvalue = null;
			_lockstate = 0;
			_fieldhidden = null;
			_fieldformat = null;
			_autocalc = 0;
			_autocalcexpression = null;
			_multiline = null;
			_fieldlookuptype = 0;
			_fieldlookupfilter = null;
			_fieldlookuppluginname = null;
			_fieldlookupvaluemapping = null;
			_fieldlookuppluginlistener = null;
			_fieldlookuppluginfilter = null;

		}
		
		/// <summary>
		/// The members are distinct powers of two, so several can share one value. AutoCalcForNew |
		/// AutoCalcForUpdate gives 2 + 4 = 6, and 6 &amp; AutoCalcForUpdate yields 4, which is
		/// nonzero, so that mode counts as set.
		/// </summary>
		[Flags]
		public enum AutoCalcMode
		{
			None = 0,
			AutoCalcForProposal = 1,
			AutoCalcForNew = 2,
			AutoCalcForUpdate = 4,
			AutoCalcForRelocation = 8,
			AutoCalcForObjectMaintenance = 16
		}
		
		/// <summary>
		/// Not marked with Flags: 0, 1 and 2 name separate states rather than bits meant to be
		/// combined.
		/// </summary>
		public enum LockStates
		{
			None = 0,
			LockedAfterCreation = 1,
			AlwaysLocked = 2
		}
		


		
		public virtual int Objecttypedefinitionid
		{
			get { return _objecttypedefinitionid; }
			set { _isChanged |= _objecttypedefinitionid != value; _objecttypedefinitionid = value; }
		}
		
		public virtual cyravik.Data.Dal.Objecttypes Objecttype
		{
			get { return _objecttype; }
			// Objecttypes does not overload != or Equals-based operators, so this compares
			// references. Assigning a different instance that carries the same Objecttypeid still
			// sets the changed flag.
			set { _isChanged |= _objecttype != value; _objecttype = value; }
		}
		
		public virtual cyravik.Data.Dal.Fieldtypes Fieldtype
		{
			get { return _fieldtype; }
			set { _isChanged |= _fieldtype != value; _fieldtype = value; }
		}
		
		public virtual string Fieldname
		{
			get { return _fieldname; }
			// Null passes the check. A 51-character name throws before the field or the changed
			// flag is touched.
			set { if (value != null && value.Length > 50) throw new ArgumentOutOfRangeException( "Invalid value for Fieldname", value, value.ToString()); _isChanged |= _fieldname != value; _fieldname = value; }
		}
		
		public virtual string Prompt
		{
			get { return _prompt; }
			set { if (value != null && value.Length > 50) throw new ArgumentOutOfRangeException( "Invalid value for Prompt", value, value.ToString()); _isChanged |= _prompt != value; _prompt = value; }
		}
		
		public virtual string Description
		{
			get { return _description; }
			// Description accepts up to 1000 characters, while the short texts Fieldname, Prompt
			// and Category stop at 50.
			set { if (value != null && value.Length > 1000) throw new ArgumentOutOfRangeException( "Invalid value for Description", value, value.ToString()); _isChanged |= _description != value; _description = value; }
		}
		
		public virtual string Category
		{
			get { return _category; }
			set { if (value != null && value.Length > 50) throw new ArgumentOutOfRangeException( "Invalid value for Category", value, value.ToString()); _isChanged |= _category != value; _category = value; }
		}
		
		public virtual bool? Required
		{
			get { return _required; }
			// The lifted comparison on bool? treats null as distinct from both true and false.
			// Moving from null to false therefore counts as a change.
			set { _isChanged |= _required != value; _required = value; }
		}
		
		public virtual bool? Valuelookup
		{
			get { return _valuelookup; }
			set { _isChanged |= _valuelookup != value; _valuelookup = value; }
		}
		
		public virtual string Predefinedvalues
		{
			get { return _predefinedvalues; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Predefinedvalues", value, value.ToString()); _isChanged |= _predefinedvalues != value; _predefinedvalues = value; }
		}
		
		public virtual bool System
		{
			get { return _system; }
			set { _isChanged |= _system != value; _system = value; }
		}
		
		public virtual bool? Public
		{
			get { return _public; }
			set { _isChanged |= _public != value; _public = value; }
		}
		
		public virtual int? Position
		{
			get { return _position; }
			// Same lifted comparison as the other nullable setters. Clearing a set position to
			// null, or setting 0 on a null position, both mark the record changed.
			set { _isChanged |= _position != value; _position = value; }
		}
		
		public virtual string Defaultvalue
		{
			get { return _defaultvalue; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Defaultvalue", value, value.ToString()); _isChanged |= _defaultvalue != value; _defaultvalue = value; }
		}
		
		public virtual int Lockstate
		{
			get { return _lockstate; }
			set { _isChanged |= _lockstate != value; _lockstate = value; }
		}
		
		public virtual int? Fieldhidden
		{
			get { return _fieldhidden; }
			set { _isChanged |= _fieldhidden != value; _fieldhidden = value; }
		}
		
		public virtual string Fieldformat
		{
			get { return _fieldformat; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Fieldformat", value, value.ToString()); _isChanged |= _fieldformat != value; _fieldformat = value; }
		}
		

		
		public virtual int Autocalc
		{
			get { return _autocalc; }
			set { _isChanged |= _autocalc != value; _autocalc = value; }
		}
		
		public virtual string Autocalcexpression
		{
			get { return _autocalcexpression; }
			set { if (value != null && value.Length > 1000) throw new ArgumentOutOfRangeException( "Invalid value for Autocalcexpression", value, value.ToString()); _isChanged |= _autocalcexpression != value; _autocalcexpression = value; }
		}
		
		public virtual int? Multiline
		{
			get { return _multiline; }
			set { _isChanged |= _multiline != value; _multiline = value; }
		}
		
		public virtual int Fieldlookuptype
		{
			get { return _fieldlookuptype; }
			set { _isChanged |= _fieldlookuptype != value; _fieldlookuptype = value; }
		}
		
		public virtual string Fieldlookupfilter
		{
			get { return _fieldlookupfilter; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Fieldlookupfilter", value, value.ToString()); _isChanged |= _fieldlookupfilter != value; _fieldlookupfilter = value; }
		}
		
		public virtual string Fieldlookuppluginname
		{
			get { return _fieldlookuppluginname; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Fieldlookuppluginname", value, value.ToString()); _isChanged |= _fieldlookuppluginname != value; _fieldlookuppluginname = value; }
		}
		
		public virtual string Fieldlookupvaluemapping
		{
			get { return _fieldlookupvaluemapping; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Fieldlookupvaluemapping", value, value.ToString()); _isChanged |= _fieldlookupvaluemapping != value; _fieldlookupvaluemapping = value; }
		}
		
		public virtual string Fieldlookuppluginlistener
		{
			get { return _fieldlookuppluginlistener; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Fieldlookuppluginlistener", value, value.ToString()); _isChanged |= _fieldlookuppluginlistener != value; _fieldlookuppluginlistener = value; }
		}
		
		public virtual string Fieldlookuppluginfilter
		{
			get { return _fieldlookuppluginfilter; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Fieldlookuppluginfilter", value, value.ToString()); _isChanged |= _fieldlookuppluginfilter != value; _fieldlookuppluginfilter = value; }
		}
		
		public virtual string Customfunctions
		{
			get { return _customfunctions; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for CustomFunctions", value, value.ToString()); _isChanged |= _customfunctions != value; _customfunctions = value; }
		}
		
		public virtual string Customrenderer
		{
			get { return _customrenderer; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for CustomRenderer", value, value.ToString()); _isChanged |= _customrenderer != value; _customrenderer = value; }
		}
		

		
		public virtual bool IsChanged { get { return _isChanged; } }
		public virtual bool IsDeleted { get { return _isDeleted; } }
		
		/// <summary>
		/// Also sets the changed flag, so a caller that checks only IsChanged still picks up the
		/// pending deletion.
		/// </summary>
		public virtual void MarkAsDeleted() 
		{
			_isDeleted = true;
			_isChanged = true;
		}

		/// <summary>
		/// Identity rests only on the id. Two unsaved definitions both carrying 0 compare equal
		/// even if their field names differ. A subclass instance with a matching id also compares
		/// equal, because the is test accepts derived types.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			if (obj == null || !(obj is Objecttypedefinition)) return false;
			
			Objecttypedefinition equalityCheck = (Objecttypedefinition) obj;

			return ( (equalityCheck != null) && (_objecttypedefinitionid == equalityCheck.Objecttypedefinitionid) );

		}

		/// <summary>
		/// Hashes the same single field that Equals compares, so equal objects get equal hash codes
		/// as hash-based collections require.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCodeHelper.Combine(_objecttypedefinitionid);

		}



	}
}
