using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set stroking color rgb operator.
	/// </summary>
	public class PdfSetRgbStrokeOperator : PdfContentStreamOperator
	{
		#region Fields
		private double m_r;
		private double m_g;
		private double m_b;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetRgbStrokeOperator"/> class.
		/// </summary>
		public PdfSetRgbStrokeOperator() : base(PdfContentStreamOperatorType.SetRgbStroke)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetRgbStrokeOperator"/> class.
		/// </summary>
		public PdfSetRgbStrokeOperator(double r, double g, double b) : base(PdfContentStreamOperatorType.SetRgbStroke)
		{
			R = r;
			G = g;
			B = b;
		}

		/// <summary>
		/// Gets or sets red component.
		/// </summary>
		public double R
		{
			get { return m_r; }
			// Values are clamped to the range 0 to 1. The constructor uses these setters, so its
			// arguments are clamped too.
			set { m_r = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets green component.
		/// </summary>
		public double G
		{
			get { return m_g; }
			set { m_g = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets blue component.
		/// </summary>
		public double B
		{
			get { return m_b; }
			set { m_b = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// The operands are written in R, G, B order before the operator.
		/// </summary>
		internal override void Write(Stream stream)
		{
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_r, m_g, m_b });
			base.Write(stream);
		}
	}
}
