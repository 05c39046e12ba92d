using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set nonstroking color gray level operator.
	/// </summary>
	public class PdfSetGrayFillOperator : PdfContentStreamOperator
	{
		#region Fields
		private double m_g;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGrayFillOperator"/> class.
		/// </summary>
		public PdfSetGrayFillOperator() : base(PdfContentStreamOperatorType.SetGrayFill)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetGrayFillOperator"/> class.
		/// </summary>
		public PdfSetGrayFillOperator(double g) : base(PdfContentStreamOperatorType.SetGrayFill)
		{
			G = g;
		}

		/// <summary>
		/// Gets or sets gray value (0.0 - black, 1.0 - white).
		/// </summary>
		public double G
		{
			get { return m_g; }
			// Values are clamped to the range 0 to 1. The constructor goes through this setter, so
			// its argument is clamped too.
			set { m_g = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		internal override void Write(Stream stream)
		{
			// Writes the gray level as a single operand before the operator.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_g });
			base.Write(stream);
		}
	}
}
