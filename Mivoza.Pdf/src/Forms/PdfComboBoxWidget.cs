/*
 * Builds the normal appearance stream of a combo box widget, which shows the text of the owning
 * field's selected item. RebuildAppearance sizes the appearance to the widget rectangle, swapping
 * width and height for quarter-turn rotations, then draws the background and border and clips to
 * the area inside the border. When a font is set and an item is selected, it registers the font in
 * the widget's default resources and default appearance string, picks the font to draw with, adds
 * that font to the appearance resources and writes a single line of text. ExitForm gives the
 * owning field as a combo box field.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a PDF combo box widget.
    /// </summary>
    public class PdfComboBoxWidget : PdfFieldWidget
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfComboBoxWidget"/> class.
        /// </summary>
        public PdfComboBoxWidget() : base()
        {
        }

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="widgetDictionary"></param>
        internal PdfComboBoxWidget(PdfCosDictionary widgetDictionary) : base(widgetDictionary)
        {
        }

        /// <summary>
        /// The owning field cast with as, so this is null when Field is not a PdfComboBoxField.
        /// </summary>
        internal PdfComboBoxField ExitForm
        {
            get
            {
                return Field as PdfComboBoxField;
            }
        }

        internal override void RebuildAppearance()
        {
            // A rectangle with zero area produces no new appearance, so any existing normal
            // appearance is left untouched.
            if (Rectangle.IsZeroArea)
            {
                return;
            }

            PdfStandardRectangle rectangle = Rectangle;

            double width = rectangle.Width;
            double height = rectangle.Height;

            int rotation = Rotation;
            // Quarter turns swap the box size. For example, a 100 x 20 widget rotated 90 is drawn
            // into a 20 x 100 box. The rotation matrix then turns it back onto the page. Any other
            // value, including 180, keeps the size.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    {
                        double temp = width;
                        width = height;
                        height = temp;
                        break;
                    }
            }

            // A fresh appearance replaces the previous one on every rebuild, so nothing from an
            // earlier rebuild is kept.
            NormalAppearance = new PdfAnnotationAppearance(width, height);
            NormalAppearance.Graphics.ClearContent();

            PdfCosArray matrix = CreateRotationMatrix();

            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            DrawBackground(appearance);

            double[] factor = DrawBorder(appearance, false);

            // Insets the rectangle by the four values DrawBorder returned. The first two give the
            // origin, and the third and fourth are also taken off the width and height. The clip
            // that follows keeps the text from painting over the border.
            ContentStreamWriter.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, factor[0], factor[1], width - factor[0] - factor[2], height - factor[1] - factor[3], 0.0);
            ContentStreamWriter.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);

            // With no font or no selection (-1), the appearance keeps only its background and
            // border.
            if (Font == null || ExitForm.SelectedIndex == -1)
            {
                return;
            }

            PdfCosDictionary defaultResources = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
            if (defaultResources == null)
            {
                defaultResources = new PdfCosDictionary();
                AnnotationDictionary[PdfNames.DR] = defaultResources;
            }

            // A new font dictionary replaces any existing /Font entry in /DR, so it ends up
            // holding only this widget's font.
            PdfCosDictionary defaultFonts = new PdfCosDictionary();
            defaultResources[PdfNames.Font] = defaultFonts;

            defaultFonts[Font.ResourceName] = Font.FontDictionary;

            string text = GetDefaultAppearance(Font, TextColor);

            AnnotationDictionary[PdfNames.DA] = new PdfCosString(text);

            string selectedText = ExitForm.SelectedItem.Name;

            // If appearanceFont is set, it is used and the selected text's characters are marked
            // in it. Otherwise Font is used, and a TrueType Font is swapped for its CloneDrive
            // copy, with the characters marked, when the text needs it.
            PdfFont font = appearanceFont;

            if (font == null)
            {
                font = Font;
                PdfTrueTypeFont trueTypeFont = font as PdfTrueTypeFont;
                if (trueTypeFont != null)
                {
                    bool hasWideChars = false;
                    for (int i = 0; i < selectedText.Length; i++)
                    {
                        // Any character above U+00FF, such as U+03A9, counts as wide and forces
                        // the cloned font.
                        if (selectedText[i] > '\u00ff')
                        {
                            hasWideChars = true;
                            break;
                        }
                    }

                    if (hasWideChars || !trueTypeFont.FontEncoding.SortTextFile(selectedText))
                    {
                        font = trueTypeFont.CloneDrive();
                        font.MarkUsedCharacters(selectedText);
                    }
                }
            }
            else
            {
                font.MarkUsedCharacters(selectedText);
            }

            PdfCosDictionary resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            fonts[font.ResourceName] = font.FontDictionary;

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            procSet.Add(PdfNames.Text);
            procSet.Add(PdfNames.ImageC);
            procSet.Add(PdfNames.ImageB);
            procSet.Add(PdfNames.ImageI);

            resources[PdfNames.ProcSet] = procSet;


            PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

            string text2 = GetDefaultAppearance(font, TextColor);

            // A size of 0 would write a zero size into the operators. The size is set to 10 just
            // long enough to build the string, then restored to 0 so the font object keeps its own
            // size.
            if (font.Size == 0.0)
            {
                font.Size = 10.0;
                text2 = GetDefaultAppearance(font, TextColor);
                font.Size = 0.0;
            }

            PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, text2);
            PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "\n");

            // Centres the text vertically. For example, a height of 20 and an ascent of 7 give
            // 6.5. An ascent larger than the height falls back to 1.
            double offsetY = (height - font.Ascent) / 2.0;

            if (offsetY < 0.0)
            {
                offsetY = 1.0;
            }

            // The left inset is twice the left border value, but never under 2. For example, a
            // border of 1.5 gives 3, and a border of 0.5 gives 2.
            double offsetX = Math.Max(factor[0] * 2.0, 2.0);

            PdfTokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, new double[2]
            {
                offsetX,
                offsetY
            });

            PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "Td\n");

            // These bytes are written as they are, straight before Tj, so they must form the whole
            // string operand.
            byte[] array = font.EncodeText(selectedText, false);

            appearance.Graphics.ContentStream.InternalStream.Write(array, 0, array.Length);

            PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, " Tj\n");
            PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");

            // Finishes the content stream once the marked-content block opened by /Tx BMC has been
            // closed by EMC.
            appearance.Graphics.CompressAndClose();
        }
    }
}
