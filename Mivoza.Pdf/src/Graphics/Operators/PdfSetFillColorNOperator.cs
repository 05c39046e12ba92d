using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF sets nonstroking color for color spaces that support shadings and patterns color operator.
	/// </summary>
	public class PdfSetFillColorNOperator : PdfContentStreamOperator
	{
		#region Fields
		private double[] m_colorComponents;
		private PdfCosName m_patternID;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorNOperator"/> class.
		/// </summary>
		public PdfSetFillColorNOperator() : base(PdfContentStreamOperatorType.SetFillColorN)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorNOperator"/> class.
		/// </summary>
		public PdfSetFillColorNOperator(double[] colorComponents, PdfCosName patternID) : base(PdfContentStreamOperatorType.SetFillColorN)
		{
			// The array is stored by reference, so later changes by the caller still show up when
			// the operator is written.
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
		/// Gets or sets name of the pattern that will be used for fill color.
		/// </summary>
		public PdfCosName PatternID
		{
			get { return m_patternID; }
			set { m_patternID = value; }
		}

		internal override void Write(Stream stream)
		{
			// With no components set, only the pattern name, if any, is written. A pattern-only
			// colour therefore writes the name without numbers.
			if (m_colorComponents != null)
			{
				NetStandard.PdfTokenWriter.WriteNumbers(stream, m_colorComponents);
			}

			// The pattern name comes after any numeric components. The trailing space separates it
			// from the operator that the base class writes next.
			if (m_patternID != null)
			{
				NetStandard.PdfTokenWriter.Write(stream, m_patternID.Value);
				stream.WriteByte(Convert.ToByte(' '));
			}

			base.Write(stream);
		}
	}
}
