using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF operator that sets word spacing, character spacing, and moves to the next line and show a text string.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfShowText4Operator : PdfContentStreamOperator
	{
		PdfCosString m_text;
		double m_wordSpacing;
		double m_characterSpacing;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfShowText4Operator class.
		/// </summary>
		public PdfShowText4Operator() : base(PdfContentStreamOperatorType.ShowText4)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfShowText4Operator class.
		/// </summary>
		/// <param name="text">text to show.</param>
		/// <param name="wordSpacing">the word spacing.</param>
		/// <param name="characterSpacing">the character spacing.</param>
		public PdfShowText4Operator(PdfCosString text, double wordSpacing, double characterSpacing) : base(PdfContentStreamOperatorType.ShowText4)
		{
			m_text = text;
			m_wordSpacing = wordSpacing;
			m_characterSpacing = characterSpacing;
		}

		/// <summary>
		/// Gets or sets text to show.
		/// </summary>
		public PdfCosString Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		/// <summary>
		/// Gets or sets the word spacing.
		/// </summary>
		public double WordSpacing
		{
			get { return m_wordSpacing; }
			set { m_wordSpacing = value; }
		}

		/// <summary>
		/// Gets or sets the character spacing.
		/// </summary>
		public double CharacterSpacing
		{
			get { return m_characterSpacing; }
			set { m_characterSpacing = value; }
		}

		internal override void Write(Stream stream)
		{
			if (m_text != null)
			{
				// The operand order is word spacing, character spacing, then the string. The whole
				// operator is skipped when the text is null.
				NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_wordSpacing, m_characterSpacing });
				byte[] data = m_text.BinaryValue != null ? m_text.BinaryValue : NetStandard.PdfTokenConverter.EncodeTextString(m_text.Value);
				m_text.WriteLiteralString(stream, data);
				base.Write(stream);
			} // End of if
		} // End of Save
	} // End of PdfShowText4Operator
} // End of namespace Mivoza.Pdf.Graphics.Operators
