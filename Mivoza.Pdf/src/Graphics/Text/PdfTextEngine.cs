namespace Mivoza.Pdf.Graphics.Text
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Mivoza.Pdf.NetStandard;

    /// <summary>
    /// Represents the Pdf text layout engine.
    /// </summary>
    public class PdfTextEngine
    {
        internal PdfTextEngine()
        {
        }

        /// <summary>
        /// Gets the layout information about the string with the string width and height.
        /// </summary>
        /// <param name="s">String to measure.</param>
        /// <param name="font"><see cref="PdfFont"/> that will be used to measure string width and height.</param>
        /// <returns><see cref="PdfSize"/> containing width and height of the string.</returns>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>font</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>s</i> argument is null.
        /// </exception>
        public static PdfSize MeasureString(string s, PdfFont font)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            // The height is the font height, so it is one line tall whatever the string holds,
            // line breaks included.
            PdfSize measuredSize = new PdfSize();
            measuredSize.Width = font.GetTextWidth(s);
            measuredSize.Height = font.LineSpacing;
            return measuredSize;
        }

        /// <summary>
        /// Wraps the string according to the specified maximum rectangle width and returns a collection of <see cref="PdfTextLine"/>
        /// objects contained the separate wrapped lines of the string.
        /// </summary>
        /// <param name="s">String to wrap.</param>
        /// <param name="font"><see cref="PdfFont"/> that will be used to measure and wrap the string.</param>
        /// <param name="width">Maximum rectangle width.</param>
        /// <returns><see cref="PdfTextLineCollection"/> collection of <see cref="PdfTextLine"/> objects containing separate wrapped lines.</returns>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>font</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>s</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentOutOfRangeException">
        /// Thrown when the <i>width</i> argument is less or equal to 0.
        /// </exception>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width)
        {
            return WrapString(s, font, width, false);
        }

        /// <summary>
        /// Wraps the string according to the specified maximum rectangle width and returns a collection of <see cref="PdfTextLine"/>
        /// objects contained the separate wrapped lines of the string.
        /// </summary>
        /// <param name="s">String to wrap.</param>
        /// <param name="font"><see cref="PdfFont"/> that will be used to measure and wrap the string.</param>
        /// <param name="width">Maximum rectangle width.</param>
        /// <param name="forceLongWordsWrap">
        /// true to specify that the long words in string can be forcibly wrapped to the new line if they do not fit into the line;
        /// otherwise, false.
        /// </param>
        /// <returns><see cref="PdfTextLineCollection"/> collection of <see cref="PdfTextLine"/> objects containing separate wrapped lines.</returns>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>font</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>s</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentOutOfRangeException">
        /// Thrown when the <i>width</i> argument is less or equal to 0.
        /// </exception>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            if (width <= 0.0)
            {
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
            }

            List<PdfTextLine> linesList = new List<PdfTextLine>();

            // determine text lines
            PdfStringLayoutOptions stringFormat = new PdfStringLayoutOptions();
            stringFormat.Width = width;
            stringFormat.ForceLongWordsWrap = forceLongWordsWrap;

            // The helper splits on the layout width; with forceLongWordsWrap false, a word wider
            // than the width may be left on a line that is wider than the width.
            List<string> linesArray = TextLayoutHelper.BreakLines(s, font, stringFormat);

            for (int i = 0; i < linesArray.Count; i++)
            {
                // Trailing spaces, tabs and line breaks are removed before measuring, so each
                // line's width covers only its visible text; the line text is trimmed the same
                // way.
                string text = linesArray[i].TrimEnd( ' ', '\r', '\n', '\t');

                // Every rectangle starts at 0,0 and has the font height, so the lines carry no
                // vertical offset and callers have to stack them.
                PdfTextLine textLine = new PdfTextLine(text, new PdfVisualRectangle(0.0, 0.0, font.GetTextWidth(text), font.LineSpacing));
                linesList.Add(textLine);
            }

            return new PdfTextLineCollection(linesList);
        }

        /// <summary>
        /// Returns the height of the text block calculated by wrapping the string within the rectangle with maximum specified width.
        /// </summary>
        /// <param name="s">String to measure.</param>
        /// <param name="font"><see cref="PdfFont"/> that will be used to measure and wrap string.</param>
        /// <param name="width">Maximum rectangle width.</param>
        /// <returns>Height of the wrapped text block.</returns>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>font</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>s</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentOutOfRangeException">
        /// Thrown when the <i>width</i> argument is less or equal to 0.
        /// </exception>
        public static double GetStringHeight(string s, PdfFont font, double width)
        {
            return GetStringHeight(s, font, width, false);
        }

        /// <summary>
        /// Returns the height of the text block calculated by wrapping the string within the rectangle with maximum specified width.
        /// </summary>
        /// <param name="s">String to measure.</param>
        /// <param name="font"><see cref="PdfFont"/> that will be used to measure and wrap string.</param>
        /// <param name="width">Maximum rectangle width.</param>
        /// <param name="forceLongWordsWrap">
        /// true to specify that the long words in string can be forcibly wrapped to the new line if they do not fit into the line;
        /// otherwise, false.
        /// </param>
        /// <returns>Height of the wrapped text block.</returns>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>font</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>s</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentOutOfRangeException">
        /// Thrown when the <i>width</i> argument is less or equal to 0.
        /// </exception>
        public static double GetStringHeight(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            PdfTextLineCollection layoutInfo = WrapString(s, font, width, forceLongWordsWrap);
            // The height is the line count times the font height, e.g. 3 lines at height 12 give
            // 36; an empty line list gives 0.
            return (layoutInfo.Count * font.LineSpacing);
        }

        /// <summary>
        /// Returns the string which can fit into the rectangle with specified maximum width and height.
        /// </summary>
        /// <param name="s">String to layout.</param>
        /// <param name="font"><see cref="PdfFont"/> used to display string.</param>
        /// <param name="width">Maximum rectangle width.</param>
        /// <param name="height">Maximum rectangle height.</param>
        /// <returns>String which can fit into the specified rectangle.</returns>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>font</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>s</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentOutOfRangeException">
        /// Thrown when the <i>width</i> argument is less or equal to 0.
        /// </exception>
        public static string GetStringInBox(string s, PdfFont font, double width, double height)
        {
            return GetStringInBox(s, font, width, height, false);
        }

        /// <summary>
        /// Returns the string which can fit into the rectangle with specified maximum width and height.
        /// </summary>
        /// <param name="s">String to layout.</param>
        /// <param name="font"><see cref="PdfFont"/> used to display string.</param>
        /// <param name="width">Maximum rectangle width.</param>
        /// <param name="height">Maximum rectangle height.</param>
        /// <param name="forceLongWordsWrap">
        /// true to specify that the long words in string can be forcibly wrapped to the new line if they do not fit into the line;
        /// otherwise, false.
        /// </param>
        /// <returns>String which can fit into the specified rectangle.</returns>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>font</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentNullException">
        /// Thrown when the <i>s</i> argument is null.
        /// </exception>
        /// <exception cref="T:ArgumentOutOfRangeException">
        /// Thrown when the <i>width</i> argument is less or equal to 0.
        /// </exception>
        public static string GetStringInBox(string s, PdfFont font, double width, double height, bool forceLongWordsWrap)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            if (width <= 0.0)
            {
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
            }

            // determine text lines
            PdfStringLayoutOptions stringFormat = new PdfStringLayoutOptions();
            stringFormat.Width = width;
            stringFormat.ForceLongWordsWrap = forceLongWordsWrap;

            List<string> linesArray = TextLayoutHelper.BreakLines(s, font, stringFormat);
            // Only whole lines are kept: with a height of 40 and a font height of 12, 40 / 12 =
            // 3.33 is truncated to 3 lines. A height below one font height, or a negative height,
            // keeps none and returns an empty string, since the loop does not run for a count of 0
            // or less.
            int count = Math.Min((int)(height / font.LineSpacing), linesArray.Count);
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < count; i++)
            {
                // Lines are appended untrimmed, so any separators the split kept stay in the
                // result; unlike WrapString, nothing is removed here.
                sb.Append(linesArray[i]);
            }

            return sb.ToString();
        }
    }
}
