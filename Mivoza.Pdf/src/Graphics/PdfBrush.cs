/*
 * Holds a fill color for drawing. A new brush is black RGB. The constructor passes its color
 * through the Color setter, so both reject pattern colors with an ArgumentException.
 */
namespace Mivoza.Pdf.Graphics
{
	using System;
	using Mivoza.Pdf.Core;

	public class PdfBrush
	{
		#region Constructors

		public PdfBrush()
			: this(new PdfRgbColor(0, 0, 0))
		{
		}

		public PdfBrush(PdfColor color)
		{
			this.Color = color;
		}

		#endregion



		#region Properties

		protected PdfColor color;
		public virtual PdfColor Color
		{
			get
			{
				return this.color;
			}
			set
			{
				if ((value is PdfPatternColor))
				{
					throw new ArgumentException("A pattern color can be used only with a pattern brush.");
				}
				this.color = value;
			}
		}

		#endregion
	}
}
