using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set line cap style graphic state operator.
	/// </summary>
	public class PdfSetLineCapOperator : PdfContentStreamOperator
	{
		#region Fields
		private PdfLineCap m_lineCap;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineCapOperator"/> class.
		/// </summary>
		public PdfSetLineCapOperator() : base(PdfContentStreamOperatorType.SetLineCap)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineCapOperator"/> class.
		/// </summary>
		public PdfSetLineCapOperator(PdfLineCap lineCap) : base(PdfContentStreamOperatorType.SetLineCap)
		{
			m_lineCap = lineCap;
		}

		/// <summary>
		/// Gets or sets line cap.
		/// </summary>
		public PdfLineCap LineCap
		{
			get { return m_lineCap; }
			// Any enum value, including an undefined one, is accepted without a check.
			set { m_lineCap = value; }
		}

		internal override void Write(Stream stream)
		{
			// The enum's numeric value is written as an integer operand. This relies on the enum's
			// values matching the cap-style codes in the stream.
			NetStandard.PdfTokenWriter.WriteIntegers(stream, new long[] { (long)m_lineCap });
			base.Write(stream);
		}
	}
}
