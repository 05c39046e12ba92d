using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF CMYK stroking color space operator.
	/// </summary>
	public class PdfSetCmykStrokeOperator : PdfContentStreamOperator
	{
		#region Fields
		private double m_c;
		private double m_m;
		private double m_y;
		private double m_k;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetCmykStrokeOperator"/> class.
		/// </summary>
		public PdfSetCmykStrokeOperator() : base(PdfContentStreamOperatorType.SetCmykStroke)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetCmykStrokeOperator"/> class.
		/// </summary>
		public PdfSetCmykStrokeOperator(double c, double m, double y, double k) : base(PdfContentStreamOperatorType.SetCmykStroke)
		{
			C = c;
			M = m;
			Y = y;
			K = k;
		}

		/// <summary>
		/// Gets or sets a value representing Cyan component.
		/// The value should be between 0.0 and 1.0.
		/// </summary>
		public double C
		{
			get { return m_c; }
			// Out-of-range input is clamped rather than rejected, so 1.5 is stored as 1 and -0.2
			// as 0. The same rule applies to M, Y and K.
			set { m_c = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets a value representing Magenta component.
		/// The value should be between 0.0 and 1.0.
		/// </summary>
		public double M
		{
			get { return m_m; }
			set { m_m = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets a value representing Yellow component.
		/// The value should be between 0.0 and 1.0.
		/// </summary>
		public double Y
		{
			get { return m_y; }
			set { m_y = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// Gets or sets a value representing black component.
		/// The value should be between 0.0 and 1.0.
		/// </summary>
		public double K
		{
			get { return m_k; }
			set { m_k = value < 0 ? 0 : value > 1 ? 1 : value; }
		}

		/// <summary>
		/// The four operands are written in C, M, Y, K order before the base class writes the
		/// operator. The setters clamp each value, so the operands are always within 0 to 1.
		/// </summary>
		internal override void Write(Stream stream)
		{
			// A new array is built on each write. The parameterless constructor leaves all four
			// components at 0.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_c, m_m, m_y, m_k });
			base.Write(stream);
		}
	}
}
