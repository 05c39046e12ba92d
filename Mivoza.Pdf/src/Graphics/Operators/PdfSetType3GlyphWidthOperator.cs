using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "d0" operator that sets the glyph width in the Type 3 font.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfSetType3GlyphWidthOperator : PdfContentStreamOperator
	{
		double m_wx;
		double m_wy;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetType3GlyphWidthOperator class.
		/// </summary>
		public PdfSetType3GlyphWidthOperator() : base(PdfContentStreamOperatorType.SetType3GlyphWidth)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetType3GlyphWidthOperator class.
		/// </summary>
		/// <param name="wx">specifies the horizontal displacement in the glyph coordinate system.</param>
		/// <param name="wy">specifies the vertical displacement in the glyph coordinate system.</param>
		public PdfSetType3GlyphWidthOperator(double wx, double wy) : base(PdfContentStreamOperatorType.SetType3GlyphWidth)
		{
			m_wx = wx;
			m_wy = wy;
		}

		/// <summary>
		/// Gets or sets the horizontal displacement in the glyph coordinate system.
		/// </summary>
		public double WX
		{
			get { return m_wx; }
			set { m_wx = value; }
		}

		/// <summary>
		/// Gets or sets the vertical displacement in the glyph coordinate system.
		/// </summary>
		public double WY
		{
			get { return m_wy; }
			set { m_wy = value; }
		}

		internal override void Write(Stream stream)
		{
			// The two operands are written in the order wx then wy, followed by the operator
			// keyword.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_wx, m_wy });
			base.Write(stream);
		}
	} // End of PdfSetType3GlyphWidthOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
