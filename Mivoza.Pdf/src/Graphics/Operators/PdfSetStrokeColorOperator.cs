using System;
using System.IO;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set color for stroke operations color operator.
	/// </summary>
	public class PdfSetStrokeColorOperator : PdfContentStreamOperator
	{
		#region Fields
		private double[] m_colorComponents;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorOperator"/> class.
		/// </summary>
		public PdfSetStrokeColorOperator() : base(PdfContentStreamOperatorType.SetStrokeColor)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetStrokeColorOperator"/> class.
		/// </summary>
		public PdfSetStrokeColorOperator(double[] colorComponents) : base(PdfContentStreamOperatorType.SetStrokeColor)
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
				// Null is rejected here but not in the constructors. A null array from those
				// reaches the writer unchecked.
				if (value == null)
				{
					throw new ArgumentNullException("ColorComponents");
				}
				m_colorComponents = value;
			}
		}

		internal override void Write(Stream stream)
		{
			// The components are written as given, with no clamping and no count check.
			NetStandard.PdfTokenWriter.WriteNumbers(stream, m_colorComponents);
			base.Write(stream);
		}
	}
}
