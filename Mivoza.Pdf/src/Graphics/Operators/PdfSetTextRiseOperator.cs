using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "Ts" operator that sets the text rise.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfSetTextRiseOperator : PdfContentStreamOperator
	{
		double m_textRise;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetTextRiseOperator class.
		/// </summary>
		public PdfSetTextRiseOperator() : base(PdfContentStreamOperatorType.SetTextRise)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetTextRiseOperator class.
		/// </summary>
		/// <param name="textRise">text rise value.</param>
		public PdfSetTextRiseOperator(double textRise) : base(PdfContentStreamOperatorType.SetTextRise)
		{
			m_textRise = textRise;
		}

		/// <summary>
		/// Gets or sets text rise value.
		/// </summary>
		public double TextRendering
		{
			get { return m_textRise; }
			set { m_textRise = value; }
		}

		internal override void Write(Stream stream)
		{
			// One numeric operand is written first, followed by the operator keyword from the base
			// class.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_textRise});
			base.Write(stream);
		}

	} // End of PdfSetTextRiseOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
