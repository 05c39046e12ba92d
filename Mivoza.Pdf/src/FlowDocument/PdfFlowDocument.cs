/*
 * Lays out flowing content top to bottom onto the pages of a wrapped fixed document, opening a new
 * page whenever a piece of content reports that it ran out of room. A vertical cursor and a
 * current-page reference are shared by every drawing path: ordinary content, per-page headers and
 * footers, and generated contents pages all go through the same layout loop. Headings are
 * collected as they are added, so they can later drive automatic section numbering, named
 * destinations, the document outline and a contents page. When automatic tagging is on, a
 * structure tree is built alongside the drawing. Saving first completes any open page and then
 * delegates to the wrapped document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.FlowDocument
{
	public class PdfFlowDocument : PdfDocument
	{
		#region Members

		/// <summary>
		/// Status codes returned by the content's Layout call: no room at all on this page, part of
		/// the content drawn with the rest continuing on the next page, or everything drawn.
		/// </summary>
		const int DrawStatusNoSpace = -1;
		const int DrawStatusPartial = 0;
		const int DrawStatusComplete = 1;

		/// <summary>
		/// Every page, named destination and outline item is stored here, and most public
		/// properties simply forward to it.
		/// </summary>
		PdfFixedDocument m_doc;
		PdfStructureElement m_cpse; //custom parent structure element for flow content
		PdfFlowDocumentDefaults m_fdoptions;

		/// <summary>
		/// Options for the page being filled. They are recreated for each new page, and their
		/// margins are changed for a while when headers and footers are drawn.
		/// </summary>
		PdfFlowPageDefaults m_cpoptions;
		/// <summary>
		/// Page currently receiving content. It is null before the first content is added and after
		/// CloseCurrentPage, which makes the next AddContent open a page at the end.
		/// </summary>
		PdfPage m_cp;
		/// <summary>
		/// True once the current page has been completed, meaning its event has been raised and its
		/// graphics compressed. This keeps CloseCurrentPage, StartNewPage and Save from completing
		/// the same page twice.
		/// </summary>
		bool m_incp;
		/// <summary>
		/// Vertical position, measured down from the top edge of the page, where the next content
		/// starts.
		/// </summary>
		double m_cy;

		/// <summary>
		/// Headings in the order they were added. The list feeds auto numbering, parent lookup,
		/// outline generation and the contents page.
		/// </summary>
		List<PdfFlowHeadingContent> m_uheadings;

		EventHandler<PdfFlowPageCreatedEventArgs> m_pagecreated;
		EventHandler<PdfFlowPageEventArgs> m_pagecompleted;
		EventHandler<PdfFlowContentDrawEventArgs> m_content_before_draw;
		EventHandler<PdfFlowContentDrawEventArgs> m_content_after_draw;

		PdfFlowDocumentHeadersFooters m_headfooters;

		#endregion

		#region Constructors

		public PdfFlowDocument()
			: this(new PdfFlowDocumentDefaults())
		{
			
		}

		public PdfFlowDocument(
			PdfFlowDocumentDefaults documentDefaults)
		{
			if (documentDefaults == null)
				throw new ArgumentNullException("documentDefaults cannot be null");

			m_fdoptions = documentDefaults;

			m_doc = new PdfFixedDocument();

			// Tagged output gets a root "Document" element with one "Part" child, and ordinary
			// content added later is attached under that "Part".
			if (documentDefaults.EnableAutomaticTagging)
			{
				m_doc.MarkInformation = new PdfMarkInformation();
				m_doc.MarkInformation.IsTaggedPdf = true;

				m_doc.StructureTree = new PdfStructureTree();
				m_doc.StructureTree.StructureElements = new PdfStructureElement("Document");

				m_cpse = new PdfStructureElement("Part");
				(m_doc.StructureTree.StructureElements as PdfStructureElement).Children = m_cpse;
			}

			m_cpoptions = new PdfFlowPageDefaults(documentDefaults.PageDefaults);

			m_uheadings = new List<PdfFlowHeadingContent>();

			m_headfooters = new PdfFlowDocumentHeadersFooters();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Structure element under which AddContent attaches the structure of new content. Null is
		/// rejected.
		/// </summary>
		public PdfStructureElement ParentStructureElementForContent
		{
			get
			{
				return m_cpse;
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException("ParentStructureElementForContent");

				m_cpse = value;
			}
		}

		/// <summary>
		/// Width between the side margins of the current page. For example, a width of 612 with 72
		/// on each side gives 468. It reads m_cp, so a page must be open.
		/// </summary>
		double ContentWidth
		{
			get { return m_cp.Width - m_cpoptions.Margins.Left - m_cpoptions.Margins.Right; }
		}

		/// <summary>
		/// Space left below the cursor down to the bottom margin. For example, a height of 792,
		/// cursor 300 and bottom margin 72 give 420. The value reaches zero or goes negative once
		/// the cursor passes the bottom margin, and AddFlowContent then treats the page as full.
		/// </summary>
		double ContentHeight
		{
			get { return m_cp.Height - m_cy - m_cpoptions.Margins.Bottom; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised by CreatePage after the new page has been inserted and sized, but before its
		/// headers and footers are drawn.
		/// </summary>
		public event EventHandler<PdfFlowPageCreatedEventArgs> PageCreated
		{
			// Lock-free subscription: the combined delegate is swapped in only if the field still
			// holds the value that was read, and the loop retries otherwise, so a concurrent add
			// or remove is not overwritten. The other three events use the same pattern.
			add
			{
				EventHandler<PdfFlowPageCreatedEventArgs> handler;
				EventHandler<PdfFlowPageCreatedEventArgs> current = m_pagecreated;
				do
				{
					handler = current;
					EventHandler<PdfFlowPageCreatedEventArgs> combined = (EventHandler<PdfFlowPageCreatedEventArgs>) Delegate.Combine(handler, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageCreatedEventArgs>>(ref m_pagecreated, combined, handler);
				}
				while (current != handler);
			}
			remove
			{
				EventHandler<PdfFlowPageCreatedEventArgs> handler;
				EventHandler<PdfFlowPageCreatedEventArgs> current = m_pagecreated;
				do
				{
					handler = current;
					EventHandler<PdfFlowPageCreatedEventArgs> removed = (EventHandler<PdfFlowPageCreatedEventArgs>) Delegate.Remove(handler, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageCreatedEventArgs>>(ref m_pagecreated, removed, handler);
				}
				while (current != handler);
			}
		}

		/// <summary>
		/// Raised when a page is completed, before its graphics are compressed, so handlers can
		/// still draw on it.
		/// </summary>
		public event EventHandler<PdfFlowPageEventArgs> PageCompleted
		{
			add
			{
				EventHandler<PdfFlowPageEventArgs> handler;
				EventHandler<PdfFlowPageEventArgs> current = m_pagecompleted;
				do
				{
					handler = current;
					EventHandler<PdfFlowPageEventArgs> combined = (EventHandler<PdfFlowPageEventArgs>)Delegate.Combine(handler, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageEventArgs>>(ref m_pagecompleted, combined, handler);
				}
				while (current != handler);
			}
			remove
			{
				EventHandler<PdfFlowPageEventArgs> handler;
				EventHandler<PdfFlowPageEventArgs> current = m_pagecompleted;
				do
				{
					handler = current;
					EventHandler<PdfFlowPageEventArgs> removed = (EventHandler<PdfFlowPageEventArgs>)Delegate.Remove(handler, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowPageEventArgs>>(ref m_pagecompleted, removed, handler);
				}
				while (current != handler);
			}
		}

		/// <summary>
		/// Handlers receive copies of the layout rectangles, so changing them does not affect the
		/// rectangles passed to DrawContent.
		/// </summary>
		public event EventHandler<PdfFlowContentDrawEventArgs> BeforeContentDraw
		{
			add
			{
				EventHandler<PdfFlowContentDrawEventArgs> handler;
				EventHandler<PdfFlowContentDrawEventArgs> current = m_content_before_draw;
				do
				{
					handler = current;
					EventHandler<PdfFlowContentDrawEventArgs> combined = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Combine(handler, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(ref m_content_before_draw, combined, handler);
				}
				while (current != handler);
			}
			remove
			{
				EventHandler<PdfFlowContentDrawEventArgs> handler;
				EventHandler<PdfFlowContentDrawEventArgs> current = m_content_before_draw;
				do
				{
					handler = current;
					EventHandler<PdfFlowContentDrawEventArgs> removed = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Remove(handler, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(ref m_content_before_draw, removed, handler);
				}
				while (current != handler);
			}
		}

		/// <summary>
		/// Handlers receive the rectangle array elements themselves, as they stand after
		/// DrawContent.
		/// </summary>
		public event EventHandler<PdfFlowContentDrawEventArgs> AfterContentDraw
		{
			add
			{
				EventHandler<PdfFlowContentDrawEventArgs> handler;
				EventHandler<PdfFlowContentDrawEventArgs> current = m_content_after_draw;
				do
				{
					handler = current;
					EventHandler<PdfFlowContentDrawEventArgs> combined = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Combine(handler, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(ref m_content_after_draw, combined, handler);
				}
				while (current != handler);
			}
			remove
			{
				EventHandler<PdfFlowContentDrawEventArgs> handler;
				EventHandler<PdfFlowContentDrawEventArgs> current = m_content_after_draw;
				do
				{
					handler = current;
					EventHandler<PdfFlowContentDrawEventArgs> removed = (EventHandler<PdfFlowContentDrawEventArgs>)Delegate.Remove(handler, value);
					current = System.Threading.Interlocked.CompareExchange<EventHandler<PdfFlowContentDrawEventArgs>>(ref m_content_after_draw, removed, handler);
				}
				while (current != handler);
			}
		}

		#endregion

		#region Pass thru properties

		/// <summary>
		/// Pass-through members that expose the wrapped fixed document's settings directly.
		/// </summary>
		public PdfVersion PdfVersion
		{
			get { return m_doc.PdfVersion; }
			set { m_doc.PdfVersion = value; }
		}

		public PdfVersionExtension VersionExtension
		{
			get { return m_doc.VersionExtension; }
			set { m_doc.VersionExtension = value; }
		}

		public PdfOutlineItemCollection Outline
		{
			get { return m_doc.Outline; }
		}

		public PdfJavaScriptBlockCollection JavaScriptBlocks
		{
			get { return m_doc.JavaScriptBlocks; }
		}

		public PdfDocumentFileAttachmentCollection FileAttachments
		{
			get { return m_doc.FileAttachments; }
		}

		public PdfOutputIntentCollection OutputIntents
		{
			get { return m_doc.OutputIntents; }
			set { m_doc.OutputIntents = value; }
		}

		public PdfPageLabelingRangeCollection PageLabelingRanges
		{
			get { return m_doc.PageLabelingRanges; }
		}

		public PdfXmpMetadata XmpMetadata
		{
			get { return m_doc.XmpMetadata; }
			set { m_doc.XmpMetadata = value; }
		}

		public PdfAction OpenAction
		{
			get { return m_doc.OpenAction; }
			set { m_doc.OpenAction = value; }
		}

		public PdfJavaScriptAction BeforeCloseAction
		{
			get { return m_doc.BeforeCloseAction; }
			set { m_doc.BeforeCloseAction = value; }
		}

		public PdfJavaScriptAction BeforeSaveAction
		{
			get { return m_doc.BeforeSaveAction; }
			set { m_doc.BeforeSaveAction = value; }
		}

		public PdfJavaScriptAction AfterSaveAction
		{
			get { return m_doc.AfterSaveAction; }
			set { m_doc.AfterSaveAction = value; }
		}

		public PdfJavaScriptAction BeforePrintAction
		{
			get { return m_doc.BeforePrintAction; }
			set { m_doc.BeforePrintAction = value; }
		}

		public PdfJavaScriptAction AfterPrintAction
		{
			get { return m_doc.AfterPrintAction; }
			set { m_doc.AfterPrintAction = value; }
		}

		public PdfDocumentInformation DocumentInformation
		{
			get { return m_doc.DocumentInformation; }
			set { m_doc.DocumentInformation = value; }
		}

		public PdfViewerPreferences ViewerPreferences
		{
			get { return m_doc.ViewerPreferences; }
			set { m_doc.ViewerPreferences = value; }
		}

		public PdfDisplayMode DisplayMode
		{
			get { return m_doc.DisplayMode; }
			set { m_doc.DisplayMode = value; }
		}

		public PdfPageLayout PageLayout
		{
			get { return m_doc.PageLayout; }
			set { m_doc.PageLayout = value; }
		}

		/// <summary>
		/// Looked up each time a page is created, so changes affect only pages created afterwards.
		/// </summary>
		public PdfFlowDocumentHeadersFooters HeadersFooters
		{
			get
			{
				return m_headfooters;
			}
		}

		public override string Language
		{
			get
			{
				return m_doc.Language;
			}
			set
			{
				m_doc.Language = value;
			}
		}

		public PdfMarkInformation MarkInformation
		{
			get
			{
				return m_doc.MarkInformation;
			}

			set
			{
				m_doc.MarkInformation = value;
			}
		}

		public PdfStructureTree StructureTree
		{
			get
			{
				return m_doc.StructureTree;
			}

			set
			{
				m_doc.StructureTree = value;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Inserts a new page at the given index and makes it the current page, with a fresh set of
		/// options built from the document's page defaults.
		/// </summary>
		void CreatePage(int atindex)
		{
			m_cpoptions = new PdfFlowPageDefaults(m_fdoptions.PageDefaults);

			m_cp = new PdfPage();
			m_doc.Pages.Insert(atindex, m_cp);

			m_cp.Width = m_cpoptions.Width;
			m_cp.Height = m_cpoptions.Height;
			m_cp.Rotation = m_cpoptions.Rotation;
			if (m_fdoptions.EnableAutomaticTagging)
				m_cp.TabOrder = PdfPageTabOrder.Structure;

			if (m_pagecreated != null)
			{
				double pwidth = m_cp.Width;
				double pheight = m_cp.Height;
				int protation = m_cp.Rotation;

				// A handler may resize the page either directly or through the options. A page
				// value the handler left alone is replaced by the option value, so a direct change
				// to the page wins. For example, if the handler sets only options Width to 842,
				// the page becomes 842 wide.
				PdfFlowPageCreatedEventArgs e = new PdfFlowPageCreatedEventArgs(m_cp, m_cpoptions);
				m_pagecreated(this, e);

				if (pwidth == m_cp.Width)
					m_cp.Width = m_cpoptions.Width;
				if (pheight == m_cp.Height)
					m_cp.Height = m_cpoptions.Height;
				if (protation == m_cp.Rotation)
					m_cp.Rotation = m_cpoptions.Rotation;
			}

			// The cursor must return to the top margin and the page must be marked open before
			// headers and footers are drawn. They are laid out through AddFlowContent on this
			// page.
			m_cy = m_cpoptions.Margins.Top;
			m_incp = false;

			
			DrawPageHeadersFooters(m_cp);
		}

		/// <summary>
		/// Marks the current page done, lets PageCompleted handlers draw on it, and only then
		/// compresses its graphics so their drawing is included.
		/// </summary>
		void CompleteCurrentPage()
		{
			m_incp = true;
			if (m_pagecompleted != null)
			{
				PdfFlowPageEventArgs e = new PdfFlowPageEventArgs(m_cp);
				m_pagecompleted(this, e);
			}

			m_cp.Graphics.Compress();
		}

		void DrawPageHeadersFooters(PdfPage page)
		{
			// "Even" follows 1-based page numbering. Index 1 is page 2, so an odd index counts as
			// even.
			bool isfirst = m_doc.Pages.IndexOf(page) == 0 ? true : false;
			bool iseven = m_doc.Pages.IndexOf(page) % 2 == 1 ? true : false;


			PdfCosDictionary dict;

			// With tagging on, the footer drawing is wrapped as a pagination artifact, so it stays
			// out of the structure tree. The marked section is emitted even when there is no
			// footer.
			if (m_fdoptions.EnableAutomaticTagging)
			{
				dict = new PdfCosDictionary();
				dict[PdfNames.Type] = PdfNames.Pagination;
				dict[PdfNames.Subtype] = PdfNames.Footer;
				page.Graphics.BeginMarkedContent("/Artifact", dict);
			}

			PdfFlowDocumentFooter footer = m_headfooters.GetCurrentFooter(isfirst, iseven);

			if (footer != null)
			{
				// The margins are changed only while the footer is drawn. The bottom margin
				// becomes the footer's own margin, and the side margins shrink by the extend
				// amounts, which widens the footer. All three are restored afterwards.
				double tml = m_cpoptions.Margins.Bottom;
				double eml = m_cpoptions.Margins.Left;
				double emr = m_cpoptions.Margins.Right;

				m_cpoptions.Margins.Bottom = footer.BottomMargin;
				m_cpoptions.Margins.Left = eml - footer.ExtendLeft;
				m_cpoptions.Margins.Right = emr - footer.ExtendRight;

				// The footer's total height is measured at the widened width, so its start
				// position can be chosen to end it exactly above its bottom margin.
				double fhight = 0d;
				for (int i = 0; i < footer.Content.Count; i++)
				{
					fhight += footer.Content[i].GetContentHeight(ContentWidth);
				}

				// For example, page height 792, footer margin 20 and footer height 30 put the
				// cursor at 741.8. ContentHeight is then 30.2, a 0.2 slack that lets the footer
				// fit on this page.
				m_cy = page.Height - footer.BottomMargin - fhight - 0.2d;
				for (int i = 0; i < footer.Content.Count; i++)
				{
					// Passing false keeps footer content out of the structure tree.
					this.AddFlowContent(footer.Content[i], false);
				}

				m_cpoptions.Margins.Bottom = tml;
				m_cpoptions.Margins.Left = eml;
				m_cpoptions.Margins.Right = emr;

				// The footer is drawn before the header because this line sends the cursor back to
				// the top margin. The header then sets the final cursor position.
				m_cy = m_cpoptions.Margins.Top;
			}

			if (m_fdoptions.EnableAutomaticTagging)
				page.Graphics.EndMarkedContent();


			PdfCosDictionary dict2;
			if (m_fdoptions.EnableAutomaticTagging)
			{
				dict2 = new PdfCosDictionary();
				dict2[PdfNames.Type] = PdfNames.Pagination;
				dict2[PdfNames.Subtype] = PdfNames.Header;
				page.Graphics.BeginMarkedContent("/Artifact", dict2);
			}

			PdfFlowDocumentHeader header = m_headfooters.GetCurrentHeader(isfirst, iseven);

			if (header != null)
			{
				// Header layout starts at the header's own top margin, with side margins widened
				// by the extend amounts while it is drawn.
				m_cy = header.TopMargin;
				double eml = m_cpoptions.Margins.Left;
				double emr = m_cpoptions.Margins.Right;

				m_cpoptions.Margins.Left = eml - header.ExtendLeft;
				m_cpoptions.Margins.Right = emr - header.ExtendRight;

				for (int i = 0; i < header.Content.Count; i++)
				{
					AddFlowContent(header.Content[i], false);
				}

				m_cpoptions.Margins.Left = eml;
				m_cpoptions.Margins.Right = emr;
				// Body content starts below the header when the header runs past the top margin,
				// and at the top margin otherwise. For example, with a top margin of 72 and a
				// header ending at 90, the body starts at 90.
				if (m_cy < m_cpoptions.Margins.Top)
					m_cy = m_cpoptions.Margins.Top;
			}

			if (m_fdoptions.EnableAutomaticTagging)
				page.Graphics.EndMarkedContent();
		}

		/// <summary>
		/// Computes the section number of an auto-numbered heading and prepends it as text. It
		/// expects the heading to be already the last entry in m_uheadings.
		/// </summary>
		void FixTocParagraphHeader(PdfFlowHeadingContent content)
		{
			int i = 0;
			bool innum = false;
			bool foundparent = false;

			// The search starts at Count - 2 to skip the heading itself. Walking backwards, it
			// stops at the nearest earlier auto-numbered heading of the same level, or at the
			// nearest shallower heading. Deeper headings, and same-level headings that are not
			// auto-numbered, are passed over.
			for (i = m_uheadings.Count - 2; i >= 0; i--)
			{
				if (m_uheadings[i].Level == content.Level)
				{
					if (m_uheadings[i].AutoNumber == true)
					{
						innum = true;
						break;
					}
				}

				if (m_uheadings[i].Level < content.Level)
				{
					foundparent = true;
					break;
				}
			}

			content.SectionNumbers = new int[content.Level];

			if (foundparent == true || innum == true)
			{
				Array.Copy(m_uheadings[i].SectionNumbers, content.SectionNumbers, m_uheadings[i].SectionNumbers.Length);

				// Below a parent, the parent's numbers are copied and the new deeper positions
				// start at 1. For example, a parent with [2] and a level-2 heading give [2,1].
				if (foundparent == true)
				{
					i = m_uheadings[i].SectionNumbers.Length;
					while (i < content.SectionNumbers.Length)
					{
						content.SectionNumbers[i] = 1;
						i++;
					}
				}
				else
				{
					// After an auto-numbered sibling, the copy's last position is incremented. For
					// example, [2,1] becomes [2,2].
					content.SectionNumbers[content.Level - 1]++;
				}
			}
			else
			{
				// With neither a parent nor a sibling, every position starts at 1. For example, a
				// first level-2 heading gets [1,1].
				i = 0;
				while (i < content.SectionNumbers.Length)
				{
					content.SectionNumbers[i] = 1;
					i++;
				}
			}

			// The number block is cloned from the first text block of the first paragraph, so it
			// takes that block's formatting. That block must exist and be a text block.
			PdfFormattedTextBlock tb = new PdfFormattedTextBlock(content.FormattedContent.Paragraphs[0].Blocks[0] as PdfFormattedTextBlock);
			tb.Text = content.SectionNumberText + " ";

			content.FormattedContent.Paragraphs[0].Blocks.Insert(0, tb);
		}

		/// <summary>
		/// Builds the outline and/or a contents page from the collected headings. The current page,
		/// options, cursor and completion flag are saved here and restored at the end, so later
		/// AddContent calls continue where they left off.
		/// </summary>
		void InsertContentsPage(PdfFlowDocumentTOCSettings tocSettings)
		{
			PdfPage cp = m_cp;
			PdfFlowPageDefaults tpopt = m_cpoptions;
			double ty = m_cy;
			bool incp = m_incp;

			Dictionary<PdfFlowHeadingContent, PdfOutlineItem> outlinerefarr = new Dictionary<PdfFlowHeadingContent, PdfOutlineItem>();
			PdfOutlineItemCollection headings = null;


			if (tocSettings.GenerateDocumentOutline == true)
			{
				for (int i = 0; i < m_uheadings.Count; i++)
				{
					// A maximum level of 0 means no limit.
					if (m_uheadings[i].Level > tocSettings.MaxHeadingLevelForDocumentOutline)
					{
						if (tocSettings.MaxHeadingLevelForDocumentOutline != 0)
							continue;
					}

					headings = m_doc.Outline;

					PdfOutlineItem ob = new PdfOutlineItem();
					ob.Title = m_uheadings[i].ToString();

					PdfNamedDestination od = new PdfNamedDestination();
					od.Name = m_uheadings[i].HeadingDestinationName;
					ob.Destination = od;

					// ReplacementContent holds the nearest earlier shallower heading, set in
					// AddFlowContent. Its outline item, recorded in outlinerefarr, becomes the
					// parent of this item, which nests the outline by level.
					if (m_uheadings[i].ReplacementContent != null)
						headings = outlinerefarr[m_uheadings[i].ReplacementContent].Items;

					headings.Add(ob);
					outlinerefarr[m_uheadings[i]] = ob;
				}

				outlinerefarr.Clear();
			}

			if (tocSettings.GenerateContentsPage == true)
			{
				if (m_uheadings.Count > 0)
				{
					PdfStructureElement pdfse = tocSettings.ParentStructureElementForTableOfContents;
					if (pdfse == null)
						pdfse = m_cpse;


					//Create dummy content page in order to find how many pages will contents page occupy
					//We need to know how many pages will contents page occupy in order to update content links destinations
					int initcount = m_doc.Pages.Count;
					// First pass: the contents are laid out on throwaway pages at the end only to
					// count how many pages they take. That count is needed to shift the page
					// numbers shown for headings after the insertion point.
					CreatePage(m_doc.Pages.Count);

					PdfFormattedContent fcontent = new PdfFormattedContent();
					for (int i = 0; i < m_uheadings.Count; i++)
					{
						if (m_uheadings[i].Level <= tocSettings.MaxHeadingLevelForContentsPage || tocSettings.MaxHeadingLevelForContentsPage == 0)
						{
							PdfFormattedTextBlock tb = new PdfFormattedTextBlock(m_uheadings[i].FormattedContent.ToString(), tocSettings.ContentsTextFont);
							tb.TextColor = tocSettings.ContentsTextColor;

							// Page numbers in this pass serve only for measuring. They are 1-based
							// indexes, overridden by any custom label in ContentsPageNumbers.
							string pagenum = string.Format("{0}", m_doc.Pages.IndexOf(m_uheadings[i].Page) + 1);
							if (tocSettings.ContentsPageNumbers != null)
							{
								if (tocSettings.ContentsPageNumbers.ContainsKey(m_uheadings[i].Page))
									pagenum = tocSettings.ContentsPageNumbers[m_uheadings[i].Page];
							}
							PdfFormattedFieldBlock fc = new PdfFormattedFieldBlock(pagenum, tocSettings.ContentsTextFont);
							fc.TextColor = tocSettings.ContentsTextColor;
							fc.AttachStub = tocSettings.ContentsEntryFiller;

							PdfFormattedParagraph fp = new PdfFormattedParagraph();
							fp.Blocks.Add(tb);
							fp.Blocks.Add(fc);
							fp.LeftIndentation = (m_uheadings[i].Level - 1) * tocSettings.ContentsHeadingIndent;
							fp.SpacingAfter = 3;

							fcontent.Paragraphs.Add(fp);
						}
					}

					if (tocSettings.ContentsTitle != null)
					{
						AddFlowContent(tocSettings.ContentsTitle, false);
					}

					PdfFlowTextContent fc2 = new PdfFlowTextContent(fcontent);
					AddFlowContent(fc2, false);

					CompleteCurrentPage();

					//Remove dummy pages
					int contentblocksize = m_doc.Pages.Count - initcount;
					while (initcount < m_doc.Pages.Count)
						m_doc.Pages.RemoveAt(initcount);

					//Insert actual contents page
					int contentinsertpos = tocSettings.ContentsPagePosition;
					// Any position outside the existing pages, including a negative one, puts the
					// contents at the end.
					if (tocSettings.ContentsPagePosition < 0 || tocSettings.ContentsPagePosition >= m_doc.Pages.Count)
						contentinsertpos = m_doc.Pages.Count;

					CreatePage(contentinsertpos);


					PdfStructureElement tocse = new PdfStructureElement("TOC");

					// With tagging, the stack's top is the "TOC" element that receives the next
					// entry. A deeper next heading pushes a nested "TOC" inside the current
					// "TOCI", and a shallower heading pops one level for each level of difference
					// from the previous heading.
					Stack<PdfStructureElement> parsestack = new Stack<PdfStructureElement>();
					parsestack.Push(tocse);

					fcontent = new PdfFormattedContent();
					for (int i = 0; i < m_uheadings.Count; i++)
					{
						if (m_uheadings[i].Level <= tocSettings.MaxHeadingLevelForContentsPage || tocSettings.MaxHeadingLevelForContentsPage == 0)
						{
							PdfStructureElement cse = null;

							if (m_fdoptions.EnableAutomaticTagging)
							{
								if (i > 0)
								{
									if (m_uheadings[i].Level < m_uheadings[i - 1].Level)
									{
										for (int j = m_uheadings[i - 1].Level - m_uheadings[i].Level; j > 0; j--)
											parsestack.Pop();
									}
								}

								PdfStructureElement tocitemse = parsestack.Peek();

								// Each entry is tagged as TOCI > P > Reference > Link, and both
								// the title text and the page number point to the Link element.
								PdfStructureElement tocise = new PdfStructureElement("TOCI");
								tocitemse.AppendChild(tocise);

								PdfStructureElement pe = new PdfStructureElement("P");
								tocise.AppendChild(pe);

								PdfStructureElement re = new PdfStructureElement("Reference");
								pe.AppendChild(re);

								cse = new PdfStructureElement("Link");
								re.AppendChild(cse);

								if (i + 1 < m_uheadings.Count)
								{
									if (m_uheadings[i + 1].Level > m_uheadings[i].Level)
									{
										PdfStructureElement b = new PdfStructureElement("TOC");
										parsestack.Push(b);
										tocise.AppendChild(b);
									}
								}
							}

							// Both blocks jump to the heading's named destination, which
							// AddFlowContent registered when the heading was first drawn.
							PdfGoToAction ga = new PdfGoToAction();
							PdfNamedDestination nd = new PdfNamedDestination();
							nd.Name = m_uheadings[i].HeadingDestinationName;
							ga.Destination = nd;

							PdfFormattedTextBlock tb = new PdfFormattedTextBlock(m_uheadings[i].FormattedContent.ToString(), tocSettings.ContentsTextFont);
							tb.TextColor = tocSettings.ContentsTextColor;
							tb.Action = ga;
							tb.StructureElement = cse;

							// The first contents page is already inserted at this point, so
							// headings after it have shifted by one. Adding the block size
							// accounts for the rest. For example, with the contents inserted at 0
							// and taking 2 pages, a heading originally at index 3 now sits at
							// index 4 and shows 4 + 2 = 6. A heading before the insertion point
							// just becomes 1-based.
							int pagepos = m_doc.Pages.IndexOf(m_uheadings[i].Page);
							if (pagepos > contentinsertpos)
								pagepos += contentblocksize;
							else
								pagepos++;

							string pagenum = string.Format("{0}", pagepos);
							if (tocSettings.ContentsPageNumbers != null)
							{
								if(tocSettings.ContentsPageNumbers.ContainsKey(m_uheadings[i].Page))
									pagenum = tocSettings.ContentsPageNumbers[m_uheadings[i].Page];
							}

							PdfFormattedFieldBlock fc = new PdfFormattedFieldBlock(pagenum, tocSettings.ContentsTextFont);
							fc.TextColor = tocSettings.ContentsTextColor;
							fc.AttachStub = tocSettings.ContentsEntryFiller;
							fc.Action = ga;
							fc.StructureElement = cse;

							
							PdfFormattedParagraph fp = new PdfFormattedParagraph();
							fp.Blocks.Add(tb);
							fp.Blocks.Add(fc);
							fp.LeftIndentation = (m_uheadings[i].Level - 1) * tocSettings.ContentsHeadingIndent;
							fp.SpacingAfter = 3;

							fcontent.Paragraphs.Add(fp);
						}
					}

					if (tocSettings.ContentsTitle != null)
					{
						if (m_fdoptions.EnableAutomaticTagging)
						{
							tocSettings.ContentsTitle.AppendStructure(pdfse);

							double h = tocSettings.ContentsTitle.GetContentHeight(999999, true);
						}

						AddFlowContent(tocSettings.ContentsTitle, false);
					}


					// The "TOC" element is appended after the title's structure, so the title
					// precedes it in the tree.
					if (m_fdoptions.EnableAutomaticTagging)
						pdfse.AppendChild(tocse);

					fc2 = new PdfFlowTextContent(fcontent);
					// Overflowing contents pages are inserted right after the current one by
					// AddFlowContent, so they stay contiguous in the middle of the document.
					AddFlowContent(fc2, false);


					CompleteCurrentPage();
				}
			}

			m_cp = cp;
			m_cpoptions = tpopt;
			m_cy = ty;
			m_incp = incp;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Width and remaining height on the current page. Both read m_cp, so a page must be open.
		/// </summary>
		public PdfSize GetAvailableSpace()
		{
			return new PdfSize(ContentWidth, ContentHeight);
		}

		public void AddContent(PdfFlowContent flowContent)
		{
			// Only content added through this method is attached to the structure tree. Internal
			// headers, footers and contents pass false.
			AddFlowContent(flowContent, m_fdoptions.EnableAutomaticTagging);
		}

		/// <summary>
		/// Lays out one piece of content from the cursor, splitting it across as many new pages as
		/// it needs.
		/// </summary>
		void AddFlowContent(PdfFlowContent flowContent, bool rootSession)
		{
			if (flowContent == null)
				throw new ArgumentNullException("flowContent");

			if (m_cp == null)
				CreatePage(m_doc.Pages.Count);



			PdfFlowHeadingContent headcontent = flowContent as PdfFlowHeadingContent;
			if (headcontent != null)
			{
				int i;
				// The nearest earlier heading with a smaller level is taken as this heading's
				// parent for outline nesting.
				for (i = m_uheadings.Count - 1; i >= 0; i--)
				{
					if(m_uheadings[i].Level < headcontent.Level)
					{
						headcontent.ReplacementContent = m_uheadings[i];
						break;
					}
				}

				m_uheadings.Add(headcontent);
				// Destination names follow the list position. For example, the third heading gets
				// "HC3".
				headcontent.HeadingDestinationName = "HC" + m_uheadings.Count.ToString();

				if (headcontent.AutoNumber == true)
					FixTocParagraphHeader(headcontent);

				// Drawing works on a new heading built from the original, while the list keeps the
				// original, which receives its Page below.
				flowContent = new PdfFlowHeadingContent(headcontent);
			}


			if (rootSession)
				flowContent.AppendStructure(m_cpse);

			bool dnset = false;
			bool nset = false;
			int r = 0;
			double th = 0d;
			PdfVisualRectangle[] rects = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
			// Layout state is reset once, and each pass of the loop continues from where the
			// previous page left off.
			flowContent.ResetLayout();
			do
			{
				if (ContentHeight > 0d)
				{
					r = flowContent.Layout(m_cpoptions.Margins.Left, m_cy, ContentWidth, ContentHeight, rects, ref th);
				}
				else
				{
					r = DrawStatusNoSpace;
				}

				if (r == DrawStatusPartial ||
					r == DrawStatusComplete)
				{
					// The content's own destination, and below it the heading destination, is
					// registered only once, at the page and cursor position where the first
					// fragment is drawn.
					if (dnset == false && flowContent.DestinationName != null && flowContent.DestinationName.Trim() != "")
					{
						dnset = true;
						PdfPageDirectDestination destination = new PdfPageDirectDestination();
						destination.Page = m_cp;
						destination.ZoomMode = PdfDestinationZoomMode.XYZ;
						destination.Left = 0d;
						destination.Top = m_cy;
						destination.Zoom = 0d;

						PdfNamedDestination namedDes = new PdfNamedDestination();
						namedDes.Name = flowContent.DestinationName;
						namedDes.Destination = destination;

						m_doc.NamedDestinations.Add(namedDes);
					}

					if (nset == false && headcontent != null)
					{
						nset = true;
						headcontent.Page = m_cp;
						PdfPageDirectDestination destination = new PdfPageDirectDestination();
						destination.Page = m_cp;
						destination.ZoomMode = PdfDestinationZoomMode.XYZ;
						destination.Left = 0d;
						destination.Top = m_cy;
						destination.Zoom = 0d;

						PdfNamedDestination namedDes = new PdfNamedDestination();
						namedDes.Name = headcontent.HeadingDestinationName;
						namedDes.Destination = destination;

						m_doc.NamedDestinations.Add(namedDes);
					}
					

					if (m_content_before_draw != null)
					{
						PdfFlowContentDrawEventArgs e = new PdfFlowContentDrawEventArgs(m_cp, flowContent);
						e.ContentBounds = new PdfVisualRectangle(rects[0]);
						e.ContentInnerBounds = new PdfVisualRectangle(rects[1]);
						e.ContentOuterBounds = new PdfVisualRectangle(rects[2]);
						m_content_before_draw(this, e);
					}

					flowContent.DrawContent(
						m_cp.Graphics,
						m_cpoptions.Margins.Left,
						m_cy,
						ContentWidth,
						ContentHeight,
						rects);


					if (m_content_after_draw != null)
					{
						PdfFlowContentDrawEventArgs e = new PdfFlowContentDrawEventArgs(m_cp, flowContent);
						e.ContentBounds = rects[0];
						e.ContentInnerBounds = rects[1];
						e.ContentOuterBounds = rects[2];
						m_content_after_draw(this, e);
					}

					// The cursor advances by the height that Layout reported for this fragment.
					m_cy = m_cy + th;
				}

				if (r == DrawStatusNoSpace ||
					r == DrawStatusPartial)
				{
					CompleteCurrentPage();
					// The next page goes directly after the current one rather than at the end.
					// This matters when the current page sits in the middle of the document, as
					// generated contents pages do.
					CreatePage(m_doc.Pages.IndexOf(m_cp) + 1);
				}

			} while (r != DrawStatusComplete);	
		}

		/// <summary>
		/// Completes the open page if it is still open, then drops it, so the next content starts a
		/// new page at the end.
		/// </summary>
		public void CloseCurrentPage()
		{
			if (m_incp == false && m_cp != null)
				CompleteCurrentPage();

			m_cp = null;
		}

		/// <summary>
		/// Completes the open page if there is one, then opens a new page at the end, even if the
		/// current page is empty.
		/// </summary>
		public void StartNewPage()
		{
			if (m_incp == false)
			{
				if (m_cp != null)
					CompleteCurrentPage();
			}

			CreatePage(m_doc.Pages.Count);
		}

		public PdfFixedDocument GetFixedDocument()
		{
			return m_doc;
		}

		public void GenerateTableOfContents()
		{
			GenerateTableOfContents(new PdfFlowDocumentTOCSettings());
		}

		/// <summary>
		/// Only headings added so far are listed, so this is meant to run after all content has
		/// been added. It does nothing when both the outline and the contents page are turned off.
		/// </summary>
		public void GenerateTableOfContents(PdfFlowDocumentTOCSettings tocSettings)
		{
			if (tocSettings == null)
				throw new ArgumentNullException("tocSettings");

			if (tocSettings.GenerateDocumentOutline == true || tocSettings.GenerateContentsPage == true)
			{
				InsertContentsPage(tocSettings);
			}
		}

		#endregion

		#region Overridden methods

		public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			// The open page is completed before writing, so PageCompleted fires and its graphics
			// are compressed. The flag it sets stops a second Save from completing the page again.
			if (m_incp == false && m_cp != null)
				CompleteCurrentPage();

			m_doc.Save(stream, securityHandler, enableObjectCompression);
		}

		#endregion
	}
}
