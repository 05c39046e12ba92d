using System;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a standard rectangle that is specified by pdf coordinates, width and height. Internally it is stored as array - [ llx, lly, urx, ury ].
    /// </summary>
    public class PdfStandardRectangle
    {
        private PdfCosArray rectangle;

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class with LLX = 0.0, LLY = 0.0, URX = 0.0, URY = 0.0.
        /// </summary>
        public PdfStandardRectangle()
        {
            // Four zero elements; the array is always expected to hold llx, lly, urx, ury in that
            // order.
            rectangle = new PdfCosArray(new double[4]);
        }

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class with specified LLX, LLY, URX, URY.
        /// </summary>
        /// <param name="llx">A new LLX component of the rectangle.</param>
        /// <param name="lly">A new LLY component of the rectangle.</param>
        /// <param name="urx">A new URX component of the rectangle.</param>
        /// <param name="ury">A new URY component of the rectangle.</param>
        public PdfStandardRectangle(double llx, double lly, double urx, double ury)
            : this(new[] { llx, lly, urx, ury })
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class with the specified points - LL and UR.
        /// </summary>
        /// <param name="ll">A point that represents lower left corner of the standard rectangle.</param>
        /// <param name="ur">A point that represents upper right corner of the standard rectangle.</param>
        public PdfStandardRectangle(PdfPoint ll, PdfPoint ur)
            : this()
        {
            // No normalization here, so corners given in the wrong order stay reversed.
            LL = ll;
            UR = ur;
        }

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class using an another PdfStandardRectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to copy from.</param>
        public PdfStandardRectangle(PdfStandardRectangle rectangle)
            : this()
        {
            if (rectangle == null)
            {
                throw new ArgumentNullException("rectangle");
            }

            LL = rectangle.LL;
            UR = rectangle.UR;
        }

        internal PdfStandardRectangle(PdfCosArray box)
        {
            // The corners are swapped in the given array itself, which is then kept, so the
            // caller's array is normalized as well as this rectangle.
            double[] values = box.ToDoubleArray();
            if (values[0] > values[2])
            {
                PdfCosObject temp = box[0];
                box[0] = box[2];
                box[2] = temp;
            }

            if (values[1] > values[3])
            {
                PdfCosObject temp = box[1];
                box[1] = box[3];
                box[3] = temp;
            }

            rectangle = box;
        }

        internal PdfStandardRectangle(double[] box)
        {
            // The caller's array is reordered in place: [10, 0, 0, 5] becomes [0, 0, 10, 5].
            if (box[0] > box[2])
            {
                double temp = box[0];
                box[0] = box[2];
                box[2] = temp;
            }

            if (box[1] > box[3])
            {
                double temp = box[1];
                box[1] = box[3];
                box[3] = temp;
            }

            rectangle = new PdfCosArray(box);
        }

        internal PdfCosArray MediaBoxArray
        {
            get
            {
                return rectangle;
            }
            set
            {
                rectangle = value;
            }
        }

        /// <summary>
        /// Gets the LLX i.e. lower left corner's x component.
        /// </summary>
        public double LLX
        {
            get
            {
                return rectangle.GetElementAsNumber(0);
            }
            internal set
            {
                rectangle[0] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the LLY i.e. lower left corner's y component.
        /// </summary>
        public double LLY
        {
            get
            {
                return rectangle.GetElementAsNumber(1);
            }
            internal set
            {
                rectangle[1] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the lower left corner of the rectangle.
        /// </summary>
        public PdfPoint LL
        {
            get
            {
                return new PdfPoint(rectangle.GetElementAsNumber(0), rectangle.GetElementAsNumber(1));
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("LL");
                }

                rectangle[0] = new PdfCosNumber(value.X);
                rectangle[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets the URX i.e. upper right corner's x component.
        /// </summary>
        public double URX
        {
            get
            {
                return rectangle.GetElementAsNumber(2);
            }
            internal set
            {
                rectangle[2] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the URY i.e. upper right corner's y component.
        /// </summary>
        public double URY
        {
            get
            {
                return rectangle.GetElementAsNumber(3);
            }
            internal set
            {
                rectangle[3] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the upper right corner of the rectangle.
        /// </summary>
        public PdfPoint UR
        {
            get
            {
                return new PdfPoint(rectangle.GetElementAsNumber(2), rectangle.GetElementAsNumber(3));
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("UR");
                }

                rectangle[2] = new PdfCosNumber(value.X);
                rectangle[3] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets the width of the rectangle.
        /// </summary>
        public double Width
        {
            get
            {
                // Width and height come from the stored corners; after normalization they are
                // never negative.
                return URX - LLX;
            }
            internal set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
                }

                // Setting the width moves only URX; LLX stays fixed.
                URX = LLX + value;
            }
        }

        /// <summary>
        /// Gets the height of the rectangle.
        /// </summary>
        public double Height
        {
            get
            {
                return URY - LLY;
            }
            internal set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
                }

                URY = LLY + value;
            }
        }

        /// <summary>
        /// Returns the string representation of the PdfStandardRectangle.
        /// </summary>
        /// <returns>The string representation of the PdfStandardRectangle.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[LLX:{0:0.######} LLY:{1:0.######} URX:{2:0.######} URY:{3:0.######} W:{4:0.######} H:{5:0.######} ]", LLX, LLY, URX, URY, Width, Height);
        }

        /// <summary>
        /// Determines whether given point lies between lower left and upper right corner.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>True if given point lies between lower left and upper right corner, otherwise false.</returns>
        public bool IsPointInRectangle(PdfPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }
            return IsPointInRectangle(point.X, point.Y);
        }

        /// <summary>
        /// Determines whether given point lies between lower left and upper right corner.
        /// </summary>
        /// <param name="x">The x coordiante of the point.</param>
        /// <param name="y">The y coordinate ot the point.</param>
        /// <returns>True if given point lies between lower left and upper right corner, otherwise false.</returns>
        public bool IsPointInRectangle(double x, double y)
        {
            // Edges are inclusive, so points on the border count as inside.
            return x >= LLX && x <= URX && y >= LLY && y <= URY;
        }

        internal double[] GetValues()
        {
            return this.rectangle.ToDoubleArray();
        }

        internal bool IsZeroArea
        {
            get
            {
                // The single & evaluates all four comparisons; a null array also counts as zero
                // area.
                return rectangle == null || (LLX == 0 & LLY == 0 & URX == 0 & URY == 0);
            }
        }

        internal PdfPoint[] Imprint(PdfPoint[] points)
        {
            return ContentStreamWriter.ClipPolygonToRectangle(new PdfPoint[] { new PdfPoint(this.LLX, this.LLY), new PdfPoint(this.URX, this.URY) }, points);
        }
    }
}
