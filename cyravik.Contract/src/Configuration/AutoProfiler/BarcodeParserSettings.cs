/*
 * Holds the options for the barcode content parser, one implementation of
 * IDocContentParserSettings. These cover the scan interval and expected barcode count, page
 * rendering and conversion flags, page-skipping rules, and a nested list of
 * SingleBarcodeParserSettings entries. The class is marked [Serializable] and contains only
 * auto-properties, with no logic.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	[Serializable]
	public class BarcodeParserSettings : IDocContentParserSettings
	{
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int ScanInterval { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int ExpectedBarcodes { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool AutomaticRecognition { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool RenderPdfPages { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool ConvertToPdf { get; set; }

		/// <summary>
		/// BarcodeParserList has no initializer, so the list is null on a new instance and code
		/// reading it has to allow for that.
		/// </summary>
		[Documentation(DocumentationHideList = true)]
		public List<SingleBarcodeParserSettings> BarcodeParserList { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool ConvertToBitonal { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool AppendMultipleMatchedBarcodes { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool SkipBlankPages { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool SkipPagesWithoutMatchingBarcodes { get; set; }

		/// <summary>
		/// MarkDocAsPdfA and RenderPdfAndImport are nullable, so besides true and false they can be
		/// left unset as null, which is their value on a new instance.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool? MarkDocAsPdfA { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool? RenderPdfAndImport { get; set; }

		/// <summary>
		/// The explicit = false initializers here and on NonDataFlagValue give the same value a
		/// bool already defaults to. GatherTestResults also uses ContentType Empty, while
		/// NonDataFlagValue is documented in the table.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Empty)]
		public bool GatherTestResults { get; set; } = false;

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool NonDataFlagValue { get; set; } = false;
	}
}
