using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Base for colour values. The colour space is required and fixed at construction.
	/// </summary>
	public abstract class PdfColor
	{
		private PdfColorSpace colorSpace;

		public PdfColor(PdfColorSpace colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace", "colorSpace cannot be null.");
			}
			this.colorSpace = colorSpace;
		}

		public PdfColorSpace ColorSpace
		{
          get
          {
              return colorSpace;
          }
        }

		/// <summary>
		/// The buffer is sized from the space's component count, and GetComponents must write no
		/// more than that many values.
		/// </summary>
		internal double[] Components
		{
			get
			{
				double[] color = new double[colorSpace.ColorComponentCount];
				int count = this.GetComponents(color, 0);

				return color;
			}
		}

		public override bool Equals(object obj)
		{
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		internal virtual int GetComponents(double[] color, int colorOffset)
		{
			return 0;
		}

		internal bool ListDevice(double[] color)
		{
			return false;
		}

		/// <summary>
		/// Conversion is delegated to the colour space, using the components produced by
		/// GetComponents.
		/// </summary>
		public virtual PdfRgbColor ToRgbColor()
		{
			return colorSpace.ToRgbColor(this.Components);
		}

		public virtual PdfColor Copy()
		{
			return null;
		}
	}
}
