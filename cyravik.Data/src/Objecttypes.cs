/*
 * Describes one object type as a mutable record: names, a description, four icon images as byte
 * arrays, parent settings, a description lookup, an XML template, import script paths and code,
 * and update and versioning settings. Setters throw on strings over a fixed length, then OR a
 * difference test into a change flag. IsChanged exposes that flag, and MarkAsDeleted sets it
 * together with the delete flag. Equality and hashing rely only on Objecttypeid.
 * Objecttypedefinition refers to an instance of this type through its Objecttype property.
 */
using System;

namespace cyravik.Data.Dal
{
	public class Objecttypes
	{
		/// <summary>
		/// No member here resets this flag. A setter that stores a different value, or
		/// MarkAsDeleted, turns it on for good.
		/// </summary>
		private bool _isChanged;
		private bool _isDeleted;
		
		private int _objecttypeid;
		private string _name;
		private string _displayname;
		private string _internalname;
		private string _description;
		private byte[] _icon;
		private byte[] _iconselected;
		private byte[] _mediumicon;
		private byte[] _largeicon;
		private string _allowedparenttypes;
		private string _typeidentifier;
		private int? _view;
		private int? _defaultparent;
		private bool? _fulltextindexed;
		private string _predefineddescription;
		private string _defaultdescription;
		private bool? _descriptionlookup;
		private string _xmltemplate;
		private int? _typehidden;
		private string _retentionclass;
		private string _preimportscriptfile;
		private string _preimportscriptcode;
		private string _postimportscriptfile;
		private string _postimportscriptcode;
		private string _updatekeyfields;
		private int? _updateloctype;
		private int _versionincrementstyle;
		private int _submaintenanceonobjectchange;
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Objecttypes()
		{
			_objecttypeid = 0;
			_name = null;
			_displayname = null;
			_internalname = null;
			_description = null;
			// The four image arrays start empty rather than null, so reading Length on a fresh
			// instance gives 0 instead of throwing. The setters still accept null afterwards.
			_icon = new byte[0];
			_iconselected = new byte[0];
			_mediumicon = new byte[0];
			_largeicon = new byte[0];
			_allowedparenttypes = null;
			_typeidentifier = null;
			_view = null;
			_defaultparent = null;
			_fulltextindexed = null;
			_predefineddescription = null;
			_defaultdescription = null;
			_descriptionlookup = null;
			_xmltemplate = null;
			// Typehidden is the only nullable field given a non-null start value. A fresh instance
			// reports Typehidden.HasValue as true, while View, Defaultparent and Updateloctype
			// report false.
			_typehidden = 0;
			_retentionclass = null;
			_preimportscriptfile = null;
			_preimportscriptcode = null;
			_postimportscriptfile = null;
			_postimportscriptcode = null;
			_updatekeyfields = null;
			_updateloctype = null;
			_versionincrementstyle = 0;
			_submaintenanceonobjectchange = 0;

		}



		
		public virtual int Objecttypeid
		{
			get { return _objecttypeid; }
			set { _isChanged |= _objecttypeid != value; _objecttypeid = value; }
		}
		
		public virtual string Name
		{
			get { return _name; }
			set { if (value != null && value.Length > 50) throw new ArgumentOutOfRangeException( "Invalid value for Name", value, value.ToString()); _isChanged |= _name != value; _name = value; }
		}
		
