using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents the table of contents settings.
	/// </summary>
	public class PdfFlowDocumentTOCSettings
	{
		#region Private Fields

		/// <summary>
		/// By default the outline is generated and the contents page is not. A level of 0 means
		/// there is no heading level limit.
		/// </summary>
		private bool m_generateDocumentOutline;
		private uint m_maxHeadingLevelForDocumentOutline;
		private bool m_generateContentsPage;
		private uint m_maxHeadingLevelForContentsPage;
		private int m_contentsPagePosition;
		/// <summary>
		/// This is not initialised in the constructor, so it stays null until it is assigned.
		/// </summary>
		private Dictionary<PdfPage, string> m_contentsPageNumbers;
		private PdfFont m_contentsTextFont;
		private PdfBrush m_contentsTextColor;
		private double m_contentsHeadingIndent;
		private char m_contentsEntryFiller;
		/// <summary>
		/// Left null by default, which means the generated contents page has no title.
		/// </summary>
		private PdfFlowContent m_contentsTitle;
		private PdfStructureElement m_parentStructureElementForTableOfContents;

		#endregion Private Fields

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentTOCSettings class.
		/// </summary>
		public PdfFlowDocumentTOCSettings()
		{
			m_generateDocumentOutline = true;
			m_maxHeadingLevelForDocumentOutline = 0;
			m_generateContentsPage = false;
			m_maxHeadingLevelForContentsPage = 0;
			// The default contents text is 10-point Helvetica in black. Every settings instance
			// gets its own font and brush objects.
			m_contentsTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			m_contentsTextColor = new PdfBrush(PdfRgbColor.Black);
			m_contentsHeadingIndent = 0;
			// The filler character 0 means the space between the heading text and the page number
			// is left unfilled.
			m_contentsEntryFiller = '\x0';
		}

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether the table of contents should be automatically generated and added as the document outline.
		/// </summary>
		/// <value><b>true</b> if the document outline should be generated; otherwise, <b>false</b>. The default value is <b>true</b>.</value>
		public bool GenerateDocumentOutline
		{
			get
			{
				return m_generateDocumentOutline;
			}
			set
			{
				m_generateDocumentOutline = value;
			}
		}

		/// <summary>
		/// Gets or sets the level of maximum displayed heading in the document outline.
		/// </summary>
		/// <value>Maximum heading level (value between 1 and 8 inclusive) or 0 if all heading levels should be displayed. The default value is 0.</value>
		public uint MaxHeadingLevelForDocumentOutline
		{
			get
			{
				return m_maxHeadingLevelForDocumentOutline;
			}
			// Values are stored without a range check. The 1 to 8 limit in the documentation is
			// not enforced here.
			set
			{
				m_maxHeadingLevelForDocumentOutline = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the table of contents should be automatically generated and put as a page content.
		/// </summary>
		/// <value><b>true</b> if the contents page should be generated; otherwise, <b>false</b>. The default value is <b>false</b>.</value>
		public bool GenerateContentsPage
		{
			get
			{
				return m_generateContentsPage;
			}
			set
			{
				m_generateContentsPage = value;
			}
		}

		/// <summary>
		/// Gets or sets the level of maximum displayed heading in the contents page.
		/// </summary>
		/// <value>Maximum heading level (value between 1 and 8 inclusive) or 0 if all heading levels should be displayed. The default value is 0.</value>
		public uint MaxHeadingLevelForContentsPage
		{
			get
			{
				return m_maxHeadingLevelForContentsPage;
			}
			// No range check is made here, the same as for the outline level.
			set
			{
				m_maxHeadingLevelForContentsPage = value;
			}
		}

		/// <summary>
		/// Gets or sets position of the contents page in the resulting document.
		/// </summary>
		/// <value>Position (index) of the contents page in the resulting document. The first page of the document has the index 0.</value>
		/// <seealso cref="ContentsPageNumbers"/>
		public int ContentsPagePosition
		{
			get
			{
				return m_contentsPagePosition;
			}
			// No bounds check is made, so negative or too-large positions are stored as given.
			set
			{
				m_contentsPagePosition = value;
			}
		}

		/// <summary>
		/// Gets or sets a collection of pages that should be used to put the generated table of contents.
		/// </summary>
		public Dictionary<PdfPage, string> ContentsPageNumbers
		{
			get
			{
				return m_contentsPageNumbers;
			}
			set
			{
				m_contentsPageNumbers = value;
			}
		}

		/// <summary>
		/// Gets or sets the font used to draw the contents text.
		/// </summary>
		public PdfFont ContentsTextFont
		{
			get
			{
				return m_contentsTextFont;
			}
			set
			{
				m_contentsTextFont = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw the contents text.
		/// </summary>
		public PdfBrush ContentsTextColor
		{
			get
			{
				return m_contentsTextColor;
			}
			set
			{
				m_contentsTextColor = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating additional space occupied by the horizontal spacing between the entries in the contents table per each level of hierarchy of the headings.
		/// </summary>
		/// <value>The additional space in logical units (1/72"). Used to indent the contents entries per each heading level. The default value is 0, which means no additional indent.</value>
		/// <exception cref="System.ArgumentOutOfRangeException">If the value is negative.</exception>
		public double ContentsHeadingIndent
		{
			get
			{
				return m_contentsHeadingIndent;
			}
			set
			{
				// Only a negative value is rejected. Zero means there is no per-level indent.
				if (value < 0)
				{
					// The parameter name passed here is "HeadingIndent", not the property name.
					throw new ArgumentOutOfRangeException("HeadingIndent");
				}
				m_contentsHeadingIndent = value;
			}
		}

		/// <summary>
		/// Gets or sets the character used to fill the space between the heading text and the corresponding page number in the table of contents.
		/// </summary>
		/// <value>The character used to fill the space between the heading text and the corresponding page number. If 0, the line is left unfilled. The default value is 0.</value>
		public char ContentsEntryFiller
		{
			get
			{
				return m_contentsEntryFiller;
			}
			set
			{
				m_contentsEntryFiller = value;
			}
		}

		/// <summary>
		/// Gets or sets the object of the contents title.
		/// </summary>
		/// <value>The object of the contents title. If this value is <b>null</b>, the title of the auto-generated contents page will be absent.</value>
		public PdfFlowContent ContentsTitle
		{
			get
			{
				return m_contentsTitle;
			}
			set
			{
				m_contentsTitle = value;
			}
		}

		/// <summary>
		/// Gets or sets the parent structure element of the table of contents in the structure tree.
		/// </summary>
		public PdfStructureElement ParentStructureElementForTableOfContents
		{
			get
			{
				return m_parentStructureElementForTableOfContents;
			}
			set
			{
				m_parentStructureElementForTableOfContents = value;
			}
		}

		#endregion Public Properties
	}
}
