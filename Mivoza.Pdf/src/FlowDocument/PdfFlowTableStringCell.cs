using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents text cell in PDF Flow Table.
	/// </summary>
	public class PdfFlowTableStringCell : PdfFlowTableCell
	{
		private String _content;
		private Boolean _multiline;
		private Boolean _forceLongWordsWrap;
		private PdfFlowTableStringCellOverflowMode _overflowMode;
		private PdfBrush _color;
		private PdfFont _font;

		/// <summary>
		/// Creates an instance of the PdfFlowTableStringCell class.
		/// </summary>
		public PdfFlowTableStringCell() : this("")
		{
		}

		/// <summary>
		/// Creates an instance of the PdfFlowTableStringCell class.
		/// </summary>
		/// <param name="content">Text of table cell.</param>
		public PdfFlowTableStringCell(String content) : this(content, false)
		{
		}

		/// <summary>
		/// Creates an instance of the PdfFlowTableStringCell class.
		/// </summary>
		/// <param name="content">Text of table cell.</param>
		/// <param name="multiline">Option that determines whether the text is multiline or singleline. True means multiline. False means singleline.</param>
		public PdfFlowTableStringCell(String content, Boolean multiline)
		{
			_content = content;
			_multiline = multiline;
			_overflowMode = PdfFlowTableStringCellOverflowMode.NoOverflow;
			_font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			_color = new PdfBrush(PdfRgbColor.Black);
		}

		/// <summary>
		/// Creates a copy of the PdfFlowTableStringCell.
		/// </summary>
		/// <param name="source">An object to copy.</param>
		public PdfFlowTableStringCell(PdfFlowTableStringCell source)
		{
			_content = source._content;
			_multiline = source._multiline;
			_forceLongWordsWrap = source._forceLongWordsWrap;
			_overflowMode = source.OverflowMode;
			Background = source.Background;
			_color = source._color;
			_font = source._font;
			InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

			if (source.Borders != null)
			{
				Borders = new PdfFlowContentBorders(source.Borders);
				HasOwnBorders = source.HasOwnBorders;
			}

			HorizontalAlign = source.HorizontalAlign;
			HasHAlign = source.HasHAlign;
			VerticalAlign = source.VerticalAlign;
			HasVAlign = source.HasVAlign;
			ColSpan = source.ColSpan;
			RowSpan = source.RowSpan;
		}

		/// <summary>
		/// Gets or sets text of the table cell.
		/// </summary>
		public String Content
		{
			get
			{
				return _content;
			}
			set
			{
				_content = value;
			}
		}

		/// <summary>
		/// Gets or sets or value, that determines whether the text is multiline or singleline.
		/// <value>True value means multiline. False value means singleline.</value>
		/// </summary>
		public Boolean Multiline
		{
			get
			{
				return _multiline;
			}
			set
			{
				_multiline = value;
			}
		}

		/// <summary>
		/// Gets or sets a value determining whether the text is wrapped forcedly by symbols or not by white space characters. 
		/// This is true only for multiline text cell.
		/// </summary>
		public Boolean ForceLongWordsWrap
		{
			get
			{
				return _forceLongWordsWrap;
			}
			set
			{
				_forceLongWordsWrap = value;
			}
		}

		/// <summary>
		/// Gets or sets an overflow mode of table cell.
		/// <value>Clip overflow mode means that text will be clipped when the text is too wide.</value>
		/// <value>NoOverflow overflow mode means that text will overflow the cell edges when the text is too wide.</value>
		/// </summary>
		public PdfFlowTableStringCellOverflowMode OverflowMode
		{
			get
			{
				return _overflowMode;
			}
			set
			{
				_overflowMode = value;
			}
		}

		/// <summary>
		/// Gets or sets a brush that is used to draw text.
		/// </summary>
		public PdfBrush Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}

		/// <summary>
		/// Gets or sets a font that is used to draw text.
		/// </summary>
		public PdfFont Font
		{
			get
			{
				return _font;
			}
			set
			{
				_font = value;
			}
		}

		internal override PdfFlowTableCell Clone()
		{
			return new PdfFlowTableStringCell(this);
		}

		internal override PdfFlowTableCell CreateEmptyCopy()
		{
			// Create reuses every layout setting of this cell but starts with empty text, so a new
			// row inherits the styling and nothing else.
			var cell = Clone() as PdfFlowTableStringCell;
			// Empty text makes GetHeight fall through to the base height instead of measuring a
			// string.
			cell._content = "";
			return cell;
		}

		/// <summary>
		/// The result is cached per width: a new width remeasures, a repeated width returns the
		/// stored value. Changing Content or Font later does not reset the cache.
		/// </summary>
		internal override double GetCellHeight(double cellWidth)
		{
			// Check if height measured for specified width.
			if (_widthForCellHeight != cellWidth)
			{
				_widthForCellHeight = cellWidth;
				_cellHeight = 0;

				var bt = GetTopBorder();

				// Only half of each border pen lies inside the cell, since a stroke is centred on
				// the edge. A 2-point top pen takes 1 point of height.
				var bt2 = bt != null ? bt.Width / 2 : 0;

				var br = GetRightBorder();

				var br2 = br != null ? br.Width / 2 : 0;

				var bb = GetBottomBorder();

				var bb2 = bb != null ? bb.Width / 2 : 0;

				var bl = GetLeftBorder();

				var bl2 = bl != null ? bl.Width / 2 : 0;

				// Null or empty text, or a null font, leaves measurement to the base class.
				if (!String.IsNullOrEmpty(_content) && _font != null)
				{
					// Calculate cell height.
					_cellHeight = InnerMargins.Top + InnerMargins.Bottom + bt2 + bb2;

					if (_multiline)
					{
						_cellHeight += PdfTextEngine.GetStringHeight(_content, _font, cellWidth - InnerMargins.Left - InnerMargins.Right - bl2 - br2, _forceLongWordsWrap);
					}
					else
					{
						// Single-line text counts exactly one font size of height, so a 10-point
						// font adds 10 with no line spacing.
						_cellHeight += _font.Size;
					}
				}
				else
				{
					_cellHeight = base.GetCellHeight(cellWidth);
				}
			}

			return _cellHeight;
		}

		/// <summary>
		/// Returns two cells: the part that fits in _cellHeight on this page, and the rest for the
		/// next. The first keeps no bottom margin and the second no top margin, so the margins are
		/// not doubled at the break.
		/// </summary>
		internal override PdfFlowTableCell[] BreakCell(double cellWidth, double cellHeight)
		{
			PdfFlowTableStringCell cellParti = null;
			PdfFlowTableStringCell cellPartii = this;

			if (_multiline)
			{
				var bt = GetTopBorder();

				var bt2 = bt != null ? bt.Width / 2 : 0;

				var bl = GetLeftBorder();

				var bl2 = bl != null ? bl.Width / 2 : 0;

				var br = GetRightBorder();

				var br2 = br != null ? br.Width / 2 : 0;

				// The fitting height subtracts only the top margin and top border, because the
				// first part carries no bottom margin.
				var fit = PdfTextEngine.GetStringInBox(_content, _font, cellWidth - InnerMargins.Left - InnerMargins.Right - bl2 - br2, cellHeight - InnerMargins.Top - bt2, _forceLongWordsWrap);

				// Non-empty fit text splits the content at that length. Substring assumes fit is a
				// prefix of _content, so the remainder picks up exactly where the fitted text
				// ends.
				if (fit != "")
				{
					cellParti = new PdfFlowTableStringCell(this);
					cellParti._content = fit;
					cellParti.InnerMargins.Bottom = 0;
					cellParti.ColSpan = ColSpan;
					cellParti.RowSpan = RowSpan;

					cellPartii = new PdfFlowTableStringCell(this);
					cellPartii._content = _content.Substring(fit.Length);
					cellPartii.InnerMargins.Top = 0;
					cellPartii.ColSpan = ColSpan;
					cellPartii.RowSpan = RowSpan;
				}
				else
				{
					// Nothing fits, so an empty placeholder with Join set stays on this page and
					// the whole text moves on.
					cellParti = new PdfFlowTableStringCell(this);
					cellParti._content = "";
					cellParti.InnerMargins.Bottom = 0;
					cellParti.ColSpan = ColSpan;
					cellParti.RowSpan = RowSpan;
					cellParti.IsSeparator = true;

					cellPartii = new PdfFlowTableStringCell(this);
					cellPartii.InnerMargins.Top = 0;
					cellPartii.ColSpan = ColSpan;
					cellPartii.RowSpan = RowSpan;
				}
			}
			else
			{
				// A single line is never split. It either fits completely and leaves an empty
				// joined remainder, or it moves whole to the next part. GetHeight also refreshes
				// this._cellHeight, which the second condition reads.
				if (GetCellHeight(cellWidth) < cellHeight && this._cellHeight > 0)
				{
					cellParti = new PdfFlowTableStringCell(this);
					cellParti.InnerMargins.Bottom = 0;
					cellParti.ColSpan = ColSpan;
					cellParti.RowSpan = RowSpan;

					cellPartii = new PdfFlowTableStringCell(this);
					cellPartii._content = "";
					cellPartii.InnerMargins.Top = 0;
					cellPartii.ColSpan = ColSpan;
					cellPartii.RowSpan = RowSpan;
					cellPartii.IsSeparator = true;
				}
				else
				{
					cellParti = new PdfFlowTableStringCell(this);
					cellParti._content = "";
					cellParti.InnerMargins.Bottom = 0;
					cellParti.ColSpan = ColSpan;
					cellParti.RowSpan = RowSpan;
					cellParti.IsSeparator = true;

					cellPartii = new PdfFlowTableStringCell(this);
					cellPartii.InnerMargins.Top = 0;
					cellPartii.ColSpan = ColSpan;
					cellPartii.RowSpan = RowSpan;
				}
			}

			// Both parts share the original structure element, so split text stays under one
			// logical table cell.
			if (cellParti != null)
			{
				cellParti.StructureElement = _structureElement;
			}

			if (cellPartii != null)
			{
				cellPartii.StructureElement = _structureElement;
			}

			return new PdfFlowTableCell[2] { cellParti, cellPartii };
		}

		internal override void DrawContent(PdfGraphics graphics, int row, double left, double top, double cellWidth, double cellHeight)
		{
			DrawRectangle(graphics, row, left, top, cellWidth, cellHeight);

			var bordertoppen = GetTopBorder();
			var bordertoppen2 = bordertoppen != null ? bordertoppen.Width / 2 : 0;

			var borderrightpen = GetRightBorder();
			var borderrightpen2 = borderrightpen != null ? borderrightpen.Width / 2 : 0;

			var borderbottompen = GetBottomBorder();
			var borderbottompen2 = borderbottompen != null ? borderbottompen.Width / 2 : 0;

			var borderleftpen = GetLeftBorder();
			var borderleftpen2 = borderleftpen != null ? borderleftpen.Width / 2 : 0;

			// Borders are stroked before the clip is set, so clipping never cuts off the border
			// lines.
			DrawBorders(graphics, bordertoppen, borderrightpen, borderbottompen, borderleftpen, left, top, cellWidth, cellHeight);

			// Clipping applies only to single-line cells; multiline text is already bounded by the
			// layout width and height set below.
			if (_overflowMode == PdfFlowTableStringCellOverflowMode.NoOverflow && !_multiline)
			{
				// Set clipping.
				graphics.SaveGraphicsState();

				var path = new PdfPath();
				// The clip rectangle is the cell inset by half of each border pen, so text cannot
				// draw over the borders.
				path.AddRectangle(left + borderleftpen2, top + bordertoppen2, cellWidth - borderleftpen2 - borderrightpen2, cellHeight - bordertoppen2 - borderbottompen2);
				graphics.SetClip(path);
			}

			if (_content != null && _font != null && _color != null)
			{
				// Draw the cell string.
				var stringAppearanceOptions = new PdfStringAppearanceOptions();
				stringAppearanceOptions.Brush = _color;
				stringAppearanceOptions.Font = _font;

				var stringLayoutOptions = new PdfStringLayoutOptions();
				stringLayoutOptions.X = left + InnerMargins.Left + borderleftpen2;
				stringLayoutOptions.Y = top + InnerMargins.Top + bordertoppen2;

				// Calculate horizontal alignment for text.
				var ha = GetHAlign(row);

				switch (ha)
				{
					case PdfGraphicAlign.Near:
						stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
						break;
					case PdfGraphicAlign.Center:
						stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;

						if (!_multiline)
						{
							// Centred single-line text is anchored at the cell's midpoint,
							// ignoring the margins and borders. Multiline text is centred inside
							// the Width box instead.
							stringLayoutOptions.X = left + cellWidth / 2;
						}
						break;
					case PdfGraphicAlign.Far:
						stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;

						if (!_multiline)
						{
							// Right-aligned single-line text anchors on the inner right edge,
							// after the right margin and half the right border.
							stringLayoutOptions.X = left + cellWidth - InnerMargins.Right - borderrightpen2;
						}
						break;
				}

				// Calculate vertical alignment for text.
				var va = GetVAlign(row);

				switch (va)
				{
					case PdfGraphicAlign.Near:
						stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
						break;
					case PdfGraphicAlign.Center:
						stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

						if (!_multiline)
						{
							// Vertical centring uses the cell middle. For a 40-high cell at top
							// 100, Y is 120.
							stringLayoutOptions.Y = top + cellHeight / 2;
						}
						break;
					case PdfGraphicAlign.Far:
						stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Bottom;

						if (!_multiline)
						{
							stringLayoutOptions.Y = top + cellHeight - InnerMargins.Bottom - borderbottompen2;
						}
						break;
				}

				// Only multiline text gets a box. Single-line text is positioned by its anchor
				// point alone.
				if (_multiline)
				{
					stringLayoutOptions.Width = cellWidth - InnerMargins.Left - InnerMargins.Right - borderleftpen2 - borderrightpen2;
					stringLayoutOptions.Height = cellHeight - InnerMargins.Top - InnerMargins.Bottom - bordertoppen2 - borderbottompen2;
					stringLayoutOptions.ForceLongWordsWrap = _forceLongWordsWrap;
				}

				PdfStructureElement text = null;

				if (_structureElement != null)
				{
					// Create paragraph element for this cell text and attach it as child to _structureElement.
					text = new PdfStructureElement("P");
					_structureElement.AppendChild(text);
				}

				graphics.DrawString(_content, stringAppearanceOptions, stringLayoutOptions, text);
			}

			// This condition must match the one that saved the graphics state, or the save and
			// restore stop pairing up.
			if (_overflowMode == PdfFlowTableStringCellOverflowMode.NoOverflow && !_multiline)
			{
				graphics.RestoreGraphicsState();
			}
		}
	}
}
