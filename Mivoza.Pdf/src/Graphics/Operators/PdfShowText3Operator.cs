using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "'" operator that moves to the next line and show a text string.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfShowText3Operator : PdfContentStreamOperator
	{
		PdfCosString m_text;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfShowText3Operator class.
		/// </summary>
		public PdfShowText3Operator() : base(PdfContentStreamOperatorType.ShowText3)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfShowText3Operator class.
		/// </summary>
		/// <param name="text">text.</param>
		public PdfShowText3Operator(PdfCosString text) : base(PdfContentStreamOperatorType.ShowText3)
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
				// Binary bytes take precedence over the string value. A null text writes nothing,
				// including the keyword.
				byte[] data = m_text.BinaryValue != null ? m_text.BinaryValue : NetStandard.PdfTokenConverter.EncodeTextString(m_text.Value);
				m_text.WriteLiteralString(stream, data);
				base.Write(stream);
			} // End of if
		} // End of Save
	} // End of PdfShowText3Operator
} // End of namespace Mivoza.Pdf.Graphics.Operators
