using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set line join style graphic state operator.
	/// </summary>
	public class PdfSetLineJoinOperator : PdfContentStreamOperator
	{
		#region Fields
		private PdfLineJoin m_lineJoin;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineJoinOperator"/> class.
		/// </summary>
		public PdfSetLineJoinOperator() : base(PdfContentStreamOperatorType.SetLineJoin)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineJoinOperator"/> class.
		/// </summary>
		public PdfSetLineJoinOperator(PdfLineJoin lineJoin) : base(PdfContentStreamOperatorType.SetLineJoin)
		{
			m_lineJoin = lineJoin;
		}

		/// <summary>
		/// Gets or sets line join.
		/// </summary>
		public PdfLineJoin LineJoin
		{
			get { return m_lineJoin; }
			// Any enum value, including an undefined one, is accepted without a check.
			set { m_lineJoin = value; }
		}

		internal override void Write(Stream stream)
		{
			// The enum's numeric value is written as an integer operand. This relies on the enum's
			// values matching the join-style codes in the stream.
			NetStandard.PdfTokenWriter.WriteIntegers(stream, new long[] { (long)m_lineJoin });
			base.Write(stream);
		}
	}
}
