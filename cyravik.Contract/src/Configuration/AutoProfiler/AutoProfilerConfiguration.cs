/*
 * Holds the auto-profiler's top-level configuration as plain settable properties with no logic of
 * its own. It covers general values such as activation, edit metadata, credentials and versions,
 * plus two nested lists: one of AutoProfilerConfigurationValue entries and one of
 * AutoProfilerSettings entries. Every property carries a Documentation attribute. The class-level
 * attributes declare a documentation head and two top-level regions, and the list properties point
 * at those regions by number.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	/// <summary>
	/// The region IDs declared here are the numbers used by the Region arguments on AutoProfilers
	/// (1) and ConfigurationValues (2), so change both sides together when renumbering.
	/// </summary>
	[DocumentationHead(CreateIndex = true, DocumentationHeadString = "AutoProfilerGeneralConfiguration")]
	[DocumentationRegion(ID = 1, CreateIndex = true, Title = "AutoprofilerSettings", TopLevel = true)]
	[DocumentationRegion(ID = 2, CreateIndex = true, Title = "ConfigurationValues", TopLevel = true)]
	public class AutoProfilerConfiguration
	{
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool Activated { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string ConfigurationFileDescription { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string ConfigurationFileVersion { get; set; }

		/// <summary>
		/// LastEditedAt is a DateTime, so an instance that never sets it holds DateTime.MinValue.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public DateTime LastEditedAt { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string LastEditedBy { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool Editable { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int PartnerId { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string RequiredProductLicense { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string AutoProfilerVersion { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string UserName { get; set; }

		/// <summary>
		/// UserPassword is the only property in this class whose attribute sets CensorValue = true.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica, CensorValue = true)]
		public string UserPassword { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int SystemReference { get; set; }

		[Documentation(ContentType = DocumentationContentType.Empty)]
		public bool IsNtlmUserAccount { get; set; }

		/// <summary>
		/// Neither list property has an initializer, so both are null on a newly constructed
		/// instance until something assigns them.
		/// </summary>
		[Documentation(Region = 2, DocumentationHideList = true)]
		public List<AutoProfilerConfigurationValue> ConfigurationValues { get; set; }

		[Documentation(Region = 1, DocumentationHideList = true)]
		public List<AutoProfilerSettings> AutoProfilers { get; set; }

		/// <summary>
		/// The three Runtime_ properties, like IsNtlmUserAccount, use ContentType Empty instead of
		/// Table with a text value type.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Empty)]
		public int Runtime_CycleCount { get; set; }

		[Documentation(ContentType = DocumentationContentType.Empty)]
		public string Runtime_LoadedFromFile { get; set; }

		[Documentation(ContentType = DocumentationContentType.Empty)]
		public bool Runtime_IsInConfiguratorTestMode { get; set; }
	}
}
