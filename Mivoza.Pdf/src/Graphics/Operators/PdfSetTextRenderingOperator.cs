using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents the PDF "Tr" operator that controls the text rendering.
	/// </summary>
	/// <remarks>This type or member supports the Mivoza.PDF infrastructure and is not intended to be used directly from your code.</remarks>
	public class PdfSetTextRenderingOperator : PdfContentStreamOperator
	{
		int m_textRendering;

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetTextRenderingOperator class.
		/// </summary>
		public PdfSetTextRenderingOperator() : base(PdfContentStreamOperatorType.SetTextRendering)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Graphics.Operators.PdfSetTextRenderingOperator class.
		/// </summary>
		/// <param name="textRendering">A value specifying the text rendering mode.</param>
		public PdfSetTextRenderingOperator(int textRendering) : base(PdfContentStreamOperatorType.SetTextRendering)
		{
			m_textRendering = textRendering;
		}

		/// <summary>
		/// Gets or sets a value specifying the text rendering mode.
		/// </summary>
		public int TextRendering
		{
			get { return m_textRendering; }
			// The setter clamps to 0..7, so -3 is stored as 0 and 12 is stored as 7. The
			// constructor assigns the field directly and does not clamp.
			set { m_textRendering = value < 0 ? 0 : value > 7 ? 7 : value; }
		}

		internal override void Write(Stream stream)
		{
			// The mode is written as an integer operand, so no decimal point is emitted.
			NetStandard.PdfTokenWriter.WriteIntegers(stream, new long[] { m_textRendering });
			base.Write(stream);
		}

	} // End of PdfSetTextRenderingOperator
} // End of namespace Mivoza.Pdf.Graphics.Operators
