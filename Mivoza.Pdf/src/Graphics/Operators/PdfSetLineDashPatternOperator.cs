using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set line dash pattern graphic state (in stream) operator.
	/// </summary>
	public class PdfSetLineDashPatternOperator : PdfContentStreamOperator
	{
		#region Fields
		private double[] m_dashArray;
		private double m_dashPhase;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineDashPatternOperator"/> class.
		/// </summary>
		public PdfSetLineDashPatternOperator() : base(PdfContentStreamOperatorType.SetLineDashPattern)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetLineDashPatternOperator"/> class.
		/// </summary>
		public PdfSetLineDashPatternOperator(double[] dashArray, double dashPhase) : base(PdfContentStreamOperatorType.SetLineDashPattern)
		{
			m_dashArray = dashArray;
			m_dashPhase = dashPhase;
		}

		/// <summary>
		/// Gets or sets dash array.
		/// </summary>
		public double[] DashArray
		{
			get { return m_dashArray; }
			set { m_dashArray = value; }
		}

		/// <summary>
		/// Gets or sets dash phase.
		/// </summary>
		public double DashPhase
		{
			get { return m_dashPhase; }
			set { m_dashPhase = value; }
		}

		internal override void Write(Stream stream)
		{
			// The brackets are always written. A null array produces an empty dash array, which
			// gives a solid line.
			stream.WriteByte(Convert.ToByte('['));
			if (m_dashArray != null)
			{
				NetStandard.PdfTokenWriter.WriteNumbers(stream, m_dashArray);
			}
			stream.WriteByte(Convert.ToByte(']'));
			stream.WriteByte(Convert.ToByte(' '));
			// The phase follows the array after a space. Neither value is checked for being
			// negative.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_dashPhase });
			base.Write(stream);
		}
	}
}
