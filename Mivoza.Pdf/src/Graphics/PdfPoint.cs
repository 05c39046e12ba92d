using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a point in a plane with x and y coordinates.
    /// </summary>
    public class PdfPoint
    {
        /// <summary>
        /// Internal fields allow PdfMatrix to update coordinates in place without property calls.
        /// </summary>
        internal double m_X;
        internal double m_Y;

        /// <summary>
        /// Initializes a new instance of the PdfPoint class with values x = 0 and y = 0.
        /// </summary>
        ///
        public PdfPoint()
        {
            m_X = 0;
            m_Y = 0;
        }

        /// <summary>
        /// Initializes a new instance of the Point class with the specified coordinates.
        /// </summary>
        /// <param name="x">The x component of the new PdfPoint.</param>
        /// <param name="y">The y component of the new PdfPoint.</param>
        public PdfPoint(double x, double y)
        {
            m_X = x;
            m_Y = y;
        }

        /// <summary>
        /// Initializes a new instance of the PdfPoint class.
        /// </summary>
        /// <param name="point">The point.</param>
        public PdfPoint(PdfPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }
            m_X = point.m_X;
            m_Y = point.m_Y;
        }

        /// <summary>
        /// Gets or sets the x component of the PdfPoint.
        /// </summary>
        public double X
        {
            get
            {
                return m_X;
            }
            set
            {
                m_X = value;
            }
        }

        /// <summary>
        /// Gets or sets the y component of the PdfPoint.
        /// </summary>
        public double Y
        {
            get
            {
                return m_Y;
            }
            set
            {
                m_Y = value;
            }
        }

        /// <summary>
        /// Returns a string that represents the x and y coordinate values of the point.
        /// </summary>
        /// <returns>The string that represents the coordinate values of the point.</returns>
        public override string ToString()
        {
            // Invariant culture keeps the decimal point fixed; up to eight decimals are shown and
            // trailing zeros are dropped, so 1.5 shows as "1.5".
            return string.Format(CultureInfo.InvariantCulture, "X: {0:0.########}; Y: {1:0.########}", m_X, m_Y);
        }
    }
}
