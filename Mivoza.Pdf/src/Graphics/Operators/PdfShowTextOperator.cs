using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "Tj" operator that shows text string.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfShowTextOperator : PdfContentStreamOperator
	{
		PdfCosString m_text;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfShowTextOperator class.
		/// </summary>
		public PdfShowTextOperator() : base(PdfContentStreamOperatorType.ShowText)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfShowTextOperator class.
		/// </summary>
		/// <param name="text">text.</param>
		public PdfShowTextOperator(PdfCosString text) : base(PdfContentStreamOperatorType.ShowText)
		{
			m_text = text;
		}

		/// <summary>
		/// Gets or sets text.
		/// </summary>
		public PdfCosString Text
		{
			get { return m_text; }
			set { m_text = value; }
		}
		
		internal override void Write(Stream stream)
		{
			if (m_text != null)
			{
				// A null text produces no output for this operator.
				byte[] data = m_text.BinaryValue != null ? m_text.BinaryValue : NetStandard.PdfTokenConverter.EncodeTextString(m_text.Value);
				m_text.WriteLiteralString(stream, data);
				base.Write(stream);
			} // End of if
		} // End of Save
	} // End of PdfShowTextOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
