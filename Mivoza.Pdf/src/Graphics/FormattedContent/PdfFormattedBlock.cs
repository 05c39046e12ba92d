using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// Represents a block inside Mivoza.Pdf.Graphics.FormattedContent.PdfFormattedParagraph object.
	/// </summary>
	public abstract class PdfFormattedBlock
	{
		/// <summary>
		/// Structure element.
		/// </summary>
		protected PdfStructureElement m_structureElement;
		/// <summary>
		/// Defines action for a text block.
		/// </summary>
		protected PdfAction m_action;
		/// <summary>
		/// Exposed internally as ListDevice: the block is a list marker (bullet).
		/// </summary>
		private bool m_lineTerminator;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.FormattedContent.PdfFormattedBlock class.
		/// </summary>
		public PdfFormattedBlock()
		{
		}

		/// <summary>
		/// Gets or sets a PDF logical structure structure element.
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get { return m_structureElement; }
			set { m_structureElement = value; }
		}

		/// <summary>
		/// Gets or sets action for a text block active hyperlink rectangle.
		/// </summary>
		public PdfAction Action
		{
			get
			{
				return m_action;
			}
			set
			{
				m_action = value;
			}
		}

		/// <summary>
		/// The base block reports no letters and no space width. Subclasses override these values
		/// to take part in layout.
		/// </summary>
		internal virtual double AllocateCommand
		{
			get { return 0.0; }
		}

		internal virtual double DetachDatabase
		{
			get { return AllocateCommand; }
		}

		internal virtual double HideOptions
		{
			get { return 0.0; }
		}

		internal virtual double RemoveConfig
		{
			get { return HideOptions; }
			// The setter intentionally discards the value here, so assignments during Format only
			// affect subclasses that override it.
			set { }
		}

		internal bool ListDevice
		{
			get { return m_lineTerminator; }
			set { m_lineTerminator = value; }
		}

		internal virtual bool ResolveMemory
		{
			get { return false; }
		}

		internal virtual bool SortTextFile(PdfFormattedBlock block)
		{
			return false;
		}

		internal virtual void FreePlugin(PdfFormattedBlock block)
		{
		}

	} // End of PdfFormattedBlock

	/// <summary>
	/// Represents collection of Mivoza.Pdf.Graphics.FormattedContent.PdfFormattedBlock objects.
	/// </summary>
	public class PdfFormattedBlockCollection : Collection<PdfFormattedBlock>
	{
		internal PdfFormattedBlockCollection()
		{
		}
	} // End of PdfFormattedBlockCollection

	/// <summary>
	/// Represents the formatted rich content, which consists of a set of separate but visually related sections.
	/// </summary>
	public class PdfFormattedContent
	{
		PdfFormattedParagraphCollection m_paragraphs;
		PdfStructureElement m_structureElement;
		PdfFormattedLineCollection m_lines;
		/// <summary>
		/// A value of -1 means no wrap has been done yet. Height and ParagraphHeights throw while
		/// the value is negative.
		/// </summary>
		double m_lastBoxWidth;
		bool m_isSplit;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.FormattedContent.PdfFormattedContent class.
		/// </summary>
		public PdfFormattedContent()
		{ 
			m_paragraphs = new PdfFormattedParagraphCollection();
			m_lastBoxWidth = -1.0;
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.FormattedContent.PdfFormattedContent class.
		/// </summary>
		/// <param name="text">specifies the PdfFormattedContent class content as simple string.</param>
		public PdfFormattedContent(string text) : this()
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			} // End of if

			m_paragraphs.Add(new PdfFormattedParagraph(text));
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.FormattedContent.PdfFormattedContent class.
		/// </summary>
		/// <param name="source">specifies the PdfFormattedContent objects to copy from.</param>
		public PdfFormattedContent(PdfFormattedContent source)
		{
			m_paragraphs = new PdfFormattedParagraphCollection();
			for (int i = 0; i < source.m_paragraphs.Count; ++i)
			{
				m_paragraphs.Add(new PdfFormattedParagraph(source.m_paragraphs[i]));
			} // End of for
			m_lastBoxWidth = -1.0;
		} // End of PdfFormattedContent

		/// <summary>
		/// Gets a collection of Mivoza.Pdf.Graphics.FormattedContent.PdfFormattedParagraph objects.
		/// </summary>
		public PdfFormattedParagraphCollection Paragraphs
		{
			get { return m_paragraphs; }
		}

		/// <summary>
		/// Gets or sets a PDF logical structure structure element.
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get { return m_structureElement; }
			set { m_structureElement = value; }
		}

		/// <summary>
		/// Gets the height as it has been calculated by the Wrap method.
		/// </summary>
		public double Height
		{
			get
			{
				// When the value is negative, m_lines may still be null or stale, so reading the
				// lines is refused.
				if (m_lastBoxWidth < 0)
				{
					throw new InvalidOperationException("The Height property can be read after the Wrap method has been called with a specific width.");
				} // End of if

				double height = 0.0;

				for (int i = 0; i < m_lines.Count; ++i)
				{
					if (m_lines[i].IsFirstLine)
					{
						height += m_lines[i].Paragraph.SpacingBefore;
					} // End of if

					// The first line of the content and the first line of each paragraph always
					// use their own height. Line spacing applies only to the later lines. For
					// example, in Multiple mode with spacing 1.5, a 10-unit line adds 15.
					if (i == 0 || m_lines[i].IsFirstLine)
					{
						height += m_lines[i].NavigateMemory;
					}
					else
					{
						switch (m_lines[i].Paragraph.LineSpacingMode)
						{
							case PdfFormattedParagraphLineSpacing.Single:
								{
									height += m_lines[i].NavigateMemory;
									break;
								} // End of case PdfFormattedParagraphLineSpacing.Single

							case PdfFormattedParagraphLineSpacing.Exact:
								{
									height += m_lines[i].Paragraph.LineSpacing;
									break;
								} // End of case PdfFormattedParagraphLineSpacing.Exact

							case PdfFormattedParagraphLineSpacing.Multiple:
								{
									height += m_lines[i].NavigateMemory * m_lines[i].Paragraph.LineSpacing;
									break;
								} // End of case PdfFormattedParagraphLineSpacing.Multiple

						} // switch
					} // End of if else

					if (m_lines[i].IsLastLine)
					{
						height += m_lines[i].Paragraph.SpacingAfter;
					} // End of if
				} // End of for

				return height;
			}
		} // End of Height

		/// <summary>
		/// Gets heights of all paragraphs as it has been calculated by the Wrap method.
		/// </summary>
		public double[] ParagraphHeights
		{
			get
			{
				if (m_lastBoxWidth < 0)
				{
					throw new InvalidOperationException("The ParagraphHeights property can be read after the Wrap method has been called with a specific width.");
				} // End of if

				// Content returned by SplitByBox has lines but no paragraphs, so the lines' paragraph
				// starts are counted as well.
				int count = 0;
				for (int i = 0; i < m_lines.Count; ++i)
				{
					if (m_lines[i].IsFirstLine || i == 0)
					{
						++count;
					} // End of if
				} // End of for

				double[] heights = new double[Math.Max(m_paragraphs.Count, count)];
				int idx = -1;

				for (int i = 0; i < m_lines.Count; ++i)
				{
					// The i == 0 test starts a slot for content whose first line is not marked as
					// a paragraph start, such as the remainder left after a split. Each first line
					// then moves to the next slot.
					if (m_lines[i].IsFirstLine || i == 0)
					{
						++idx;
						heights[idx] += m_lines[i].Paragraph.SpacingBefore;
					} // End of if

					if (m_lines[i].IsFirstLine || i == 0)
					{
						heights[idx] += m_lines[i].NavigateMemory;
					}
					else
					{
						switch (m_lines[i].Paragraph.LineSpacingMode)
						{
							case PdfFormattedParagraphLineSpacing.Single:
								{
									heights[idx] += m_lines[i].NavigateMemory;
									break;
								} // End of case PdfFormattedParagraphLineSpacing.Single

							case PdfFormattedParagraphLineSpacing.Exact:
								{
									heights[idx] += m_lines[i].Paragraph.LineSpacing;
									break;
								} // End of case PdfFormattedParagraphLineSpacing.Exact

							case PdfFormattedParagraphLineSpacing.Multiple:
								{
									heights[idx] += m_lines[i].NavigateMemory * m_lines[i].Paragraph.LineSpacing;
									break;
								} // End of case PdfFormattedParagraphLineSpacing.Multiple

						} // switch
					} // End of if else

					if (m_lines[i].IsLastLine)
					{
						heights[idx] += m_lines[i].Paragraph.SpacingAfter;
					} // End of if
				} // End of for

				return heights;
			}
		} // End of ParagraphHeights

		internal PdfFormattedLineCollection FormattedLines
		{
			get { return m_lines; }
		}

		internal double LastBoxWidth
		{
			get { return m_lastBoxWidth; }
		}

		internal bool IsSplit
		{
			get { return m_isSplit; }
		}

		/// <summary>
		/// Creates new PdfFormattedContent object from the first lines present in the current formatted content that fits the specified box.
		/// </summary>
		/// <param name="width">The width of the box.</param>
		/// <param name="height">The height of the box.</param>
		/// <returns>Returns the content that fits the box or null if no content fits.</returns>
		/// <remarks>
		/// Calling this method will remove lines from the current object that can fit the specified box and return them. 
		/// </remarks>
		public PdfFormattedContent SplitByBox(double width, double height)
		{
			return SplitByBox(width, height, false);
		}

		/// <summary>
		/// Creates new PdfFormattedContent object from the first lines present in the current formatted content that fits the specified box.
		/// </summary>
		/// <param name="width">The width of the box.</param>
		/// <param name="height">The height of the box.</param>
		/// <param name="updateParagraphs">Specifies if to combine what can fit into the same paragraph.</param>
		/// <returns>Returns the content that fits the box or null if no content fits.</returns>
		/// <remarks>
		/// Calling this method will remove lines from the current object that can fit the specified box and return them. 
		/// </remarks>
		public PdfFormattedContent SplitByBox(double width, double height, bool updateParagraphs)
		{
			// Format reuses m_lines when the width has not changed since the last call. The lines
			// removed below therefore persist for the next call.
			m_lines = Format(width);
			if (m_lines.Count == 0)
			{
				return null;
			} // End of if

			PdfFormattedLineCollection mf = new PdfFormattedLineCollection();
			// The line count is computed once, before removal starts. Lines are then moved from
			// the front of m_lines into the new content.
			for (int i = NumOfLines(height), cnt = 0; cnt < i; ++cnt)
			{
				mf.Add(m_lines[0]);
				m_lines.RemoveAt(0);
			} // End of for

			if (mf.Count == 0)
			{
				return null;
			} // End of if

			if (updateParagraphs)
			{
				UpdateParagraphs();
			}

			// The split part gets the moved lines and the width directly. Its paragraph collection
			// stays empty.
			PdfFormattedContent fcont = new PdfFormattedContent();
			fcont.InitLines(mf, width);
			fcont.m_isSplit = true;

			return fcont;
		} // End of SplitByBox

		/// <summary>
		/// Prepares content for drawing in the specified width and drawing bounds.
		/// </summary>
		public void Wrap(double width)
		{
			// Repeated calls with the same width keep the cached lines.
			if (m_lastBoxWidth == width)
			{
				return;
			}

			m_lines = Format(width);
		} // End of Wrap

		/// <summary>
		/// Clears all lines calculated by the Wrap method.
		/// </summary>
		public void ClearWordWrapState()
		{
			m_lastBoxWidth = -1;
			if (m_lines != null)
			{
				m_lines.Clear();
			}
		} // End of ClearWordWrapState

		internal void InitLines(PdfFormattedLineCollection lines, double lastBoxWidth)
		{
			m_lines = lines;
			m_lastBoxWidth = lastBoxWidth;
		} // End of InitLines

		private void UpdateParagraphs()
		{
			if (m_lines.Count == 0)
			{
				m_paragraphs.Clear();
				return;
			} // End of if

			// Paragraphs that were fully consumed by earlier splits are dropped from the front.
			while (m_paragraphs.Count != 0 && m_paragraphs[0] != m_lines[0].Paragraph)
			{
				m_paragraphs.RemoveAt(0);
			} // End of while

			// When the remainder starts on a paragraph boundary, no merging is needed.
			if (m_lines[0].IsFirstLine)
			{
				return;
			} // End of if

			// Remaining lines of a split paragraph are gathered into a new paragraph with no
			// first-line indent, no bullet and no space before, because its start was already
			// placed. The bullet's indentation is added to the left indentation so the text stays
			// aligned.
			PdfFormattedParagraph para = new PdfFormattedParagraph();
			PdfFormattedParagraph p1 = m_lines[0].Paragraph;

			for (int i = 0; i < m_lines.Count; ++i)
			{
				if (m_lines[i].Paragraph != p1)
				{
					break;
				} // End of if

				m_lines[i].Paragraph = para;
				for (int j = 0; j < m_lines[i].Blocks.Count; ++j)
				{
					para.Blocks.Add(m_lines[i].Blocks[j]);
					PdfFormattedTextBlock tb = m_lines[i].Blocks[j] as PdfFormattedTextBlock;
					if (tb != null)
					{
						// A trailing space is added to the line's last block so that words from
						// adjacent lines do not run together after the lines are joined.
						if (j == m_lines[i].Blocks.Count - 1 && !tb.Text.EndsWith(" "))
						{
							tb.Text = tb.Text + " ";
						} // End of if
						if (j == m_lines[i].Blocks.Count - 1)
						{
							if (m_lines[i].IsLastInLine)
							{
								tb.Text = tb.Text + "\r\n";
							} // End of if
						} // End of if
					} // End of if
				} // End of for
			} // End of for

			para.FirstLineIndent = 0.0;
			para.Bullet = null;
			para.SpacingBefore = 0.0;
			para.LineSpacing = p1.LineSpacing;
			para.LineSpacingMode = p1.LineSpacingMode;
			para.SpacingAfter = p1.SpacingAfter;
			para.LeftIndentation = p1.LeftIndentation;
			para.RightIndentation = p1.RightIndentation;
			para.HorizontalAlign = p1.HorizontalAlign;
			para.StructureElement = p1.StructureElement;
			if (p1.Bullet != null)
			{
				para.LeftIndentation += p1.Bullet.RemoveConfig;
			}
			if (m_paragraphs.Count > 0)
			{
				m_paragraphs.RemoveAt(0);
			}
			m_paragraphs.Insert(0, para);
		} // End of UpdateParagraphs

		internal PdfFormattedLineCollection Format(double boxWidth)
		{
			// A width of zero means the last width is reused, or a very large width is used when
			// none has been set.
			if (boxWidth == 0d)
			{
				if (m_lastBoxWidth > 0d)
				{
					boxWidth = m_lastBoxWidth;
				}
				else
				{
					boxWidth = 999999d;
				}
			} // End of if

			if (m_lastBoxWidth == boxWidth)
			{
				return m_lines;
			} // End of if

			m_lastBoxWidth = boxWidth;

			int numOfLines = 0;
			double maxLineWidth = boxWidth;
			double currentWidth = boxWidth;
			m_lines = new PdfFormattedLineCollection();
			bool startsNewLine = true;
			List<PdfFormattedWord> group = null;
			PdfFormattedWord crntBlocks = null;
			PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();

			for (int i = 0; i < this.m_paragraphs.Count; ++i)
			{
				// Every paragraph gets at least one line, which is marked as its first.
				m_lines.Add(new PdfFormattedLine());
				m_lines[m_lines.Count - 1].Paragraph = this.m_paragraphs[i];
				m_lines[m_lines.Count - 1].IsFirstLine = true;
				maxLineWidth = boxWidth - this.m_paragraphs[i].LeftIndentation - this.m_paragraphs[i].RightIndentation;
				if (this.m_paragraphs[i].Bullet != null)
				{
					maxLineWidth -= this.m_paragraphs[i].Bullet.HideOptions;
					m_lines[m_lines.Count - 1].Blocks.Add(this.m_paragraphs[i].Bullet);
				} // End of if
				currentWidth = maxLineWidth;
				// A non-negative first-line indent narrows only the first line. A negative indent
				// instead widens the following lines.
				if (this.m_paragraphs[i].FirstLineIndent >= 0)
				{
					currentWidth -= this.m_paragraphs[i].FirstLineIndent;
				} // End of if
				m_lines[m_lines.Count - 1].AvailableWidth = currentWidth;
				startsNewLine = true;
				layoutOptions.HorizontalAlign = this.m_paragraphs[i].HorizontalAlign;
				group = this.m_paragraphs[i].RemoveConfig;

				// We must have a line in first cycle, because a paragraph may contain only end of line.
				if (group.Count == 0)
				{
					m_lines[m_lines.Count - 1].Blocks.Add(new PdfFormattedTextBlock(" "));
					m_lines[m_lines.Count - 1].IsLastLine = true;
				} // End of if
				else
				{
					bool newLine = false;
					for (numOfLines = 0; numOfLines < group.Count; ++numOfLines)
					{
						crntBlocks = group[numOfLines];
						// A new line starts when the next block list does not fit the remaining
						// width, or when the previous one ended with a newline. The first list
						// always stays on the first line.
						if ((crntBlocks.RemoveConfig > currentWidth && numOfLines > 0) || newLine)
						{
							m_lines.Add(new PdfFormattedLine());
							m_lines[m_lines.Count - 1].Paragraph = this.m_paragraphs[i];
							currentWidth = maxLineWidth;
							if (this.m_paragraphs[i].FirstLineIndent < 0)
							{
								currentWidth += this.m_paragraphs[i].FirstLineIndent;
							} // End of if
							m_lines[m_lines.Count - 1].AvailableWidth = currentWidth;
						} // End of if
						PdfFormattedTextBlock tb0 = crntBlocks.ClearGroup[0];
						PdfFormattedTextBlock tb1 = crntBlocks.ClearGroup[crntBlocks.ClearGroup.Count - 1];

						// The newline state is read before the last list is trimmed, so a final
						// newline still marks the line.
						newLine = tb1.Text.EndsWith("\n");
						if (numOfLines == group.Count - 1)
						{
							tb1.Text = tb1.Text.TrimEnd(new char[] { '\r', '\n', ' ', '\t' });
						}

						if (startsNewLine)
						{
							tb0.Text = tb0.Text.TrimStart(new char[] { '\r', '\n', ' ', '\t' });
						} // End of if

						currentWidth -= crntBlocks.RemoveConfig;
						startsNewLine = false;
						PdfFormattedLine line = m_lines[m_lines.Count - 1];
						line.Paragraph = this.m_paragraphs[i];
						for (int j = 0; j < crntBlocks.ClearGroup.Count; ++j)
						{
							line.Blocks.Add(crntBlocks.ClearGroup[j]);
						} // End of for

						line.IsLastInLine = newLine;
					} // End of for
					m_lines[m_lines.Count - 1].IsLastLine = true;
				} // End of if else
			} // End of for

			// Fit to the layout size.
			PdfFormattedBlockCollection blocks = null;

			for (int i = 0; i < m_lines.Count; ++i)
			{
				m_lines[i].MergeBlocks();
				m_lines[i].TrimEmptyBlocks();
				m_lines[i].Left = PdfFormattedLine.PublishDevice(m_lines[i], boxWidth);
				currentWidth = m_lines[i].AvailableWidth;
				blocks = m_lines[i].Blocks;
				((PdfFormattedTextBlock)blocks[blocks.Count - 1]).Text = ((PdfFormattedTextBlock)blocks[blocks.Count - 1]).Text.TrimEnd(new char[] { '\r', '\n', ' ', '\t' });

				bool[] isFormat = new bool[blocks.Count];
				double sumSpace = 0.0;
				int frmtStart = 0;

				// A bullet keeps its own width and is left out of the distribution below.
				if (m_lines[i].IsFirstLine && m_lines[i].Paragraph.Bullet != null)
				{
					frmtStart = 1;
					m_lines[i].Blocks[0].RemoveConfig = m_lines[i].Blocks[0].HideOptions;

				}

				for (int j = frmtStart; j < blocks.Count; ++j)
				{
					isFormat[j] = blocks[j].ResolveMemory;
					if (!isFormat[j])
					{
						currentWidth -= blocks[j].HideOptions;
					}
					else
					{
						sumSpace += blocks[j].HideOptions;
					} // End of if else
				} // End of for

				for (int j = frmtStart; j < blocks.Count; ++j)
				{
					if (isFormat[j])
					{
						// Leftover width is shared among hyphenation-capable blocks in proportion
						// to their widths. For example, 40 units left with widths 10 and 30 give
						// 10 and 30 units. When sumSpace is 0, this expression is never reached.
						blocks[j].RemoveConfig = currentWidth * (blocks[j].HideOptions / sumSpace);
					}
					else
					{
						blocks[j].RemoveConfig = blocks[j].HideOptions;
					} // End of if else
				} // End of for
			} // End of for

			return m_lines;
		} // End of Format

		internal int NumOfLines(double maxHeight)
		{
			double height;
			return NumOfLines(maxHeight, out height);
		} // End of NumOfLines

		internal int NumOfLines(double maxHeight, out double height)
		{
			int ret = 0;
			height = 0.0;
			double lineHeight = 0.0;
			double sumHeights = 0.0;

			for (int i = 0; i < m_lines.Count; ++i)
			{
				lineHeight = 0.0;

				if (m_lines[i].IsFirstLine)
				{
					lineHeight += m_lines[i].Paragraph.SpacingBefore;
				} // End of if

				if (i == 0 || m_lines[i].IsFirstLine)
				{
					lineHeight += m_lines[i].NavigateMemory;
				}
				else
				{
					switch (m_lines[i].Paragraph.LineSpacingMode)
					{
						case PdfFormattedParagraphLineSpacing.Single:
							{
								lineHeight += m_lines[i].NavigateMemory;
								break;
							} // End of case PdfFormattedParagraphLineSpacing.Single

						case PdfFormattedParagraphLineSpacing.Exact:
							{
								lineHeight += m_lines[i].Paragraph.LineSpacing;
								break;
							} // End of case PdfFormattedParagraphLineSpacing.Exact

						case PdfFormattedParagraphLineSpacing.Multiple:
							{
								lineHeight += m_lines[i].NavigateMemory * m_lines[i].Paragraph.LineSpacing;
								break;
							} // End of case PdfFormattedParagraphLineSpacing.Multiple

					} // switch
				} // End of if else

				// Counting stops at the first line that does not fit, so later shorter lines are
				// never pulled forward.
				if (sumHeights + lineHeight > maxHeight)
				{
					break;
				} // End of if

				// The reported height excludes the last line's space after, but that space still
				// counts toward the next line's fit.
				height = sumHeights + lineHeight;

				++ret;
				if (m_lines[i].IsLastLine)
				{
					lineHeight += m_lines[i].Paragraph.SpacingAfter;
				} // End of if

				sumHeights += lineHeight;
			} // End of for

			return ret;
		} // End of NumOfLines

		/// <summary>
		/// Writes formatted content to string.
		/// </summary>
		/// <returns>String containing all text from formatted text.</returns>
		public override string ToString()
		{
			string result = "";
			for (int i = 0; i < m_paragraphs.Count; ++i)
			{
				if (i > 0)
				{
					// Paragraphs are joined with CRLF, and no separator follows the last
					// paragraph.
					result += "\r\n";
				} // End of if
				result += m_paragraphs[i].ToString();
			} // End of for
			return result;
		} // End of ToString
	} // End of PdfFormattedContent
} // End of namespace Mivoza.Pdf.Graphics.FormattedContent
