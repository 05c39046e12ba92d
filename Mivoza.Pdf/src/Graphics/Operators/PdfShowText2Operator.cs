using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "TJ" operator that shows one or more text strings.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfShowText2Operator : PdfContentStreamOperator
	{
		PdfCosArray m_text;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfShowText2Operator class.
		/// </summary>
		public PdfShowText2Operator() : base(PdfContentStreamOperatorType.ShowText2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfShowText2Operator class.
		/// </summary>
		/// <param name="text">text or text/adjustment.</param>
		public PdfShowText2Operator(PdfCosArray text) : base(PdfContentStreamOperatorType.ShowText2)
		{
			m_text = text;
		}

		/// <summary>
		/// Gets or sets text or text/adjustment.
		/// </summary>
		public PdfCosArray Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		internal override void Write(Stream stream)
		{
			// When the array is null, nothing is written at all, not even the keyword, so the
			// operator silently disappears from the stream.
			if (m_text != null)
			{
				stream.WriteByte((byte)'[');
				for (int i = 0; i < m_text.Length; ++i)
				{
					// Only numbers and strings are written. Array entries of any other type are
					// skipped without an error.
					if (m_text[i].Type == PdfCosObjectType.Number)
					{
						NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { (m_text[i] as PdfCosNumber).Value });
					}
					else if (m_text[i].Type == PdfCosObjectType.String)
					{
						PdfCosString text = (m_text[i] as PdfCosString);
						// Raw binary bytes are used when present. Otherwise the string value is
						// converted to bytes.
						byte[] data = text.BinaryValue != null ? text.BinaryValue : NetStandard.PdfTokenConverter.EncodeTextString(text.Value);
						text.WriteLiteralString(stream, data);
					}
				} // End of for
				stream.WriteByte((byte)']');
				base.Write(stream);
			} // End of if
		} // End of Save
	} // End of PdfShowText2Operator
} // End of namespace Mivoza.Pdf.Graphics.Operators
