using System;

namespace Mivoza.Pdf.LogicalStructure
{
	// Summary:
	//     Contains names of standard structure types.
	//
	// Remarks:
	//     PDF_1.7_Reference Adobe® Portable Document Format Version 1.7, (Table 323)
	public class PdfStandardStructureTypes
	{
		// Summary:
		//     Type name of the structure element used for a document.
		public const string Document = "Document";

		//
		// Summary:
		//     Type name of the structure element used for a document fragment.
		public const string DocumentFragment = "DocumentFragment";

		//
		// Summary:
		//     Type name of the structure element used for a large section.
		public const string Part = "Part";

		//
		// Summary:
		//     Type name of the structure element used for an article.
		public const string Article = "Art";

		//
		// Summary:
		//     Type name of the structure element used for a section.
		public const string Section = "Sect";

		//
		// Summary:
		//     Type name of the structure element used for a passage.
		public const string BlockQuote = "BlockQuote";

		//
		// Summary:
		//     Type name of the structure element used for a quotation.
		public const string Quote = "Quote";

		//
		// Summary:
		//     Type name of the structure element used for a table of contents.
		public const string TableOfContents = "TOC";

		//
		// Summary:
		//     Type name of the structure element used for a table of contents item.
		public const string TableOfContentsItem = "TOCI";

		//
		// Summary:
		//     Type name of the structure element used for a bibliography or footnotes section.
		public const string Reference = "Reference";

		//
		// Summary:
		//     Type name of the structure element used for an index.
		public const string Index = "Index";

		//
		// Summary:
		//     Type name of the structure element used for content that is not otherwise part
		//     of the logical structure.
		public const string NonStructuralElement = "NonStruct";

		//
		// Summary:
		//     Type name of the structure element used for a block-level generic grouping container.
		public const string Div = "Div";

		//
		// Summary:
		//     Type name of the structure element used for a side panel.
		public const string Aside = "Aside";

		//
		// Summary:
		//     Type name of the structure element used for a paragraph.
		public const string Paragraph = "P";

		//
		// Summary:
		//     Type name of the structure element used for a top-level heading with title-like
		//     prominence.
		public const string Heading1 = "H1";

		//
		// Summary:
		//     Type name of the structure element used for a heading that nests within a element
		//     with level 1 heading prominence.
		public const string Heading2 = "H2";

		//
		// Summary:
		//     Type name of the structure element used for a heading that nests within a element
		//     with level 2 heading prominence.
		public const string Heading3 = "H3";

		//
		// Summary:
		//     Type name of the structure element used for a heading that nests within a element
		//     with level 3 heading prominence.
		public const string Heading4 = "H4";

		//
		// Summary:
		//     Type name of the structure element used for a heading that nests within a element
		//     with level 4 heading prominence.
		public const string Heading5 = "H5";

		//
		// Summary:
		//     Type name of the structure element used for a heading that nests within a element
		//     with level 5 heading prominence.
		public const string Heading6 = "H6";

		//
		// Summary:
		//     Type name of the structure element used for a generic heading of arbitrary level.
		public const string Heading = "H";

		//
		// Summary:
		//     Type name of the structure element used for the title of a document.
		public const string Title = "Title";

		//
		// Summary:
		//     Type name of the structure element used for an endnote.
		public const string FENote = "FENote";

		//
		// Summary:
		//     Type name of the structure element used for a subdivision of a Part, Art, Sect,
		//     or Div.
		public const string Subdivision = "Sub";

		//
		// Summary:
		//     Type name of the structure element used for a label.
		public const string Label = "Lbl";

		//
		// Summary:
		//     Type name of the structure element used for emphasized text.
		public const string Emphasis = "Em";

		//
		// Summary:
		//     Type name of the structure element used for strongly emphasized text.
		public const string Strong = "Strong";

		//
		// Summary:
		//     Type name of the structure element used for a generic inline grouping container.
		public const string Span = "Span";

		//
		// Summary:
		//     Type name of the structure element used for an explanatory note or commentary.
		public const string Note = "Note";

		//
		// Summary:
		//     Type name of the structure element used for a computer code fragment.
		public const string Code = "Code";

		//
		// Summary:
		//     Type name of the structure element used for a hyperlink.
		public const string Link = "Link";

		//
		// Summary:
		//     Type name of the structure element used for an annotation.
		public const string Annotation = "Annot";

		//
		// Summary:
		//     Type name of the structure element used for an interactive form field.
		public const string Form = "Form";

		//
		// Summary:
		//     Type name of the structure element used for a ruby annotation on an East Asian
		//     character.
		public const string Ruby = "Ruby";

		//
		// Summary:
		//     Type name of the structure element used for the base text of a ruby annotation.
		public const string RubyBaseText = "RB";

		//
		// Summary:
		//     Type name of the structure element used for annotation text of a ruby annotation.
		public const string RubyAnnotationText = "RT";

		//
		// Summary:
		//     Type name of the structure element used for punctuation of a ruby annotation.
		public const string RubyPunctuation = "RP";

		//
		// Summary:
		//     Type name of the structure element used for a pleat of vertical text in a horizontal
		//     line.
		public const string Warichu = "Warichu";

		//
		// Summary:
		//     Type name of the structure element used for interlinear text in a warichu pleat.
		public const string WarichuText = "WT";

		//
		// Summary:
		//     Type name of the structure element used for interlinear punctuation in a warichu
		//     pleat.
		public const string WarichuPunctuation = "WP";

		//
		// Summary:
		//     Type name of the structure element used for a list.
		public const string List = "L";

		//
		// Summary:
		//     Type name of the structure element used for a single item in a list.
		public const string ListItem = "LI";

		//
		// Summary:
		//     Type name of the structure element used for the descriptive part of a list item.
		public const string ListItemBody = "LBody";

		//
		// Summary:
		//     Type name of the structure element used for a table.
		public const string Table = "Table";

		//
		// Summary:
		//     Type name of the structure element used for a row in a table.
		public const string TableRow = "TR";

		//
		// Summary:
		//     Type name of the structure element used for a table header cell.
		public const string TableHeaderCell = "TH";

		//
		// Summary:
		//     Type name of the structure element used for a table data cell.
		public const string TableDataCell = "TD";

		//
		// Summary:
		//     Type name of the structure element used for a group of rows that constitute a
		//     table header.
		public const string TableHeader = "THead";

		//
		// Summary:
		//     Type name of the structure element used for a group of rows that constitute one
		//     of possibly several logical subdivisions of a table body.
		public const string TableBody = "TBody";

		//
		// Summary:
		//     Type name of the structure element used for a group of rows that constitute a
		//     table footer.
		public const string TableFooter = "TFoot";

		//
		// Summary:
		//     Type name of the structure element used for a table caption.
		public const string Caption = "Caption";

		//
		// Summary:
		//     Type name of the structure element used for an illustration or figure.
		public const string Figure = "Figure";

		//
		// Summary:
		//     Type name of the structure element used for a mathematical formula.
		public const string Formula = "Formula";

		//
		// Summary:
		//     Type name of the structure element used for an artifact.
		public const string Artifact = "Artifact";
	}
}
