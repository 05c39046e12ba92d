/*
 * Holds a DeviceN colour as one tint per colorant of its PdfDeviceNColorSpace. The setter ties the
 * length of the tint array to the space's colorant names. Equals compares both the space and the
 * tints, and GetComponents copies the tints out for conversion.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
	public class PdfDeviceNColor : PdfColor
	{
		private double[] colorComponents;

		public PdfDeviceNColor(PdfDeviceNColorSpace colorSpace) : base(colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");
			}

			// Starts with a single zero tint whatever the colorant count, so GetComponents copies
			// one value until ColorComponents is set.
			this.colorComponents = new double[1] { 0.0 };
		}

		public double[] ColorComponents
		{
			get
			{
				return this.colorComponents;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ColorComponents", "ColorComponents cannot be null.");
				}

				PdfDeviceNColorSpace colorSpace = this.ColorSpace as PdfDeviceNColorSpace;

				if (value.Length != colorSpace.ColorantNames.Count)
				{
					throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents length must be equal to the number of DeviceN colorant names.");
				}

				// Stores the caller's array as given, and the getter returns this same array, so
				// outside edits change the colour.
				this.colorComponents = value;
			}
		}

		public override bool Equals(object obj)
		{
			PdfDeviceNColor colorToCompare = obj as PdfDeviceNColor;
			if (colorToCompare == null)
			{
				return false;
			}

			//Check colorspace equality.
			//A DeviceN color is only equal to another DeviceN with the same component names array and tint transform function.
			if (this.ColorSpace.Equals(colorToCompare.ColorSpace) == false)
			{
				return false;
			}

			//Check components array.
			if (this.ColorComponents.Length != colorToCompare.ColorComponents.Length)
			{
				return false;
			}

			bool dataAreEqual = true;
			for (int i = 0; i < this.ColorComponents.Length; i++)
			{
				// Compares the doubles exactly, and the loop stops at the first mismatch.
				if (this.ColorComponents[i] != colorToCompare.ColorComponents[i])
				{
					dataAreEqual = false;
					break;
				}
			}

			return dataAreEqual;
		}

		public override int GetHashCode()
		{
			int multiplier = 1;
			double res = 0.0;

			for (int i = 0; i < this.colorComponents.Length; i++)
			{
				// Weights tint i by 10^i: tints 0.5 and 0.2 hash the value 2.5. The colour space
				// is not part of the hash.
				res += colorComponents[i] * multiplier;
				multiplier = multiplier * 10;
			}

			return res.GetHashCode();

		}

		internal override int GetComponents(double[] color, int colorOffset)
		{
			int compCount = this.colorComponents.Length;
			
			// The destination must have room for every tint after colorOffset.
			System.Array.Copy(this.colorComponents, 0, color, colorOffset, compCount);
			
			return compCount;
		}

		public override PdfColor Copy()
		{
			PdfDeviceNColor clone = new PdfDeviceNColor(this.ColorSpace as PdfDeviceNColorSpace);
			// Assigned to the field directly, so the copy keeps the source's component count.
			clone.colorComponents = new double[this.colorComponents.Length];

			System.Array.Copy(this.colorComponents, clone.ColorComponents, this.colorComponents.Length);

			return clone;
		}
	}
}
