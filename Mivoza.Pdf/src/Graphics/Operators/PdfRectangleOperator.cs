/*
 * Holds the corner and size of an re operator, which appends a closed rectangle subpath, and
 * writes x, y, width and height before the token.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfRectangleOperator : PdfContentStreamOperator 
    {
        #region Private fields

        /// <summary>
        /// (x, y) is one corner. Nothing checks the sign of width or height, so a negative value
        /// extends from that corner in the opposite direction.
        /// </summary>
        double _x;
        double _y;
        double _width;
        double _height;

        #endregion

        public PdfRectangleOperator()
            :
            base(PdfContentStreamOperatorType.Rectangle)
        {
        }

        public PdfRectangleOperator(double x, double y, double width, double height)
            :
            base(PdfContentStreamOperatorType.Rectangle)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        #region Properties

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            // For x 10, y 20, width 100 and height 50, the corners are (10, 20) and (110, 70).
            PdfTokenWriter.WriteNumbers(stream, new double[] { _x, _y, _width, _height });
            base.Write(stream);
        }        
    }
}
