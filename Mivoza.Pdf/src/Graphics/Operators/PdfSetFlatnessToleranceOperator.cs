using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF sets the flatness tolerance in the graphics state operator.
	/// </summary>
	public class PdfSetFlatnessToleranceOperator : PdfContentStreamOperator
	{
		#region Fields
		private double m_i;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFlatnessToleranceOperator"/> class.
		/// </summary>
		public PdfSetFlatnessToleranceOperator() : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFlatnessToleranceOperator"/> class.
		/// </summary>
		public PdfSetFlatnessToleranceOperator(double i) : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
		{
			m_i = i;
		}

		/// <summary>
		/// Gets or sets a value representing flatness tolerance. It should be between 0.0 and 100.0.
		/// </summary>
		public double I
		{
			get { return m_i; }
			// Values are clamped to the range 0 to 100. The constructor writes the field directly,
			// so a value passed there is not clamped.
			set { m_i = value < 0 ? 0 : value > 100 ? 100 : value; }
		}

		internal override void Write(Stream stream)
		{
			// The single tolerance value is written as the operand, followed by the operator.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_i });
			base.Write(stream);
		}
	}
}
