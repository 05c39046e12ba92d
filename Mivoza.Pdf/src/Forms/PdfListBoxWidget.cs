/*
 * Draws the normal appearance stream of a list box widget from the owning PdfListBoxField's items
 * and selection. PdfListField calls RebuildAppearance on every widget whenever the selection
 * changes. The method sizes the appearance to the widget rectangle, swapping the sides for
 * quarter-turn rotations, then paints the background and border and clips to the area inside the
 * border. Once a font is set, it registers that font in the widget's DR and in the appearance
 * resources, and writes the DA string. It then works out which window of items fits and highlights
 * the selected rows. Each visible item name is written as one line of text inside a Tx
 * marked-content block.
 */
using System;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents list box widget.
	/// </summary>
	public class PdfListBoxWidget : PdfFieldWidget
	{
		/// <summary>
		/// Initializes new instance of the <see cref="PdfListBoxWidget"/> class.
		/// </summary>
		public PdfListBoxWidget()
		{
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfListBoxWidget"/> class.
		/// </summary>
		/// <param name="dictionary">Widget dictionary.</param>
		internal PdfListBoxWidget(PdfCosDictionary dictionary) : base(dictionary)
		{
		}

		internal PdfListBoxField ListBoxField
		{
			get
			{
				// Gives null when the widget belongs to a field of another type. RebuildAppearance
				// dereferences it once a font is set.
				return this.Field as PdfListBoxField;
			}
		}

		internal override void RebuildAppearance()
		{
			// A rectangle with zero area leaves no room to draw, so the existing appearance is
			// kept.
			if (this.Rectangle.IsZeroArea)
			{
				return;
			}
			PdfStandardRectangle mediaBox = this.Rectangle;
			int rotation = this.Rotation;
			double width = mediaBox.Width;
			double height = mediaBox.Height;

			// For ±90 and ±270 degrees the width and height are swapped. A 100 by 20 widget turned
			// 90 degrees gets a 20 by 100 appearance. Any other angle keeps the unrotated size.
			switch (rotation)
			{
				case 0:
				case 180:
				case -180:
					break;
				default:
				{
					if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
					{
					        double tmp = width;
						width = height;
						height = tmp;
						break;
					}
					break;
				}
			}

			this.NormalAppearance = new PdfAnnotationAppearance(width, height);
			this.NormalAppearance.Graphics.ClearContent();

			// The rotation matrix is stored on the appearance stream so that the swapped box is
			// turned back onto the page.
			PdfCosArray translateMatrix = this.CreateRotationMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = translateMatrix; 

			this.DrawBackground(appearance);

			// The margins are used as left, bottom, right and top. The rectangle below is the area
			// inside the border, and everything drawn after it is clipped to that area.
			double[] cropBoxMargins = this.DrawBorder(this.appearance, false);

			ContentStreamWriter.DrawRectangle(this.appearance.Graphics.ContentStream.InternalStream, cropBoxMargins[0], cropBoxMargins[1], width - cropBoxMargins[0] - cropBoxMargins[2], height - cropBoxMargins[1] - cropBoxMargins[3], 0);

			ContentStreamWriter.ClipNonZero(this.appearance.Graphics.ContentStream.InternalStream);

			if (this.Font != null)
			{
				// The widget's DR gets a fresh Font dictionary that holds only this font, so any
				// font entries it had before are replaced.
				PdfCosDictionary document = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
				if (document == null)
				{
					document = new PdfCosDictionary();
					this.AnnotationDictionary[PdfNames.DR] = document;
				}

				PdfCosDictionary dictionary = new PdfCosDictionary();
				document[PdfNames.Font] = dictionary;

				dictionary[this.Font.ResourceName] = this.Font.FontDictionary;
				string fontColor = this.GetDefaultAppearance(this.Font, this.TextColor);

				this.AnnotationDictionary[PdfNames.DA] = new PdfCosString(fontColor);

				PdfCosDictionary appearanceResources = this.appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
				if (appearanceResources == null)
				{
					appearanceResources = new PdfCosDictionary();
					this.appearance.ContentStreamContainer[PdfNames.Resources] = appearanceResources;
				}

				PdfCosDictionary fonts = appearanceResources[PdfNames.Font] as PdfCosDictionary;
				if (fonts == null)
				{
					fonts = new PdfCosDictionary();
					appearanceResources[PdfNames.Font] = fonts;
				}

				fonts[this.Font.ResourceName] = this.Font.FontDictionary;

				PdfCosArray procSet = new PdfCosArray();
				procSet.Add(PdfNames.PDF);
				procSet.Add(PdfNames.Text);
				procSet.Add(PdfNames.ImageC);
				procSet.Add(PdfNames.ImageB);
				procSet.Add(PdfNames.ImageI);
				appearanceResources[PdfNames.ProcSet] = procSet;

				// Each line advances 1.2 times the font size. A 10 pt font gives 12 pt per line.
				double lineHeight = 1.2f; // default line height = 1.2

				double fontHeight = this.Font.Size * lineHeight;
				// The first baseline sits one font size below the top margin. If the box is
				// shorter than that, the baseline is pinned at 1.
				double yPos = height - cropBoxMargins[3] - this.Font.Size;

				if (yPos < 0)
				{
					yPos = 1;
				}

				// This is the number of whole lines that fit. With a height of 100, bottom and top
				// margins of 1, and a 10 pt font, (100 - 1 - 1) / 12 truncates to 8.
				int maxCount = (int)((height - cropBoxMargins[1] - cropBoxMargins[3]) / fontHeight);
				int startIndex = 0;
				int lastIndex = this.ListBoxField.Items.Count - 1;
				// When not all items fit, the window is scrolled so the selected item is the last
				// visible row. With 20 items, 8 rows and SelectedIndex 12, items 5 to 12 are
				// drawn. SelectedIndex 3, or no selection, draws items 0 to 7.
				if (maxCount < this.ListBoxField.Items.Count) // scroll
				{
					if (this.ListBoxField.SelectedIndex != -1)
					{
						if (this.ListBoxField.SelectedIndex >= maxCount)
						{
							lastIndex = this.ListBoxField.SelectedIndex;
							startIndex = lastIndex - maxCount + 1;
						}
						else
						{
							lastIndex = maxCount - 1;
						}
					}
					else
					{
						lastIndex = maxCount - 1;
					}
				}

				// The item text is wrapped in a marked-content block tagged Tx, the tag used for a
				// form field's variable text.
				PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\n");

				// If SelectedIndexes is null, the single SelectedIndex is highlighted instead, if
				// there is one.
				int[] selectedOptions = this.ListBoxField.SelectedIndexes;
				if (selectedOptions == null)
				{
					if (this.ListBoxField.SelectedIndex != -1)
					{
						selectedOptions = new[] { this.ListBoxField.SelectedIndex };
					}
				}

				if (selectedOptions != null)
				{
					for (int i = 0; i < selectedOptions.Length; i++)
					{
						int curIndex = selectedOptions[i] - startIndex;
						// Each row's highlight is placed relative to the scrolled window. With a
						// height of 100, a top margin of 1 and 12 pt lines, window row 0 starts at
						// 100 - 2 - 12 = 86, and row 1 starts at 74. Rows outside the window fall
						// outside the clip.
						double curYPos = height - cropBoxMargins[3] * 2 - fontHeight - curIndex * fontHeight;
						PdfBrush highlightBrush = new PdfBrush(new PdfRgbColor(0, 0, 224));
						this.appearance.Graphics.DrawRectangle(highlightBrush, 0, curYPos, width, fontHeight);
					}
				}

				PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "BT\n");

				string opiColor = this.GetDefaultAppearance(this.Font, this.TextColor);
				PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, opiColor);
				PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "\n");

				double nextYPos = yPos;
				// The first line starts at least 2 units in, or at twice the left margin if that
				// is larger.
				double nextXPos = Math.Max(cropBoxMargins[0] * 2, 2);

				for (int i = startIndex; i <= lastIndex; i++)
				{
					PdfTokenWriter.WriteNumbers(this.appearance.Graphics.ContentStream.InternalStream, new[] { nextXPos, nextYPos });
					PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "Td\n");
					byte[] itemTokenData = this.Font.EncodeText(this.ListBoxField.Items[i].Name, false);
					this.appearance.Graphics.ContentStream.InternalStream.Write(itemTokenData, 0, itemTokenData.Length);
					PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, " Tj\n");
					nextXPos = 0;
					// After BT, the first Td places the baseline at an absolute position. Each
					// later Td is relative, so it moves 0 across and one line height down.
					nextYPos = -this.Font.Size * lineHeight;
				}

				PdfTokenWriter.Write(this.appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
				this.appearance.Graphics.CompressAndClose();
			}
		}
	}
}
