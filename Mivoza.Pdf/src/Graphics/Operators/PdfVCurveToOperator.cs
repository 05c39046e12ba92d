using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "v" operator that appends a Bézier curve to the current path using the one control point being the current point.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfVCurveToOperator : PdfContentStreamOperator
	{
		double m_x2;
		double m_y2;
		double m_x3;
		double m_y3;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfVCurveToOperator class.
		/// </summary>
		public PdfVCurveToOperator() : base(PdfContentStreamOperatorType.VCurveTo)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfVCurveToOperator class.
		/// </summary>
		/// <param name="x2">the horizontal coordinate of the second control point.</param>
		/// <param name="y2">the vertical coordinate of the second control point.</param>
		/// <param name="x3">the horizontal coordinate of the final point.</param>
		/// <param name="y3">the vertical coordinate of the final point.</param>
		public PdfVCurveToOperator(double x2, double y2, double x3, double y3) : base(PdfContentStreamOperatorType.VCurveTo)
		{
			m_x2 = x2;
			m_y2 = y2;
			m_x3 = x3;
			m_y3 = y3;
		}

		/// <summary>
		/// Gets or sets the horizontal coordinate of the second control point.
		/// </summary>
		public double X2
		{
			get { return m_x2; }
			set { m_x2 = value; }
		}

		/// <summary>
		/// Gets or sets the vertical coordinate of the second control point.
		/// </summary>
		public double Y2
		{
			get { return m_y2; }
			set { m_y2 = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal coordinate of the final point.
		/// </summary>
		public double X3
		{
			get { return m_x3; }
			set { m_x3 = value; }
		}

		/// <summary>
		/// Gets or sets the vertical coordinate of the final point.
		/// </summary>
		public double Y3
		{
			get { return m_y3; }
			set { m_y3 = value; }
		}

		internal override void Write(Stream stream)
		{
			// Only the second control point and the end point are written, because the first
			// control point is the current point.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_x2, m_y2, m_x3, m_y3 });
			base.Write(stream);
		}
	} // End of PdfVCurveToOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
