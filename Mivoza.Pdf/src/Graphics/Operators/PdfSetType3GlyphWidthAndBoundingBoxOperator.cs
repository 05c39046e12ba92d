using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "d1" operator that sets the glyph width and the bounding box of the glyph in the Type 3 font.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfSetType3GlyphWidthAndBoundingBoxOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// The width is stored as a pair (wx, wy), and the bounding box is stored as its lower-left
		/// and upper-right corners.
		/// </summary>
		double m_wx;
		double m_wy;
		double m_llx;
		double m_lly;
		double m_urx;
		double m_ury;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetType3GlyphWidthAndBoundingBoxOperator class.
		/// </summary>
		public PdfSetType3GlyphWidthAndBoundingBoxOperator() : base(PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetType3GlyphWidthAndBoundingBoxOperator class.
		/// </summary>
		/// <param name="wx">specifies the horizontal displacement in the glyph coordinate system.</param>
		/// <param name="wy">specifies the vertical displacement in the glyph coordinate system.</param>
		/// <param name="llx">specifies the left edge of the glyph’s bounding box.</param>
		/// <param name="lly">specifies the bottom edge of the glyph’s bounding box.</param>
		/// <param name="urx">specifies the right edge of the glyph’s bounding box.</param>
		/// <param name="ury">specifies the top edge of the glyph’s bounding box.</param>
		public PdfSetType3GlyphWidthAndBoundingBoxOperator(double wx, double wy, double llx, double lly, double urx, double ury) : base(PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox)
		{
			m_wx = wx;
			m_wy = wy;
			m_llx = llx;
			m_lly = lly;
			m_urx = urx;
			m_ury = ury;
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

		/// <summary>
		/// Gets or sets the left edge of the glyph’s bounding box.
		/// </summary>
		public double LLX
		{
			get { return m_llx; }
			set { m_llx = value; }
		}

		/// <summary>
		/// Gets or sets the bottom edge of the glyph’s bounding box.
		/// </summary>
		public double LLY
		{
			get { return m_lly; }
			set { m_lly = value; }
		}

		/// <summary>
		/// Gets or sets the right edge of the glyph’s bounding box.
		/// </summary>
		public double URX
		{
			get { return m_urx; }
			set { m_urx = value; }
		}

		/// <summary>
		/// Gets or sets the top edge of the glyph’s bounding box.
		/// </summary>
		public double URY
		{
			get { return m_ury; }
			set { m_ury = value; }
		}

		internal override void Write(Stream stream)
		{
			// The order wx wy llx lly urx ury is the operand order of the operator, so the fields
			// must not be reordered here. No check is made that llx is at most urx or that lly is
			// at most ury.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_wx, m_wy, m_llx, m_lly, m_urx, m_ury });
			base.Write(stream);
		}
	} // End of PdfSetType3GlyphWidthAndBoundingBoxOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
