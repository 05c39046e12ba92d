using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF sets stroking color for color spaces that support shadings and patterns color operator.
	/// </summary>
	public class PdfSetStrokeColorNOperator : PdfContentStreamOperator
	{
		#region Fields
		private double[] m_colorComponents;
		private PdfCosName m_patternID;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorNOperator"/> class.
		/// </summary>
		public PdfSetStrokeColorNOperator() : base(PdfContentStreamOperatorType.SetStrokeColorN)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorNOperator"/> class.
		/// </summary>
		public PdfSetStrokeColorNOperator(double[] colorComponents, PdfCosName patternID) : base(PdfContentStreamOperatorType.SetStrokeColorN)
		{
			m_colorComponents = colorComponents;
			m_patternID = patternID;
		}

		/// <summary>
		/// Gets or sets color components.
		/// </summary>
		public double[] ColorComponents
		{
			get { return m_colorComponents; }
			set { m_colorComponents = value; }
		}

		/// <summary>
		/// Gets or sets name of the pattern that will be used for stroke color.
		/// </summary>
		public PdfCosName PatternID
		{
			get { return m_patternID; }
			set { m_patternID = value; }
		}

		internal override void Write(Stream stream)
		{
			// Components may be null, which gives a pattern-only operator. They are written
			// without a range check.
			if (m_colorComponents != null)
			{
				NetStandard.PdfTokenWriter.WriteNumbers(stream, m_colorComponents);
			}

			// The pattern name is written after the components, and then a space so it does not
			// run into the operator.
			if (m_patternID != null)
			{
				NetStandard.PdfTokenWriter.Write(stream, m_patternID.Value);
				stream.WriteByte(Convert.ToByte(' '));
			}

			base.Write(stream);
		}
	}
}
