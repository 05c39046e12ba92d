/*
 * Builds the normal appearance stream of a text box form field widget. RebuildAppearance sizes the
 * stream to the widget rectangle, swapping width and height for quarter-turn rotations, and draws
 * the background and border. It clips to the area inside the border and, for comb fields, may draw
 * cell dividers. It then registers the font in the widget's default resources and in the stream's
 * resources, picks or clones the font, and auto-sizes it when the field font size is 0. Finally it
 * writes a /Tx marked-content text object with one Td and Tj per line, or per character for comb
 * fields. Align reads the Q entry, inherited through the Parent chain, and setting it rebuilds the
 * appearance.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a visual representation of PDF text box field.
    /// </summary>
    public class PdfTextBoxWidget : PdfFieldWidget
    {
        /// <summary>
        /// Initializes new instance of <see cref="PdfTextBoxWidget"/> class.
        /// </summary>
        public PdfTextBoxWidget()
        {
        }

        internal PdfTextBoxWidget(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Null when the widget's field is not a text box field.
        /// </summary>
        internal PdfTextBoxField TextBoxField => Field as PdfTextBoxField;

        /// <summary>
        /// Gets and stets the text alignment of the widget.
        /// </summary>
        public PdfStringHorizontalAlign Align
        {
            get
            {
                // Q is looked up on the widget first, then on each ancestor through the Parent
                // links until one has it; -1 marks a missing entry.
                PdfCosDictionary parent = AnnotationDictionary[PdfNames.Parent] as PdfCosDictionary;
                int align = AnnotationDictionary.GetKeyValueAsInt(PdfNames.Q, -1);

                while ((-1 == align) &&
                    (null != parent))
                {
                    align = parent.GetKeyValueAsInt(PdfNames.Q, -1);
                    parent = parent[PdfNames.Parent] as PdfCosDictionary;
                }

                // With no Q at any level the alignment is 0.
                if (-1 == align)
                {
                    align = 0;
                }

                return (PdfStringHorizontalAlign)align;
            }

            set
            {
                // Q is written only on the widget dictionary and only when it differs from the
                // effective, possibly inherited, value, so setting the same value does not
                // rebuild.
                if (value != Align)
                {
                    AnnotationDictionary[PdfNames.Q] = new PdfCosNumber((int)value);
                    RebuildAppearance();
                }
            }
        }

        internal override void RebuildAppearance()
        {
            // A zero-area widget keeps its existing appearance; nothing is rebuilt.
            if (Rectangle.IsZeroArea)
            {
                return;
            }

            PdfStandardRectangle rectangle = Rectangle;
            int rotation = Rotation;

            double width = rectangle.Width;
            double height = rectangle.Height;

            // For quarter-turn rotations width and height are swapped: a 100x20 rectangle rotated
            // by 90 gives a 20 wide, 100 high appearance.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    double temp = width;
                    width = height;
                    height = temp;
                    break;
            }

            // Each rebuild starts from a new appearance with empty content.
            NormalAppearance = new PdfAnnotationAppearance(width, height);
            NormalAppearance.Graphics.ClearContent();

            // The matrix from CreateRotationMatrix is stored on the appearance stream so that its
            // content is mapped into the rotated widget rectangle.
            PdfCosArray matrix = CreateRotationMatrix();

            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;

            DrawBackground(appearance);

            // padding holds the border insets returned by DrawBorder; indexes 0 and 2 are
            // subtracted from the width, and 1 and 3 from the height.
            double[] padding = DrawBorder(appearance, false);

            // Clipping to the rectangle inside the border keeps the text drawn below from painting
            // over the border.
            Mivoza.Pdf.NetStandard.ContentStreamWriter.DrawRectangle(appearance.Graphics.ContentStream.InternalStream, padding[0], padding[1],
                width - padding[0] - padding[2], height - padding[1] - padding[3], 0);
            Mivoza.Pdf.NetStandard.ContentStreamWriter.ClipNonZero(appearance.Graphics.ContentStream.InternalStream);

            double cellWidth = 0;

            if (TextBoxField.Comb)
            {
                // Comb fields split the width evenly into MaxLength cells: width 100 and MaxLength
                // 5 give cells of 20.
                cellWidth = width / TextBoxField.MaxLength;

                // Dividers are drawn only when the field dictionary has an /XFld entry and there
                // is a left border inset; with five cells of 20 the lines go at 20, 40, 60 and 80.
                if ((TextBoxField.FieldDictionary["/XFld"] != null) && (padding[0] > 0))
                {
                    PdfPen pen = new PdfPen(BorderColor, 1);

                    for (int i = 1; i < TextBoxField.MaxLength; ++i)
                    {
                        appearance.Graphics.DrawLine(pen, i * cellWidth, 0, i * cellWidth, height);
                    }
                }
            }

            // Without a font only the background, border and dividers are written.
            if (null == Font)
            {
                return;
            }

            PdfCosDictionary defaultResources = AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
            if (null == defaultResources)
            {
                defaultResources = new PdfCosDictionary();
                AnnotationDictionary[PdfNames.DR] = defaultResources;
            }

            // The font resources in the default resources are replaced by a dictionary holding
            // only the current Font.
            PdfCosDictionary fontResources = new PdfCosDictionary();

            defaultResources[PdfNames.Font] = fontResources;

            fontResources[Font.ResourceName] = Font.FontDictionary;

            // DA is built from the field's Font, not from any clone chosen below.
            string defaultAppearance = GetDefaultAppearance(Font, TextColor);

            AnnotationDictionary[PdfNames.DA] = new PdfCosString(defaultAppearance);

            string text = TextBoxField.Text ?? "";

            PdfFont font = appearanceFont ?? Font;

            // When an appearance font is set it is used as is; otherwise a TrueType Font is cloned
            // if the text has a character above 255 or SortTextFile returns false.
            if (appearanceFont == null)
            {
                PdfTrueTypeFont trueTypeFont = Font as PdfTrueTypeFont;
                if (trueTypeFont != null)
                {
                    bool isUnicodeText = false;

                    for (int startIndex = 0; startIndex < text.Length; startIndex++)
                    {
                        if (text[startIndex] > 255)
                        {
                            isUnicodeText = true;
                            break;
                        }
                    }

                    // The clone is also used when the font reports it cannot show the text, so the
                    // shared Font is not altered by MarkUsedCharacters.
                    if (isUnicodeText || !trueTypeFont.FontEncoding.SortTextFile(text))
                    {
                        font = trueTypeFont.CloneDrive();
                        font.MarkUsedCharacters(text);
                    }
                }
            }
            else
            {
                font.MarkUsedCharacters(text);
            }

            // The stream's resource and font dictionaries are created on demand, and they receive
            // the font actually used for drawing.
            PdfCosDictionary annotResources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (null == annotResources)
            {
                annotResources = new PdfCosDictionary();
                appearance.ContentStreamContainer[PdfNames.Resources] = annotResources;
            }

            PdfCosDictionary fonts = annotResources[PdfNames.Font] as PdfCosDictionary;
            if (null == fonts)
            {
                fonts = new PdfCosDictionary();
                annotResources[PdfNames.Font] = fonts;
            }

            fonts[font.ResourceName] = font.FontDictionary;

            // ProcSet is replaced on every rebuild with the same fixed list.
            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            procSet.Add(PdfNames.Text);
            procSet.Add(PdfNames.ImageC);
            procSet.Add(PdfNames.ImageB);
            procSet.Add(PdfNames.ImageI);

            annotResources[PdfNames.ProcSet] = procSet;

            // Opens the /Tx marked content and a text object with fill rendering and zero
            // character spacing; the matching ET and EMC are written at the end.
            Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream,
                "/Tx BMC\nBT\n0 Tr\n0 Tc\n");

            string fontOperator = GetDefaultAppearance(font, TextColor);

            // A size of 0 on the field font means auto size; the drawing font starts at 10, which
            // multiline fields and empty text keep.
            bool autoSize = Font.Size == 0.0;
            if (autoSize)
            {
                font.Size = 10;

                if (!TextBoxField.Multiline)
                {
                    if (text != "")
                    {
                        // The size is scaled so the text fills the width minus 4: text 50 wide at
                        // size 10 in a width of 104 gives scale 2 and size 20, with a floor of 4.
                        double textWidth = font.GetTextWidth(text);
                        double scale = (width - 4) / textWidth;

                        font.Size = font.Size * scale;

                        if (font.Size < 4)
                        {
                            font.Size = 4;
                        }

                        // Height of the font bounding box at this size; when it reaches the widget
                        // height, the size is cut so the box takes 80% of it. For example, a box
                        // 20 high in a widget 18 high takes size 20 down to 14.4.
                        double fontHeight = (font.Metrics.BoundingBox.URY - font.Metrics.BoundingBox.LLY) * font.Size /
                                       1000.0;

                        if (fontHeight >= height)
                        {
                            font.Size = font.Size * (0.8 * height) / fontHeight;
                        }
                    }
                }

                fontOperator = GetDefaultAppearance(font, TextColor);
            }

            Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, fontOperator);
            Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "\n");

            // True when the form's dictionary has an XFA entry; it changes the first baseline for
            // multiline text.
            bool hasXfa = Field.Form == null ? false : Field.Form.CosDictionary[PdfNames.XFA] != null;

            List<string> lines = null;
            double initialLineOffset = 0;
            // Line spacing factor: each following line moves down by the size times 1.2.
            double lineHeight = 1.2F;

            if (TextBoxField.Multiline)
            {
                PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();

                if (Field.Form == null || Field.Form.FormFillOptions.PaddingForMultilineTextBoxFields)
                {
                    layoutOptions.Width = width - 4;
                }
                else
                {
                    layoutOptions.Width = width - 4;
                }

                // Lines are wrapped to the width minus 4, and words longer than that width are
                // broken.
                layoutOptions.ForceLongWordsWrap = true;

                lines = Mivoza.Pdf.NetStandard.TextLayoutHelper.BreakLines(text, font, layoutOptions);

                if (!hasXfa)
                {
                    // The first baseline sits below the top: height - 2 - size * 1.2 with padding
                    // (height 50 and size 10 give 36), height - size without it, and height - 1 -
                    // Ascent for XFA forms.
                    if (Field.Form == null || Field.Form.FormFillOptions.PaddingForMultilineTextBoxFields)
                    {
                        initialLineOffset = height - 2 - font.Size * lineHeight;
                    }
                    else
                    {
                        initialLineOffset = height - font.Size;
                    }
                }
                else
                {
                    initialLineOffset = height - 1 - font.Ascent;
                }
            }
            else
            {
                lines = new List<string>();
                lines.Add(text);

                // Single-line text is first centred using the ascent, then raised so the descent
                // fits above the bottom; if ascent plus descent exceed the height, the baseline is
                // placed proportionally.
                initialLineOffset = (height - font.Ascent) / 2;

                if (null != font.Metrics)
                {
                    // Metrics are in 1000ths and the descent is negative there, so it is negated.
                    // With height 10, descent 3 and an ascent of 9 in both values, the offset goes
                    // 0.5, then 3, then 10 * 3 / 12 = 2.5.
                    double descent = -font.Size * font.Metrics.Descent / 1000.0;
                    if (descent > initialLineOffset)
                    {
                        initialLineOffset = descent;
                        double ascent = font.Size * font.Metrics.Ascent / 1000.0;

                        if (ascent + descent > height)
                        {
                            initialLineOffset = height * descent / (ascent + descent);
                        }
                    }
                }
            }

            // A negative start, caused by text taller than the widget, is replaced by 1.
            if (initialLineOffset < 0)
            {
                initialLineOffset = 1;
            }

            double lineY = initialLineOffset;

            // lineX keeps padding[0] * 2 for alignment values the switch below does not handle.
            double lineX = padding[0] * 2;
            double previousX = 0;

            if (false == TextBoxField.Comb)
            {
                for (int i = 0; i < lines.Count; ++i)
                {
                    switch (Align)
                    {
                        case PdfStringHorizontalAlign.Left:
                        case PdfStringHorizontalAlign.Justified:
                            lineX = Math.Max(padding[0] * 2, 2);
                            break;
                        case PdfStringHorizontalAlign.Center:
                            lineX = (width - font.GetTextWidth(lines[i])) / 2;
                            break;
                        case PdfStringHorizontalAlign.Right:
                            lineX = width - (padding[2] + 2) - font.GetTextWidth(lines[i]);
                            break;
                    }

                    Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, lineX - previousX, lineY);
                    Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                    // Trailing carriage returns and line feeds are removed before encoding.
                    byte[] chars = font.EncodeText(lines[i].TrimEnd(new char[] { '\r', '\n' }), false);

                    appearance.Graphics.ContentStream.InternalStream.Write(chars, 0, chars.Length);
                    Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                    previousX = lineX;
                    lineY = -font.Size * lineHeight;
                }
            }
            else
            {
                int firstCell = 0;

                // Right alignment fills the last cells, starting at MaxLength minus the text
                // length; other alignments start at cell 0.
                switch (Align)
                {
                    case PdfStringHorizontalAlign.Left:
                        firstCell = 0;
                        break;
                    case PdfStringHorizontalAlign.Right:
                        firstCell = TextBoxField.MaxLength - text.Length;
                        break;
                }

                double previousPosition = 0;

                for (int n = 0; n < text.Length; ++n)
                {
                    string textInChar = TextBoxField.Text.Substring(n, 1);

                    double charWidth = font.GetTextWidth(textInChar);

                    // Each character is centred in its cell: with cells of 20, a character 6 wide
                    // and firstCell 2, the first character sits at 40 + 7 = 47.
                    double charDistance = (firstCell + n) * cellWidth + (cellWidth - charWidth) / 2;

                    // Td is relative, so only the distance from the previous character is written;
                    // the first move also carries the baseline, and later moves keep y at 0.
                    double dif = charDistance - previousPosition;

                    Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(appearance.Graphics.ContentStream.InternalStream, dif, lineY);
                    Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                    byte[] chars = font.EncodeText(text.Substring(n, 1), false);

                    appearance.Graphics.ContentStream.InternalStream.Write(chars, 0, chars.Length);
                    Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                    previousPosition = charDistance;
                    lineY = 0;
                }
            }

            // An auto-sized Font that was changed in place is set back to 0 so the next rebuild
            // auto-sizes again; a clone or appearance font keeps its computed size.
            if (autoSize)
            {
                if (Font == font)
                {
                    Font.Size = 0;
                }
            }

            Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");

            // Runs after ET and EMC have closed the text object and marked content, and finishes
            // the stream by compressing and closing it.
            appearance.Graphics.CompressAndClose();
        }
    }
}
