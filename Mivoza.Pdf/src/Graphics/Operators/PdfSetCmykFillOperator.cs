/*
 * Holds the four components of a k operator, which sets a CMYK fill color. Each component is
 * clamped into 0 to 1 when set, and all four are written in order before the token.
 */
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetCmykFillOperator : PdfContentStreamOperator
    {
        #region Private fields

        /// <summary>
        /// Each field lies between 0 and 1 once set through a property. A default-constructed
        /// operator has all four at 0.
        /// </summary>
        double _c;
        double _m;
        double _y;
        double _k;

        #endregion

        public PdfSetCmykFillOperator()
            :
            base(PdfContentStreamOperatorType.SetCmykFill)
        {
        }

        public PdfSetCmykFillOperator(double c, double m, double y, double k)
            :
            base(PdfContentStreamOperatorType.SetCmykFill)
        {
            // Assigning through the properties clamps constructor arguments too: 1.5 becomes 1,
            // -0.2 becomes 0, and 0.4 stays 0.4.
            C = c;
            M = m;
            Y = y;
            K = k;
        }

        #region Properties        

        public double C
        {
            get { return _c; }
            // NaN fails both comparisons, so it is stored unchanged.
            set { _c = (value < 0d ? 0d : (value > 1d ? 1d : value)); }
        }

        public double M
        {
            get { return _m; }
            set { _m = (value < 0d ? 0d : (value > 1d ? 1d : value)); }
        }

        public double Y
        {
            get { return _y; }
            set { _y = (value < 0d ? 0d : (value > 1d ? 1d : value)); }
        }

        public double K
        {
            get { return _k; }
            set { _k = (value < 0d ? 0d : (value > 1d ? 1d : value)); }
        }

        #endregion

        internal override void Write(Stream stream)
        {
            PdfTokenWriter.WriteNumbers(stream, new double[] { _c, _m, _y, _k });
            base.Write(stream);
        }        
    }
}