		public virtual string Displayname
		{
			get { return _displayname; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Displayname", value, value.ToString()); _isChanged |= _displayname != value; _displayname = value; }
		}
		
		public virtual string Internalname
		{
			get { return _internalname; }
			set { if (value != null && value.Length > 50) throw new ArgumentOutOfRangeException( "Invalid value for Internalname", value, value.ToString()); _isChanged |= _internalname != value; _internalname = value; }
		}
		
		public virtual string Description
		{
			get { return _description; }
			// Here Description is capped at 50 characters, unlike
			// Objecttypedefinition.Description, which takes up to 1000.
			set { if (value != null && value.Length > 50) throw new ArgumentOutOfRangeException( "Invalid value for Description", value, value.ToString()); _isChanged |= _description != value; _description = value; }
		}
		
		public virtual byte[] Icon
		{
			get { return _icon; }
			// Arrays compare by reference. Assigning a new array with identical bytes still marks
			// the record changed, while editing bytes inside the stored array does not.
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Icon", value, value.ToString()); _isChanged |= _icon != value; _icon = value; }
		}
		
		public virtual byte[] Iconselected
		{
			get { return _iconselected; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Iconselected", value, value.ToString()); _isChanged |= _iconselected != value; _iconselected = value; }
		}
		
		public virtual byte[] Mediumicon
		{
			get { return _mediumicon; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Mediumicon", value, value.ToString()); _isChanged |= _mediumicon != value; _mediumicon = value; }
		}
		
		public virtual byte[] Largeicon
		{
			get { return _largeicon; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Largeicon", value, value.ToString()); _isChanged |= _largeicon != value; _largeicon = value; }
		}
		
		public virtual string Allowedparenttypes
		{
			get { return _allowedparenttypes; }
			// Allowedparenttypes takes up to 1000 characters, the longest bounded text limit in
			// this class.
			set { if (value != null && value.Length > 1000) throw new ArgumentOutOfRangeException( "Invalid value for Allowedparenttypes", value, value.ToString()); _isChanged |= _allowedparenttypes != value; _allowedparenttypes = value; }
		}
		
		public virtual string Typeidentifier
		{
			get { return _typeidentifier; }
			// A limit of 1 leaves only null, the empty string or a single character. "AB" throws
			// before any state changes.
			set { if (value != null && value.Length > 1) throw new ArgumentOutOfRangeException( "Invalid value for Typeidentifier", value, value.ToString()); _isChanged |= _typeidentifier != value; _typeidentifier = value; }
		}
		
		public virtual int? View
		{
			get { return _view; }
			set { _isChanged |= _view != value; _view = value; }
		}
		
		public virtual int? Defaultparent
		{
			get { return _defaultparent; }
			set { _isChanged |= _defaultparent != value; _defaultparent = value; }
		}
		
		public virtual bool? Fulltextindexed
		{
			get { return _fulltextindexed; }
			set { _isChanged |= _fulltextindexed != value; _fulltextindexed = value; }
		}
		
		public virtual string Predefineddescription
		{
			get { return _predefineddescription; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Predefineddescription", value, value.ToString()); _isChanged |= _predefineddescription != value; _predefineddescription = value; }
		}
		
		public virtual string Defaultdescription
		{
			get { return _defaultdescription; }
			set { if (value != null && value.Length > 50) throw new ArgumentOutOfRangeException( "Invalid value for Defaultdescription", value, value.ToString()); _isChanged |= _defaultdescription != value; _defaultdescription = value; }
		}
		
		public virtual bool? Descriptionlookup
		{
			get { return _descriptionlookup; }
			set { _isChanged |= _descriptionlookup != value; _descriptionlookup = value; }
		}
		
		public virtual string Xmltemplate
		{
			get { return _xmltemplate; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Xmltemplate", value, value.ToString()); _isChanged |= _xmltemplate != value; _xmltemplate = value; }
		}
		
		public virtual int? Typehidden
		{
			get { return _typehidden; }
			// Because the field starts at 0, setting null on a fresh instance counts as a change,
			// and so does setting any value other than 0.
			set { _isChanged |= _typehidden != value; _typehidden = value; }
		}
		
		public virtual string Retentionclass
		{
			get { return _retentionclass; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Retentionclass", value, value.ToString()); _isChanged |= _retentionclass != value; _retentionclass = value; }
		}
		
		public virtual string Preimportscriptfile
		{
			get { return _preimportscriptfile; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Preimportscriptfile", value, value.ToString()); _isChanged |= _preimportscriptfile != value; _preimportscriptfile = value; }
		}
		
		public virtual string Preimportscriptcode
		{
			get { return _preimportscriptcode; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Preimportscriptcode", value, value.ToString()); _isChanged |= _preimportscriptcode != value; _preimportscriptcode = value; }
		}
		
		public virtual string Postimportscriptfile
		{
			get { return _postimportscriptfile; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Postimportscriptfile", value, value.ToString()); _isChanged |= _postimportscriptfile != value; _postimportscriptfile = value; }
		}
		
		public virtual string Postimportscriptcode
		{
			get { return _postimportscriptcode; }
			set { if (value != null && value.Length > Int32.MaxValue) throw new ArgumentOutOfRangeException( "Invalid value for Postimportscriptcode", value, value.ToString()); _isChanged |= _postimportscriptcode != value; _postimportscriptcode = value; }
		}
		
		public virtual string Updatekeyfields
		{
			get { return _updatekeyfields; }
			set { if (value != null && value.Length > 255) throw new ArgumentOutOfRangeException( "Invalid value for Updatekeyfields", value, value.ToString()); _isChanged |= _updatekeyfields != value; _updatekeyfields = value; }
		}
		
		public virtual int? Updateloctype
		{
			get { return _updateloctype; }
			set { _isChanged |= _updateloctype != value; _updateloctype = value; }
		}
		
		public virtual int Versionincrementstyle
		{
			get { return _versionincrementstyle; }
			set { _isChanged |= _versionincrementstyle != value; _versionincrementstyle = value; }
		}
		
		public virtual int Submaintenanceonobjectchange
		{
			get { return _submaintenanceonobjectchange; }
			set { _isChanged |= _submaintenanceonobjectchange != value; _submaintenanceonobjectchange = value; }
		}
		

		
		public virtual bool IsChanged { get { return _isChanged; } }
		public virtual bool IsDeleted { get { return _isDeleted; } }
		
		/// <summary>
		/// Sets the changed flag too, so a record marked for deletion always reports IsChanged as
		/// true.
		/// </summary>
		public virtual void MarkAsDeleted() 
		{
			_isDeleted = true;
			_isChanged = true;
		}

		/// <summary>
		/// A fresh instance has Objecttypeid 0, so two unsaved types compare equal. The reference
		/// test short-circuits self-comparison, and the is test admits subclass instances.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			if (obj == null || !(obj is Objecttypes)) return false;
			
			Objecttypes equalityCheck = (Objecttypes) obj;

			return ( (equalityCheck != null) && (_objecttypeid == equalityCheck.Objecttypeid) );

		}

		/// <summary>
		/// Uses the same field as Equals, so equal objects share a hash code. Changing Objecttypeid
		/// while the object is in a hash set or used as a dictionary key leaves it filed under its
		/// old hash.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCodeHelper.Combine(_objecttypeid);

		}

	}
}
