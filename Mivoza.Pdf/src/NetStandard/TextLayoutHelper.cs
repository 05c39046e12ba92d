/*
 * Text layout helpers for drawing strings. They pick a numeric script class from a string's
 * character codes, choose a text rendering mode from a pen and brush, and shift a drawing origin
 * for alignment along a rotation. They also split text into lines that fit a width and keep only
 * the lines that fit a height, reporting where the first baseline falls.
 */
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    internal class TextLayoutHelper
    {
        internal static int DetectScript(string text)
        {
            // Returns 0 when every character is at most 255, and 1 once any character above 255
            // appears. A character in 0x3400 to 0x9FFF sets 3. A character in 0x1100 to 0x11FF,
            // 0x3130 to 0x318F or 0xAC00 to 0xD7A3 returns 2 at once, and one in 0x3040 to 0x30FF
            // returns 4 at once. So the first such character in the string decides the result, and
            // it overrides an earlier 3.
            int script = 0;

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > 255 && script == 0)
                {
                    script = 1;
                }

                if ((text[i] >= 0x1100 && text[i] <= 0x11FF) || (text[i] >= 0x3130 && text[i] <= 0x318F) || (text[i] >= 0xAC00 && text[i] <= 0xD7A3))
                {
                    script = 2;

                    break;
                }

                if (text[i] >= 0x3400 && text[i] <= 0x9FFF)
                {
                    script = 3;
                }

                if (text[i] >= 0x3040 && text[i] <= 0x30FF)
                {
                    script = 4;

                    break;
                }
            }

            return script;
        }

        internal static int GetTextRenderingMode(PdfPen pen, PdfBrush brush)
        {
            // These are PDF text rendering modes: 2 fills and strokes when both pen and brush have
            // colors, 1 only strokes, 0 only fills, and 3 draws nothing visible.
            int mode = 3;

            if (!(pen == null || pen.Color == null || brush == null || brush.Color == null))
            {
                mode = 2;
            }
            else if (!(pen == null || pen.Color == null))
            {
                mode = 1;
            }
            else if (!(brush == null || brush.Color == null))
            {
                mode = 0;
            }

            return mode;
        }

        internal static void AlignTextOrigin(string text, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
        {
            TextLayoutHelper.AlignTextOrigin(font.GetTextWidth(text), font, horizontalAlign, verticalAlign, ref x, ref y, angle);
        }

        internal static void AlignTextOrigin(double textWidth, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
        {
            double offsetX = 0;
            double offsetY = 0;

            // Top shifts by the full ascent, Middle by half of it, and Bottom by nothing; Left,
            // Center and Right shift x by 0, half the width and the full width respectively.
            if (verticalAlign == PdfStringVerticalAlign.Top)
            {
                offsetY = font.Ascent;
            }

            if (verticalAlign == PdfStringVerticalAlign.Middle)
            {
                offsetY = font.Ascent / 2;
            }

            if (verticalAlign == PdfStringVerticalAlign.Bottom)
            {
                offsetY = 0;
            }

            if (horizontalAlign == PdfStringHorizontalAlign.Left)
            {
                offsetX = 0;
            }

            if (horizontalAlign == PdfStringHorizontalAlign.Center)
            {
                offsetX = textWidth / 2;
            }

            if (horizontalAlign == PdfStringHorizontalAlign.Right)
            {
                offsetX = textWidth;
            }

            TextLayoutHelper.ApplyRotatedOffset(ref x, ref y, offsetX, offsetY, angle);
        }

        internal static void ApplyRotatedOffset(ref double x, ref double y, double offsetX, double offsetY, double angle)
        {
            // Example: origin (100,50) with offsets 40 and 10 gives shifted point (60,60), which
            // RotatePoint turns about the original origin by the angle before writing the result
            // back to x and y.
            double shiftedX = x - offsetX;
            double shiftedY = y + offsetY;

            ContentStreamWriter.RotatePoint(x, y, shiftedX, shiftedY, angle, out x, out y);
        }

        internal static List<string> BreakLines(string text, PdfFont font, PdfStringLayoutOptions layout)
        {
            List<string> lines = new List<string>();

            int length = 0;

            System.Text.StringBuilder builder = new StringBuilder(text);
            // Tabs become single spaces before measuring.
            builder.Replace("\t", " ");
            string remaining = builder.ToString();

            while (true)
            {
                double width = layout.Width;

                // The font reports how many leading characters fit in the width, with 0.01 of
                // slack; a negative count is used as its absolute value.
                length = font.GetFittedTextLength(remaining, width + 0.01f, layout);

                if (length == 0)
                {
                    // A count of zero ends the loop, and whatever text is left is not added.
                    break;
                }

                if (length < 0)
                {
                    length = -length;
                }

                string line = remaining.Substring(0, length);

                lines.Add(line);

                if (length == remaining.Length)
                {
                    break;
                }
                else
                {
                    remaining = remaining.Substring(length);
                }
            }

            return lines;
        }

        /// <summary>
        /// Keeps the lines that fit in layout.Height for the vertical alignment; a height of zero
        /// or less keeps every line. firstBaseline stays NaN when no alignment branch sets it, for
        /// example when Bottom is used with no lines.
        /// </summary>
        internal static List<string> FitLinesToHeight(List<string> lines, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout, out double firstBaseline)
        {
            firstBaseline = double.NaN;

            double lineHeight = appearance.Font.LineSpacing;
            bool unbounded = layout.Height <= 0;
            List<string> result = new List<string>();

            if (layout.VerticalAlign == PdfStringVerticalAlign.Top)
            {
                firstBaseline = appearance.Font.Ascent;

                double usedHeight = 0;

                // The first two lines cost plain LineSpacing, and the adjustment applies from the
                // third. Example: spacing 12, adjustment 2 and height 40 keep three lines at 12,
                // 24 and 38, and the fourth would reach 52, so it is dropped.
                for (int i = 0; i < lines.Count; i++)
                {
                    if (unbounded)
                    {
                        result.Add(lines[i]);
                    }
                    else if (usedHeight + lineHeight - layout.Height > 0.001)
                    {
                        // Setting i to Count ends the loop.
                        i = lines.Count;
                    }
                    else
                    {
                        result.Add(lines[i]);
                        usedHeight += lineHeight;

                        if (i > 0)
                        {
                            lineHeight = appearance.Font.LineSpacing + layout.LineSpacingAdjustment;
                        }
                    }
                }
            }

            if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                // The block is centred: its height is one ascent plus (n - 1) spaced lines.
                // Example: height 40, ascent 10, spacing 12 and two lines give 22 and a start of
                // 9, so the first baseline is 19 and both lines fit.
                double textHeight = appearance.Font.Ascent + (lines.Count - 1) * (lineHeight + layout.LineSpacingAdjustment);
                double position = (layout.Height - textHeight) / 2;
                double step = lineHeight;

                for (int i = 0; i < lines.Count; i++)
                {
                    if (i == 0)
                    {
                        step = appearance.Font.Ascent;
                    }
                    else
                    {
                        step = lineHeight;
                    }

                    if (unbounded)
                    {
                        if (double.IsNaN(firstBaseline))
                        {
                            firstBaseline = position + appearance.Font.Ascent;
                        }

                        result.Add(lines[i]);
                    }
                    else
                    {
                        // A line is taken only when position plus lineHeight exceeds the ascent;
                        // position still advances for lines that are skipped.
                        if (position + lineHeight > appearance.Font.Ascent)
                        {
                            if (double.IsNaN(firstBaseline))
                            {
                                firstBaseline = position + appearance.Font.Ascent;
                            }
                            // Stops at the first line whose step would pass the box height.
                            if (position + step > layout.Height)
                            {
                                i = lines.Count;

                                continue;
                            }

                            result.Add(lines[i]);
                        }

                        position += step;

                        if (i > 0)
                        {
                            lineHeight = appearance.Font.LineSpacing + layout.LineSpacingAdjustment;
                        }
                    }
                }
            }

            if (layout.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                // Lines are placed from the bottom up and inserted at the front to keep their
                // order. Example: height 30, ascent 10, spacing 12 and three lines keep the last
                // two, then stop with firstBaseline = 6 + 12 = 18.
                double bottom = layout.Height;

                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    if (unbounded)
                    {
                        if (i == 0)
                        {
                            firstBaseline = bottom;
                        }

                        result.Insert(0, lines[i]);
                        bottom -= lineHeight;

                        continue;
                    }

                    if (bottom - appearance.Font.Ascent > 0)
                    {
                        result.Insert(0, lines[i]);
                        bottom -= lineHeight;

                        if (i == 0)
                        {
                            firstBaseline = bottom + lineHeight;
                        }
                    }
                    else
                    {
                        // firstBaseline becomes the baseline of the topmost line that was kept.
                        firstBaseline = bottom + lineHeight;
                        i = -1;

                        continue;
                    }

                    if (i > 0)
                    {
                        lineHeight = appearance.Font.LineSpacing + layout.LineSpacingAdjustment;
                    }
                }
            }

            return result;
        }

        internal static int CountCharacter(string text, char character)
        {
            int count = 0;

            // A null string counts as zero.
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == character)
                    {
                        count++;
                    }
                }
            }

            return count;
        }
    }
}
