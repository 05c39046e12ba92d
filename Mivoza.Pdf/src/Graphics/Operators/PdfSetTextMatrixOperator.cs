using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "Tm" operator that sets the text line matrix and the text matrix.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfSetTextMatrixOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// The six values form the matrix [m11 m12 0; m21 m22 0; dx dy 1]. With the default
		/// constructor all six are zero until they are set.
		/// </summary>
		double m_m11;
		double m_m12;
		double m_m21;
		double m_m22;
		double m_dx;
		double m_dy;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetTextMatrixOperator class.
		/// </summary>
		public PdfSetTextMatrixOperator() : base(PdfContentStreamOperatorType.SetTextMatrix)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetTextMatrixOperator class.
		/// Before text is placed, the text line matrix and the text matrix are typically set using the "Tm" operator.
		/// </summary>
		/// <param name="m11">the element m11 of the text matrix.</param>
		/// <param name="m12">the element m12 of the text matrix.</param>
		/// <param name="m21">the element m21 of the text matrix.</param>
		/// <param name="m22">the element m22 of the text matrix.</param>
		/// <param name="dx">the horizontal translation component.</param>
		/// <param name="dy">the vertical translation component.</param>
		public PdfSetTextMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy) : base(PdfContentStreamOperatorType.SetTextMatrix)
		{
			m_m11 = m11;
			m_m12 = m12;
			m_m21 = m21;
			m_m22 = m22;
			m_dx = dx;
			m_dy = dy;
		}

		/// <summary>
		/// Gets or sets the element m11 of the text matrix.
		/// </summary>
		public double M11
		{
			get { return m_m11; }
			set { m_m11 = value; }
		}

		/// <summary>
		/// Gets or sets the element m12 of the text matrix.
		/// </summary>
		public double M12
		{
			get { return m_m12; }
			set { m_m12 = value; }
		}

		/// <summary>
		/// Gets or sets the element m21 of the text matrix.
		/// </summary>
		public double M21
		{
			get { return m_m21; }
			set { m_m21 = value; }
		}

		/// <summary>
		/// Gets or sets the element m22 of the text matrix.
		/// </summary>
		public double M22
		{
			get { return m_m22; }
			set { m_m22 = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal translation component.
		/// </summary>
		public double DX
		{
			get { return m_dx; }
			set { m_dx = value; }
		}

		/// <summary>
		/// Gets or sets the vertical translation component.
		/// </summary>
		public double DY
		{
			get { return m_dy; }
			set { m_dy = value; }
		}

		internal override void Write(Stream stream)
		{
			// Operands are written first, in the order m11 m12 m21 m22 dx dy, and the base class
			// then appends the operator keyword; swapping these two steps would put the keyword
			// before its operands.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_m11, m_m12, m_m21, m_m22, m_dx, m_dy });
			base.Write(stream);
		}
	} // End of PdfSetTextMatrixOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
