using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "y" operator that appends a Bézier curve to the current path using the second control point being an endpoint.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfYCurveToOperator : PdfContentStreamOperator
	{
		double m_x1;
		double m_y1;
		double m_x3;
		double m_y3;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfYCurveToOperator class.
		/// </summary>
		public PdfYCurveToOperator() : base(PdfContentStreamOperatorType.YCurveTo)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfYCurveToOperator class.
		/// </summary>
		/// <param name="x1">the horizontal coordinate of the first control point.</param>
		/// <param name="y1">the vertical coordinate of the first control point.</param>
		/// <param name="x3">the horizontal coordinate of the final point.</param>
		/// <param name="y3">the vertical coordinate of the final point.</param>
		public PdfYCurveToOperator(double x1, double y1, double x3, double y3) : base(PdfContentStreamOperatorType.YCurveTo)
		{
			m_x1 = x1;
			m_y1 = y1;
			m_x3 = x3;
			m_y3 = y3;
		}
		/// <summary>
		/// Gets or sets the horizontal coordinate of the first control point.
		/// </summary>
		public double X1
		{
			get { return m_x1; }
			set { m_x1 = value; }
		}

		/// <summary>
		/// Gets or sets the vertical coordinate of the first control point.
		/// </summary>
		public double Y1
		{
			get { return m_y1; }
			set { m_y1 = value; }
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
			// Only the first control point and the end point are written, because the second
			// control point equals the end point.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_x1, m_y1, m_x3, m_y3 });
			base.Write(stream);
		}
	} // End of PdfYCurveToOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
