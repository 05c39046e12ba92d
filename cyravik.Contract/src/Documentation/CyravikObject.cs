/*
 * Data holders for describing how an object is documented. Class-level attributes declare regions
 * and a single head format, and a property-level attribute carries per-value formatting.
 * DocumentationObject gathers these for one object together with its DocumentationValue entries.
 * Each value pairs its Format attribute with an optional nested DocumentationObject in Head. None
 * of the types contain logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Documentation
{
	public class DocumentationObject
	{
		public String Key { get; set; }

		public String Name { get; set; }
		
		/// <summary>
		/// A list, because a class may carry several region attributes (AllowMultiple below).
		/// </summary>
		public IList<DocumentationRegionAttribute> Regions { get; set; }

		public DocumentationHeadAttribute HeadFormat { get; set; }

		public IList<DocumentationValue> Values { get; set; }

		public IList<dtoStamps> Stamps { get; set; }
	}

	/// <summary>
	/// Class-only and repeatable, so one class can declare several regions, each with its own ID
	/// and Title.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class DocumentationRegionAttribute 
		: Attribute	
	{
		public Int32 ID { get; set; }
		
		public String Title { get; set; }

		public Boolean CreateIndex { get; set; }

		/// <summary>
		/// The initialiser gives false, which is also bool's default, so attribute uses that omit
		/// TopLevel read false.
		/// </summary>
		public bool TopLevel { get; set; } = false;

	}

	/// <summary>
	/// At most one per class, unlike regions, so a class has a single head format.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class DocumentationHeadAttribute 
		: Attribute	
	{

		public String DocumentationHeadString { get; set; }

		public Boolean CreateIndex { get; set; }
	}

	public class DocumentationValue
	{
		public String Key { get; set; }

		public String Name { get; set; }

		public DocumentationAttribute Format { get; set; }

		/// <summary>
		/// Lets a value hold its own DocumentationObject, so the structure can nest to any depth.
		/// </summary>
		public DocumentationObject Head { get; set; }
		
		/// <summary>
		/// Typed as object, so any value fits and readers must cast or test its type.
		/// </summary>
		public object Value { get; set; }
	}


	/// <summary>
	/// Property-only and single-use, so each property has at most one formatting description. Named
	/// arguments left out of a usage stay 0, false or null.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class DocumentationAttribute 
		: Attribute	
	{
		public Int32 Region { get; set; }

		public DocumentationContentType ContentType { get; set; }

		public DocumentationFont Font { get; set; }
	
		public DocumentationFontStyle FontStyle { get; set; }

		public String FontColor { get; set; }

		public Int32 FontSize { get; set; }

		public DocumentationValueType ValueType { get; set; }

		public Boolean CensorValue { get; set; }

		public Int32 HeadSize { get; set; }

		public Boolean SubIndex { get; set; }

		public Boolean HeadIndex { get; set; }

		public Boolean StartNewPage { get; set; }

		public Boolean DocumentationHideList { get; set; }

		public String HeadStringBeforeValue { get; set; }

		public Boolean WrapRow { get; set; }

		public Boolean StartNewTable { get; set; }

		public Boolean ShowEmptyValue { get; set; }

		public String TableHeads { get; set; }

		public Boolean LastItem { get; set; }

		public String Category { get; set; }

		public String ParseEnum { get; set; }

		public Int32 ColumnWidth { get; set; }

		public String TranslateString { get; set; }

		public Boolean AddToList { get; set; }

		public Int32 SpaceAfter { get; set; }

		public Int32 LeftAlign { get; set; }

		public Int32 AddLvl { get; set; }

		public Boolean SplitString { get; set; }

		public Boolean DetectLinked { get; set; }

		public Boolean SetLinked { get; set; }

		public bool SubItemSetAlign { get; set; }
	}
}
