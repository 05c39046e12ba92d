using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set miter limit graphic state operator.
	/// </summary>
	public class PdfSetMiterLimitOperator : PdfContentStreamOperator
	{
		#region Fields
		private double m_m;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetMiterLimitOperator"/> class.
		/// </summary>
		public PdfSetMiterLimitOperator() : base(PdfContentStreamOperatorType.SetMiterLimit)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetMiterLimitOperator"/> class.
		/// </summary>
		public PdfSetMiterLimitOperator(double m) : base(PdfContentStreamOperatorType.SetMiterLimit)
		{
			m_m = m;
		}

		/// <summary>
		/// Gets or sets miter limit.
		/// </summary>
		public double M
		{
			get { return m_m; }
			// No clamping is done, so any value is written as given.
			set { m_m = value; }
		}

		internal override void Write(Stream stream)
		{
			// Writes the miter limit as a single operand before the operator.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_m });
			base.Write(stream);
		}
	}
}
