using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set line width graphic state operator.
	/// </summary>
	public class PdfSetLineWidthOperator : PdfContentStreamOperator
	{
		#region Fields
		private double m_w;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineWidthOperator"/> class.
		/// </summary>
		public PdfSetLineWidthOperator() : base(PdfContentStreamOperatorType.SetLineWidth)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineWidthOperator"/> class.
		/// </summary>
		public PdfSetLineWidthOperator(double w) : base(PdfContentStreamOperatorType.SetLineWidth)
		{
			m_w = w;
		}

		/// <summary>
		/// Gets or sets line width.
		/// </summary>
		public double W
		{
			get { return m_w; }
			// Unlike the colour setters, this has no clamping, so any width, including zero or a
			// negative value, is written as given.
			set { m_w = value; }
		}

		internal override void Write(Stream stream)
		{
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_w });
			base.Write(stream);
		}
	}
}
