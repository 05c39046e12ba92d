using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "Tw" that sets the word spacing.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfSetWordSpacingOperator : PdfContentStreamOperator
	{
		double m_wordSpace;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetWordSpacingOperator class.
		/// </summary>
		public PdfSetWordSpacingOperator() : base(PdfContentStreamOperatorType.SetWordSpacing)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetWordSpacingOperator class.
		/// </summary>
		/// <param name="wordSpacing">specifies the word spacing to be used for subsequent text showing operations.</param>
		public PdfSetWordSpacingOperator(double wordSpacing) : base(PdfContentStreamOperatorType.SetWordSpacing)
		{
			m_wordSpace = wordSpacing;
		}

		/// <summary>
		/// Gets or sets the word spacing to be used for subsequent text showing operations.
		/// </summary>
		public double WordSpacing
		{
			get { return m_wordSpace; }
			set { m_wordSpace = value; }
		}

		internal override void Write(Stream stream)
		{
			// One numeric operand is written before the operator keyword. Its value applies to
			// text shown after this operator.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_wordSpace });
			base.Write(stream);
		}

	} // End of PdfSetWordSpacingOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
