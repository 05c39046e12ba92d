using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents a heading in a flow document.
	/// </summary>
	public class PdfFlowHeadingContent : PdfFlowTextContent
	{
		/// <summary>
		/// The level defaults to 1 and the heading is not numbered. Section numbers start as an
		/// empty array.
		/// </summary>
		private int m_level;
		private bool m_autoNumber;
		private int[] m_sectionNumbers;
		private string m_headingDestinationName;
		private PdfFlowHeadingContent m_replacementContent;
		private PdfPage m_page;

		/// <summary>
		/// Initializes a new instance of the FlowHeadingContent class.
		/// </summary>
		/// <param name="content">The content.</param>
		public PdfFlowHeadingContent(PdfFormattedContent content)
			: base(content)
		{
			m_level = 1;
			m_autoNumber = false;
			m_sectionNumbers = new int[0];
		}

		#region Internal Constructors

		internal PdfFlowHeadingContent(PdfFlowHeadingContent source)
			: base(new PdfFormattedContent(source.FormattedContent))
		{
			m_level = source.m_level;
			m_autoNumber = source.m_autoNumber;
			m_sectionNumbers = source.m_sectionNumbers;
			DestinationName = source.DestinationName;
			m_headingDestinationName = source.m_headingDestinationName;
			m_replacementContent = source.m_replacementContent;
			m_page = source.m_page;
		}

		#endregion Internal Constructors

		#region Public Properties

		/// <summary>
		/// Gets or sets the heading level.
		/// </summary>
		/// <value>The heading level if between 1 and 8 inclusive, otherwise <b>ArgumentOutOfRangeException</b> is thrown. Default value is 1.</value>
		public int Level
		{
			get
			{
				return m_level;
			}
			set
			{
				// The accepted range 1 to 8 matches the structure tags built in AppendStructure, H1
				// to H8.
				if (value < 1 || value > 8)
				{
					throw new ArgumentOutOfRangeException("Level");
				}
				m_level = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the heading should be automatically numbered.
		/// </summary>
		/// <value><b>true</b> if the heading should be automatically numbered; otherwise, <b>false</b>. The default value is <b>false</b>.</value>
		public bool AutoNumber
		{
			get
			{
				return m_autoNumber;
			}
			set
			{
				m_autoNumber = value;
			}
		}

		internal int[] SectionNumbers
		{
			get
			{
				return m_sectionNumbers;
			}
			set
			{
				m_sectionNumbers = value;
			}
		}

		internal string SectionNumberText
		{
			get
			{
				// This text is empty when AutoNumber is off. Otherwise it joins the first Level
				// entries, each followed by a dot. For example, level 2 with numbers {3, 1} gives
				// "3.1.".
				string result = "";
				if (m_autoNumber)
				{
					// SectionNumbers must have at least Level entries, or indexing fails. The
					// default empty array cannot be used with AutoNumber enabled.
					for (int i = 0; i < m_level; i++)
					{
						result += m_sectionNumbers[i].ToString() + ".";
					}
				}
				return result;
			}
		}

		internal string HeadingDestinationName
		{
			get
			{
				return m_headingDestinationName;
			}
			set
			{
				m_headingDestinationName = value;
			}
		}

		internal PdfFlowHeadingContent ReplacementContent
		{
			get
			{
				return m_replacementContent;
			}
			set
			{
				m_replacementContent = value;
			}
		}

		internal PdfPage Page
		{
			get
			{
				return m_page;
			}
			set
			{
				m_page = value;
			}
		}

		#endregion Public Properties

		#region Internal Methods

		internal override void AppendStructure(PdfStructureElement containerStructureElement)
		{
			// An existing structure element is kept. Otherwise one is tagged by level, for example
			// "H2" for level 2.
			if (structureElement == null)
			{
				structureElement = new PdfStructureElement("H" + m_level.ToString());
			}
			containerStructureElement.AppendChild(structureElement);

			for (int i = 0; i < formattedContent.Paragraphs.Count; i++)
			{
				// A paragraph that has its own structure element is appended whole. Otherwise each
				// block is appended separately and tagged on demand.
				if (formattedContent.Paragraphs[i].StructureElement == null)
				{
					PdfFormattedBlockCollection items = formattedContent.Paragraphs[i].Blocks;
					for (int u = 0; u < items.Count; u++)
					{
						if (items[u].StructureElement == null)
						{
							// A block with an action is tagged as "Link", and a plain block as
							// "Span".
							if (items[u].Action == null)
							{
								items[u].StructureElement = new PdfStructureElement("Span");
							}
							else
							{
								items[u].StructureElement = new PdfStructureElement("Link");
							}
						}
						structureElement.AppendChild(items[u].StructureElement);
					}
				}
				else
				{
					structureElement.AppendChild(formattedContent.Paragraphs[i].StructureElement);
				}
			}
		}

		#endregion Internal Methods
	}
}
