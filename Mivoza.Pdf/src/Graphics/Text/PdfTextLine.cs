namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// Represents the single text line with the specific bounding rectangle.
    /// </summary>
    public class PdfTextLine
    {
        /// <summary>
        /// A text line stores the text and its bounding rectangle as given, and only code inside
        /// the library can change them after construction.
        /// </summary>
        private string _text;
        private PdfVisualRectangle _rectangle;

        internal PdfTextLine(string text, PdfVisualRectangle rectangle)
        {
            _text = text;
            _rectangle = rectangle;
        }

        /// <summary>
        /// Gets the text of the text line.
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }

            internal set
            {
                _text = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="PdfVisualRectangle"/> that represents bounding rectangle of the text line.
        /// </summary>
        public PdfVisualRectangle Rectangle
        {
            get
            {
                return _rectangle;
            }

            internal set
            {
                _rectangle = value;
            }
        }
    }
}
