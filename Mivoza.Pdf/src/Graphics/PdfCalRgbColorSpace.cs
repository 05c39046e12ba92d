/*
 * Represents a CalRGB colour space whose parameters live in a COS array of the form [name,
 * dictionary]. The WhitePoint, BlackPoint, Gamma and Matrix properties read and write entries of
 * the dictionary at index 1, converting them to and from double arrays. ConvertToRgb and
 * ResolveMemory run the same steps on three components: per-channel gamma with 8-bit rounding,
 * then a 3x3 matrix into XYZ, then a fixed XYZ-to-linear-sRGB matrix, then the sRGB transfer
 * curve, then a clamp to 0..1. ConvertToRgb writes rounded bytes and ResolveMemory writes the
 * doubles. Both re-read Gamma and Matrix on every call and share the temp scratch array.
 */
using System;

using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	public class PdfCalRgbColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Scratch space for the gamma-adjusted components; only the first three slots are used,
		/// and each conversion call overwrites them.
		/// </summary>
		private double[] temp;

		/// <summary>
		/// Wraps an array that already holds the name and the parameter dictionary, as parsed from
		/// a document; no entries are added or checked here.
		/// </summary>
		internal PdfCalRgbColorSpace(PdfCosArray cosColorSpace) : base(cosColorSpace) 
		{
			this.type = PdfColorSpaceType.CalRgb;
			this.temp = new double[32];
		}

		/// <summary>
		/// Builds a new [/CalRGB, dictionary] array. The white point is set at once because
		/// WhitePoint is the one setter that refuses null; Gamma and Matrix stay absent, so
		/// conversion uses its defaults for them.
		/// </summary>
		public PdfCalRgbColorSpace() : base(new PdfCosArray())
		{
			this.ListDevice.Add(PdfNames.CalRGB);
			this.ListDevice.Add(new PdfCosDictionary());
			this.WhitePoint = new double[] { 0.9505, 1, 1.089 };

			this.type = PdfColorSpaceType.CalRgb;
			this.temp = new double[32];
		}

		/// <summary>
		/// The colour space's COS object viewed as an array; every parameter property reads its
		/// element 1 as the dictionary.
		/// </summary>
		internal PdfCosArray ListDevice
		{
			get
			{
                return this.ViewAssistant as PdfCosArray;
            }
		}

		public double[] WhitePoint
		{
			get
			{
				double[] result = null;
				// Returns null when the entry is missing or is not an array.
				PdfCosArray array = (ListDevice[1] as PdfCosDictionary)[PdfNames.WhitePoint] as PdfCosArray;
				if (array != null)
				{
					result = array.ToDoubleArray();
				}

				return result;
			}

			set
			{
				// Unlike the other three setters, this one rejects null instead of clearing the
				// entry.
				if (value == null || value.Length != 3)
				{
					throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
				}

				(ListDevice[1] as PdfCosDictionary)[PdfNames.WhitePoint] = new PdfCosArray(value);
			}
		}

		public double[] BlackPoint
		{
			get
			{
				double[] result = null;
				PdfCosArray array = (ListDevice[1] as PdfCosDictionary)[PdfNames.BlackPoint] as PdfCosArray;
				if (array != null)
				{
					result = array.ToDoubleArray();
				}

				return result;
			}

			set
			{
				if (value != null)
				{
					if (value.Length != 3)
					{
						throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
					}
				}

				// A null value assigns null to the BlackPoint entry; only non-null values must
				// have exactly three elements.
				PdfCosDictionary dictionary = ListDevice[1] as PdfCosDictionary;
				if (value != null)
				{
					dictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
				}
				else
				{
					dictionary[PdfNames.BlackPoint] = null;
				}
			}
		}

		/// <summary>
		/// Holds one exponent per channel; when it is absent, conversion uses 1.0 for all three.
		/// </summary>
		public double[] Gamma
		{
			get
			{
				double[] result = null;
				PdfCosArray array = (ListDevice[1] as PdfCosDictionary)[PdfNames.Gamma] as PdfCosArray;
				if (array != null)
				{
					result = array.ToDoubleArray();
				}

				return result;
			}

			set
			{
				if (value != null)
				{
					if (value.Length != 3)
					{
						throw new ArgumentOutOfRangeException("Gamma", "Gamma array must have 3 elements.");
					}
				}

				PdfCosDictionary dictionary = ListDevice[1] as PdfCosDictionary;
				if (value != null)
				{
					dictionary[PdfNames.Gamma] = new PdfCosArray(value);
				}
				else
				{
					dictionary[PdfNames.Gamma] = null;
				}
			}
		}

		/// <summary>
		/// The conversion reads the nine numbers column-wise: m[0..2] are the X, Y, Z weights of
		/// the first component, m[3..5] of the second and m[6..8] of the third. When absent, the
		/// identity matrix is used.
		/// </summary>
		public double[] Matrix
		{
			get
			{
				double[] result = null;
				PdfCosArray array = (ListDevice[1] as PdfCosDictionary)[PdfNames.Matrix] as PdfCosArray;
				if (array != null)
				{
					result = array.ToDoubleArray();
				}

				return result;
			}

			set
			{
				if (value != null)
				{
					if (value.Length != 9)
					{
						throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 9 elements.");
					}
				}

				PdfCosDictionary dictionary = ListDevice[1] as PdfCosDictionary;
				if (value != null)
				{
					dictionary[PdfNames.Matrix] = new PdfCosArray(value);
				}
				else
				{
					dictionary[PdfNames.Matrix] = null;
				}
			}
		}

		public override int ColorComponentCount
		{
			get { return 3; }
		}

		/// <summary>
		/// Reports Rgb, while Type reports CalRgb.
		/// </summary>
		internal override PdfColorSpaceType RemoveConfig
		{
			get { return PdfColorSpaceType.Rgb; }
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// With no gamma, the exponent is 1, so the loop below only rounds each component to a
			// multiple of 1/255.
			double[] gamma = this.Gamma;
			if (gamma == null)
			{
				gamma = new double[] { 1.0, 1.0, 1.0 };
			}

			// Reads three components starting at colorOffset, so the caller must supply at least
			// that many.
			Array.Copy(color, colorOffset, this.temp, 0, 3);

			int i = 0;

			// Each component is scaled to 0..255 and rounded, raised to its gamma in the 0..1
			// range, rounded again and scaled back. Example: 0.5 with gamma 2.2 becomes 128;
			// (128/255)^2.2 is about 0.2195, which rounds to 56, giving 56/255 ≈ 0.2196.
			for (; i < 3; i++)
			{
				this.temp[i] = (int)(255.0 * this.temp[i] + 0.5);
				this.temp[i] = (int)(255.0 * System.Math.Pow(this.temp[i] / 255.0, gamma[i]) + 0.5);
				this.temp[i] = this.temp[i] / 255.0;
			}

			double[] m = this.Matrix;
			if (m == null)
			{
				m = new double[] { 1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0 };
			}

			// Multiplying the matrix by the adjusted components gives X, Y and Z; with the
			// identity default they equal the components.
			double xx = m[0] * this.temp[0] + m[3] * this.temp[1] + m[6] * this.temp[2];
			double yy = m[1] * this.temp[0] + m[4] * this.temp[1] + m[7] * this.temp[2];
			double zz = m[2] * this.temp[0] + m[5] * this.temp[1] + m[8] * this.temp[2];

			double[] rgb1 = new double[3];

			//RGB D65 sRGB
			rgb1[0] = xx * 3.240479 - yy * 1.53715 - zz * 0.498535;
			rgb1[1] = -xx * 0.969256 + yy * 1.875992 + zz * 0.041556;
			rgb1[2] = xx * 0.055648 - yy * 0.204043 + zz * 1.057311;

			// Applies the sRGB transfer curve, linear below 0.0031308 (0.002 becomes 0.02584) and
			// a 1/2.4 power above. It then clamps to 0..1 so the byte casts below cannot wrap.
			for (i = 0; i < 3; i++)
			{
				rgb1[i] = rgb1[i] <= 0.0031308 ? 12.92 * rgb1[i] : 1.055 * System.Math.Pow(rgb1[i], 1.0 / 2.4) - 0.055;
				rgb1[i] = rgb1[i] > 1 ? 1 : (rgb1[i] < 0 ? 0 : rgb1[i]);
			}

			// Adding 0.5 before the cast rounds to the nearest byte: 0.5 becomes 128.
			rgb[rgbOffset] = (byte)(255.0 * rgb1[0] + 0.5);
			rgb[rgbOffset + 1] = (byte)(255.0 * rgb1[1] + 0.5);
			rgb[rgbOffset + 2] = (byte)(255.0 * rgb1[2] + 0.5);
		}

		/// <summary>
		/// Runs the same steps as ConvertToRgb but leaves the clamped 0..1 doubles in values
		/// instead of bytes. Any change to the arithmetic of one method needs the same change in
		/// the other.
		/// </summary>
		internal override void ResolveMemory(double[] color, int colorOffset, double[] values, int valuesOffset)
		{
			double[] gamma = this.Gamma;
			if (gamma == null)
			{
				gamma = new double[] { 1.0, 1.0, 1.0 };
			}

			Array.Copy(color, colorOffset, this.temp, 0, 3);

			int i = 0;

			for (; i < 3; i++)
			{
				this.temp[i] = (int)(255.0 * this.temp[i] + 0.5);
				this.temp[i] = (int)(255.0 * System.Math.Pow(this.temp[i] / 255.0, gamma[i]) + 0.5);
				this.temp[i] = this.temp[i] / 255.0;
			}

			double[] m = this.Matrix;
			if (m == null)
			{
				m = new double[] { 1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0 };
			}

			double xx = m[0] * this.temp[0] + m[3] * this.temp[1] + m[6] * this.temp[2];
			double yy = m[1] * this.temp[0] + m[4] * this.temp[1] + m[7] * this.temp[2];
			double zz = m[2] * this.temp[0] + m[5] * this.temp[1] + m[8] * this.temp[2];

			//RGB D65 sRGB
			values[valuesOffset] = xx * 3.240479 - yy * 1.53715 - zz * 0.498535;
			values[valuesOffset + 1] = -xx * 0.969256 + yy * 1.875992 + zz * 0.041556;
			values[valuesOffset + 2] = xx * 0.055648 - yy * 0.204043 + zz * 1.057311;

			for (i = 0; i < 3; i++)
			{
				values[valuesOffset + i] = values[valuesOffset + i] <= 0.0031308 ? 12.92 * values[valuesOffset + i] : 1.055 * System.Math.Pow(values[valuesOffset + i], 1.0 / 2.4) - 0.055;
				values[valuesOffset + i] = values[valuesOffset + i] > 1 ? 1 : (values[valuesOffset + i] < 0 ? 0 : values[valuesOffset + i]);
			}
		}

		/// <summary>
		/// Takes the first three entries of color as red, green and blue; this method does no range
		/// check.
		/// </summary>
		internal override PdfColor CreateColor(double[] color)
		{
			return new PdfCalRgbColor(this)
			{
				Red = color[0],
				Green = color[1],
				Blue = color[2]
			};
		}
	}
}
