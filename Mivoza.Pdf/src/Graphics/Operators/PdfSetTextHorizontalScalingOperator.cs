using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF sets horizontal scaling text state operator.
	/// </summary>
	public class PdfSetTextHorizontalScalingOperator : PdfContentStreamOperator
	{
		#region Fields
		private double m_horizontalScaling;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextHorizontalScalingOperator"/> class.
		/// </summary>
		public PdfSetTextHorizontalScalingOperator() : base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextHorizontalScalingOperator"/> class.
		/// </summary>
		public PdfSetTextHorizontalScalingOperator(double horizontalScaling) : base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
		{
			m_horizontalScaling = horizontalScaling;
		}

		/// <summary>
		/// Gets or sets horizontal scaling.
		/// </summary>
		public double HorizontalScaling
		{
			get { return m_horizontalScaling; }
			// No range is enforced, and the value is written exactly as set.
			set { m_horizontalScaling = value; }
		}

		internal override void Write(Stream stream)
		{
			// Writes the scaling as a single operand before the operator.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_horizontalScaling });
			base.Write(stream);
		}
	}
}
