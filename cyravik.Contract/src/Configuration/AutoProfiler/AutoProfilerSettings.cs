/*
 * Describes one auto-profiler entry with its folders, file and field patterns, and
 * document-splitting flags. It also holds the operation mode and content parser, chosen through
 * two nested enums, along with a parser-specific settings object and lists of templates, data
 * lookups and scripts. The class is a plain data holder with no methods. Its properties carry
 * Documentation attributes, and the class declares regions 2 to 5, which DocContentParserSettings
 * and the three list properties point at by number. DocContentParser and DocContentParserSettings
 * are separate properties, and nothing here ties the chosen enum member to the settings object's
 * type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	[DocumentationRegion(ID = 2, CreateIndex = true, Title = "ParserSettings")]
	[DocumentationRegion(ID = 3, CreateIndex = true, Title = "ImportTemplateSettings")]
	[DocumentationRegion(ID = 4, CreateIndex = true, Title = "DataLookUpSettings")]
	[DocumentationRegion(ID = 5, CreateIndex = true, Title = "ScriptSettings")]
	public class AutoProfilerSettings
	{
		/// <summary>
		/// Members take implicit values from 0 in declaration order, so ParseContent is 0 and
		/// ParseNothing is 3; an unset ProfilerMode therefore reads as ParseContent.
		/// </summary>
		public enum ProfilerOperationMode
		{
			ParseContent,
			ParseFilename,
			ParseAll,
			ParseNothing
		}
		/// <summary>
		/// Implicit values run from None = 0 to JsonContentParser = 10. Inserting a member anywhere
		/// but the end shifts every later value, and an unset DocContentParser reads as None.
		/// </summary>
		public enum DocContentParsers
		{
			None,
			BarcodeContentParser,
			MailContentParser,
			PdfContentParser,
			WordContentParser,
			XmlContentParser,
			DvImportContentParser,
			CsvContentParser,
			XRechnungContentParser,
			ZUGFeRDContentParser,
			JsonContentParser,
		}

		/// <summary>
		/// Name is the only property here with HeadIndex = true, and it also supplies
		/// HeadStringBeforeValue.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica, HeadIndex = true, HeadStringBeforeValue = "ImportRoutes")]
		public string Name { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Description { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool Enabled { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string SourceFolder { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string TargetFolder { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string LogFolder { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string ErrorBackupFolder { get; set; }

		/// <summary>
		/// FieldPattern is documented with the XML value type, unlike the plain-text FilePattern
		/// below.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.XML, Font = DocumentationFont.Helvetica)]
		public string FieldPattern { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string FilePattern { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string NewDocIndicator { get; set; }
		/// <summary>
		/// SplitAllPages and StartNewDocWhenSameFieldValueAppears are independent flags; this class
		/// does not check how they combine with NewDocIndicator.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool SplitAllPages { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool StartNewDocWhenSameFieldValueAppears { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public ProfilerOperationMode ProfilerMode { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public DocContentParsers DocContentParser { get; set; }

		/// <summary>
		/// This property is typed as the IDocContentParserSettings interface, so it can hold any
		/// implementing class, such as BarcodeParserSettings, CsvParserSettings or
		/// XRechnungParserSettings. Region = 2 matches the ParserSettings region declared on this
		/// class.
		/// </summary>
		[Documentation(Region = 2, ContentType = DocumentationContentType.Table)]
		public IDocContentParserSettings DocContentParserSettings { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool Recursive { get; set; }

		/// <summary>
		/// MinAgeOfFile is an int, so an instance that never sets it holds 0.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int MinAgeOfFile { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool KeepErrorBackupLocal { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string TargetFilename { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool Simulation { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool AllowEmptyFiles { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool IgnoreDocReferences { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool RetryFailedUploads { get; set; }

		/// <summary>
		/// Templates, DataLookups and Scripts map to regions 3, 4 and 5 and have no initializers,
		/// so each is null on a new instance until assigned.
		/// </summary>
		[Documentation(Region = 3, DocumentationHideList = true)]
		public List<ImportTemplateSettings> Templates { get; set; }

		[Documentation(Region = 4, DocumentationHideList = true)]
		public List<DataLookupSettings> DataLookups { get; set; }

		[Documentation(Region = 5, DocumentationHideList = true)]
		public List<ScriptSettings> Scripts { get; set; }

		/// <summary>
		/// Both remaining properties use ContentType Empty rather than Table.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Empty)]
		public int Runtime_IterationWithLastSuccessfulValidation { get; set; }

		[Documentation(ContentType = DocumentationContentType.Empty)]
		public bool IsCurrentlyEdited { get; set; }
	}
}
