/*
 * Represents the fixed DeviceCMYK space. Its COS object is the name itself and all instances
 * compare equal. Colours convert to RGB bytes through PdfColorUtility, while ResolveMemory passes
 * the four values through unchanged.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	public class PdfCmykColorSpace : PdfColorSpace
	{
		public PdfCmykColorSpace() : base(PdfNames.DeviceCMYK) 
		{
			this.type = PdfColorSpaceType.Cmyk;
		}

		public override bool Equals(object obj)
		{
			return (obj is PdfCmykColorSpace);
		}

		/// <summary>
		/// Returns the fixed name instead of the generated /CS_ name from the base constructor.
		/// </summary>
		internal override string FreePlugin
		{
			get
			{
				return "/DeviceCMYK";
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override int ColorComponentCount
		{
			get { return 4; }
		}

		internal override PdfColorSpaceType RemoveConfig
		{
			get { return PdfColorSpaceType.Cmyk; }
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			double r = 0.0;
			double g = 0.0;
			double b = 0.0;

			// For inputs in 0..1 the utility returns r, g and b in 0..1; adding 0.5 before each
			// cast rounds them to the nearest byte.
			PdfColorUtility.ConvertCmykToRgb(color, colorOffset, ref r, ref g, ref b);

			rgb[rgbOffset] = (byte)(r * 255 + 0.5);
			rgb[rgbOffset + 1] = (byte)(g * 255 + 0.5);
			rgb[rgbOffset + 2] = (byte)(b * 255 + 0.5);
		}

		internal override void ResolveMemory(double[] color, int colorOffset, double[] values, int valuesOffset)
		{
			// Copies the four inks unchanged, with no conversion or clamping.
			values[valuesOffset] = color[colorOffset];
			values[valuesOffset + 1] = color[colorOffset + 1];
			values[valuesOffset + 2] = color[colorOffset + 2];
			values[valuesOffset + 3] = color[colorOffset + 3];
		}

		internal override PdfColor CreateColor(double[] color)
		{
			return new PdfCmykColor(color[0], color[1], color[2], color[3]);
		}
	}
}
