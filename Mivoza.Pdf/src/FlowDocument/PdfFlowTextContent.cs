using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents text content in PDF Flow Document.
	/// </summary>
	public class PdfFlowTextContent : PdfFlowContent
	{
		/// <summary>
		/// Formatted content that this content is created based on.
		/// </summary>
		protected PdfFormattedContent formattedContent;

		/// <summary>
		/// Result of the last GetContentContainer: 1 means everything fits, 0 means a partial fit,
		/// and -1 means nothing fits. DrawToPageGraphics depends on it.
		/// </summary>
		private int _status;
		/// <summary>
		/// Counts calls to GetContentContainer since the last reset. Only call 1 applies the top
		/// margins, and later calls are treated as continuation boxes.
		/// </summary>
		private int _part;

		/// <summary>
		/// Creates an instance of PdfFlowTextContent represents text content in PDF Flow Document.
		/// </summary>        
		public PdfFlowTextContent(PdfFormattedContent formattedContent)
		{
			if (formattedContent == null)
			{
				throw new ArgumentNullException("formattedContent");
			}

			this.formattedContent = formattedContent;

			// Unless paragraphs are joined to earlier content, wrapping starts fresh for this
			// content.
			if (!formattedContent.IsSplit)
			{
				formattedContent.ClearWordWrapState();
			}

			_part = 0;
		}

		/// <summary>
		/// Gets formatted content that represents content created based on.
		/// </summary>
		internal PdfFormattedContent FormattedContent
		{
			get
			{
				return formattedContent;
			}
		}

		#region Abstract PdfLayoutContent class method and property implementation

		/// <summary>
		/// Gets the height of the content.
		/// </summary>
		/// <param name="width">Content width.</param>
		/// <returns>Returns the heigth of the content.</returns>
		public override double GetContentHeight(double width)
		{
			// Check if height measured for specified width.
			if (widthForContentHeight != width)
			{
				widthForContentHeight = width;

				var cl1 = 0.0;

				var rs = new PdfVisualRectangle[3] {
				new PdfVisualRectangle(),
				new PdfVisualRectangle(),
				new PdfVisualRectangle()
			};

				// Reset word wrapping state.
				ResetLayout();

				// A very large height limit makes all the text fit, so rs[2].Height gives the full
				// height, including margins.
				var status = Layout(0, 0, width, 999999999, rs, ref cl1);

				// The part counter is reset after measuring, so the next real layout starts as a
				// first part again.
				_part = 0;

				contentHeight = rs[2].Height;
			}

			return contentHeight;
		}

		/// <summary>
		/// Calculates content part that can be fit in provided bounds, returns array with two elements: first part of splitted content and the rest of the content.
		/// </summary>
		/// <param name="width">Bound width.</param>
		/// <param name="height">Bound height.</param>
		/// <returns>Returns array with element of PdfLayoutContent class consist of two elements first part of splitted content and the rest of the content.</returns>
		internal override PdfFlowContent[] Split(double width, double height)
		{
			var parts = new PdfFlowContent[2];

			var cl1 = 0.0;

			var rs = new PdfVisualRectangle[3] {
			new PdfVisualRectangle(),
			new PdfVisualRectangle(),
			new PdfVisualRectangle()
		};

			// Reset word wrapping state.
			ResetLayout();

			// Status 1 keeps this object whole, 0 splits it into a fitting part and a remainder,
			// and -1 pushes everything to the next box.
			var status = Layout(0, 0, width, height, rs, ref cl1);

			_part = 0;

			if (status == 1)
			{
				parts[0] = this;
				parts[1] = null;
			}
			else
			{
				if (status == 0)
				{
					// Create formatted content that will occupy available width and height.
					var fitContent = new PdfFormattedContent(formattedContent);

					// Split formatted content to boxes based on available width and height.
					var newContent = fitContent.SplitByBox(rs[0].Width, rs[0].Height, true);

					if (newContent != null)
					{
						// The fitted part ends at the box bottom, so spacing after its last
						// paragraph is dropped to avoid a gap before the break. A part split off
						// by lines (SplitByBox) carries no paragraphs of its own.
						if (newContent.Paragraphs.Count > 0 && newContent.Paragraphs[newContent.Paragraphs.Count - 1].SpacingAfter != 0)
						{
							newContent.Paragraphs[newContent.Paragraphs.Count - 1].SpacingAfter = 0;
						}
						parts[0] = new PdfFlowTextContent(newContent);
						parts[0].StructureElement = structureElement;
						parts[1] = new PdfFlowTextContent(fitContent);
						parts[1].StructureElement = structureElement;
					}
					else
					{
						parts[0] = null;
						parts[1] = this;
					}
				}
				else
				{
					parts[0] = null;
					parts[1] = this;
				}
			}


			return parts;
		}

		/// <summary>
		/// Clears word wrapping state.
		/// </summary>
		internal override void ResetLayout()
		{
			_part = 0;
		}

		/// <summary>
		/// Gets the possible layout area to draw the shape on
		/// </summary>
		/// <param name="widthLimit">Width limit of the layout area.</param>
		/// <param name="heightLimit">Height limit of the layout area.</param>
		/// <param name="contentBounds">Parent content layout container.</param>
		/// <param name="currentHeight">Current drawing height for the content.</param>
		/// <returns>Returns the possible layout area.</returns>
		internal override int Layout(double left, double top, double widthLimit, double heightLimit, PdfVisualRectangle[] contentBounds, ref double currentHeight)
		{
			// Each call counts as a new box for this content, which is why callers reset _part
			// between independent layouts.
			_part++;

			currentHeight = 0;

			// Calculate margins.
			contentBounds[2].Left = left;
			contentBounds[2].Top = top;
			contentBounds[2].Width = widthLimit;
			contentBounds[2].Height = heightLimit;

			contentBounds[1].Left = left + OuterMargins.Left;
			contentBounds[1].Top = top + OuterMargins.Top;
			contentBounds[1].Width = widthLimit;
			contentBounds[1].Height = heightLimit;

			contentBounds[0].Left = left + OuterMargins.Left + InnerMargins.Left;
			contentBounds[0].Top = top + OuterMargins.Top + InnerMargins.Top;
			contentBounds[0].Width = widthLimit;
			contentBounds[0].Height = heightLimit;

			// Outer margins reduces content width and height.
			var newOuterWidth = widthLimit - OuterMargins.Left - OuterMargins.Right;
			contentBounds[1].Width = newOuterWidth;

			var availableHeight = heightLimit;
			// Text is rewrapped to the inner width on every call, so heights below reflect the
			// current width.
			formattedContent.Wrap(newOuterWidth - InnerMargins.Left - InnerMargins.Right);

			contentBounds[0].Width = newOuterWidth - InnerMargins.Left - InnerMargins.Right;
			// Inner margins reduces content width and height.
			var availableInnerHeight = availableHeight;
			var newInnerTopMargin = 0.0;
			var newOuterTopMargin = 0.0;

			if (_part == 1)
			{
				// First box reduces content width and height.
				availableHeight = heightLimit - OuterMargins.Top;

				// A first box with no room left after the top margins reports -1 and resets, so
				// the caller can retry the content on a new page.
				if (availableHeight <= 0)
				{
					_part = 0;
					return -1;
				}

				newOuterTopMargin = OuterMargins.Top;
				contentBounds[1].Height = availableHeight;

				availableInnerHeight = availableHeight - InnerMargins.Top;

				if (availableInnerHeight <= 0)
				{
					_part = 0;
					return -1;
				}

				contentBounds[0].Height = availableInnerHeight;
				newInnerTopMargin = InnerMargins.Top;
				currentHeight = OuterMargins.Top;
			}

			// Put all available text in area to measure text height.
			var textHeight = formattedContent.Height;

			// A 0.001 tolerance accepts text that only exceeds the space by rounding error,
			// avoiding a needless split.
			if (textHeight <= availableInnerHeight || System.Math.Abs(textHeight - availableInnerHeight) < 0.001)
			{
				_status = 1;

				contentBounds[0].Height = textHeight;
				contentBounds[1].Height = textHeight + newInnerTopMargin + InnerMargins.Bottom;

				// The total height is clamped to the available height, so margins never push the
				// reported box past the limit.
				if (contentBounds[1].Height > availableHeight)
				{
					contentBounds[1].Height = availableHeight;
				}

				contentBounds[2].Height = contentBounds[1].Height + newOuterTopMargin + OuterMargins.Bottom;

				if (contentBounds[2].Height > heightLimit)
				{
					contentBounds[2].Height = heightLimit;
				}

				currentHeight += OuterMargins.Bottom;
			}
			else
			{
				// Try to split content inside its margin rectangle.
				var contentHeight = 0.0;

				// A positive result means at least part of the text fits. contentHeight then holds
				// the height of that part.
				if (formattedContent.NumOfLines(availableInnerHeight, out contentHeight) > 0)
				{
					contentBounds[0].Height = contentHeight;
					contentBounds[1].Height = availableInnerHeight + newInnerTopMargin;
					_status = 0;
				}
				else
				{
					_status = -1;
					_part = 0;
				}
			}

			// Continuation boxes start at the given top, with no top margin offset.
			if (_part > 1)
			{
				contentBounds[0].Top = top;
				contentBounds[1].Top = top;
				contentBounds[2].Top = top;
			}

			currentHeight += contentBounds[1].Height;
			return _status;
		}

		/// <summary>
		/// Draws the layout shape content to the page graphics.
		/// </summary>
		/// <param name="graphics">Graphics on which the content should be drawn.</param>
		/// <param name="left">Left positon of the content to draw.</param>
		/// <param name="top">Top position of the content.</param>
		/// <param name="width">Target width of the content.</param>
		/// <param name="height">Target height of the content.</param>
		/// <param name="bounds">Bounds to draw the content.</param>
		internal override void DrawContent(PdfGraphics graphics, double left, double top, double width, double height, PdfVisualRectangle[] bounds)
		{
			OnBeforeContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, bounds);

			PdfFormattedContent fitContent = null;

			// Drawing depends on _status from the most recent layout call, so layout must run
			// first for the same bounds.
			if (_status == 1)
			{
				// If we have last part so draw formatted content as it is.
				fitContent = formattedContent;
			}
			else
			if (_status == 0)
			{
				fitContent = formattedContent.SplitByBox(bounds[0].Width, bounds[0].Height, true);
			}

			if (fitContent != null)
			{
				if (Background != null)
				{
					// The background is marked as an artifact so that screen readers skip it.
					graphics.BeginArtifactMarkedContent();
					graphics.DrawRectangle(Background, bounds[1].Left, bounds[1].Top, bounds[1].Width, bounds[1].Height);
					graphics.EndMarkedContent();
				}

				graphics.DrawFormattedContent(fitContent, bounds[0].Left, bounds[0].Top);
			}

			OnAfterContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, bounds);
		}

		/// <summary>
		/// Append layout shape content structure to tagged PDF logical structure.
		/// </summary>
		/// <param name="parentStructureElement">Structure element that structure of this layout content should be append to.</param>
		internal override void AppendStructure(PdfStructureElement parentStructureElement)
		{
			if (structureElement == null)
			{
				structureElement = new PdfStructureElement("Div");
			}

			parentStructureElement.AppendChild(structureElement);

			// Paragraphs without a structure element get a P holding a Span for each block, or a
			// Link for blocks that have an action. Existing elements are attached as they are.
			for (var i = 0; i < formattedContent.Paragraphs.Count; i++)
			{
				if (formattedContent.Paragraphs[i].StructureElement == null)
				{
					var text = new PdfStructureElement("P");
					// Marked content is left to the blocks, which carry the actual text runs.
					text.GenerateMarkedContentSequence = false;
					formattedContent.Paragraphs[i].StructureElement = text;

					var blocks = formattedContent.Paragraphs[i].Blocks;

					for (var j = 0; j < blocks.Count; j++)
					{
						if (blocks[j].StructureElement == null)
						{
							if (blocks[j].Action == null)
							{
								blocks[j].StructureElement = new PdfStructureElement("Span");
							}
							else
							{
								blocks[j].StructureElement = new PdfStructureElement("Link");
							}
						}

						text.AppendChild(blocks[j].StructureElement);
					}

					structureElement.AppendChild(text);
				}
				else
				{
					structureElement.AppendChild(formattedContent.Paragraphs[i].StructureElement);
				}
			}
		}

		#endregion

		#region Object override methods

		/// <summary>
		/// Returns the string that represents the current object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return formattedContent.ToString();
		}

		#endregion
	}
}
