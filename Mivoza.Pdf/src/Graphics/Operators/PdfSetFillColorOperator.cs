using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set color for nonstroking operations color operator.
	/// </summary>
	public class PdfSetFillColorOperator : PdfContentStreamOperator
	{
		#region Fields

		private double[] m_colorComponents;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorOperator"/> class.
		/// </summary>
		public PdfSetFillColorOperator() : base(PdfContentStreamOperatorType.SetFillColor)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetFillColorOperator"/> class.
		/// </summary>
		public PdfSetFillColorOperator(double[] colorComponents) : base(PdfContentStreamOperatorType.SetFillColor)
		{
			m_colorComponents = colorComponents;
		}

		/// <summary>
		/// Gets or sets color components.
		/// </summary>
		public double[] ColorComponents
		{
			get { return m_colorComponents; }
			set
			{
				// Null is rejected here but not in the constructors. An instance built with the
				// parameterless constructor still holds a null array when it is written.
				if (value == null)
				{
					throw new ArgumentNullException("ColorComponents");
				}
				m_colorComponents = value;
			}
		}

		internal override void Write(Stream stream)
		{
			// The components are written as given, with no clamping and no check against the
			// colour space's component count.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, m_colorComponents);
			base.Write(stream);
		}
	}
}
