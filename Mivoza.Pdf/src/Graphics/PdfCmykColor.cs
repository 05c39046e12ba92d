/*
 * Holds one colour in DeviceCMYK as four ink amounts, each checked to 0..1 by its setter.
 * GetComponents passes them to the colour-space code in C, M, Y, K order.
 */
using System;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	public class PdfCmykColor : PdfColor
	{
		private double c;
		private double m;
		private double y;
		private double k;
		
		/// <summary>
		/// With c, m and y left at 0 and k set to 1, a new colour is full black ink.
		/// </summary>
		public PdfCmykColor() : base(new PdfCmykColorSpace()) 
		{
			this.k = 1.0;
		}

		/// <summary>
		/// Assigns the fields directly, so these values skip the 0..1 checks the setters apply.
		/// </summary>
		public PdfCmykColor(double c, double m, double y, double k) : this() 
		{
			this.c = c;
			this.m = m;
			this.y = y;
			this.k = k;
		}

		public double C
		{
			get { return this.c; }

			set
			{
				if (value < 0 || value > 1.0)
				{
					throw new ArgumentOutOfRangeException("C", "Value must be between 0 and 1");
				}

				this.c = value;
			}
		}

		public double M
		{
			get { return this.m; }

			set
			{
				if (value < 0 || value > 1.0)
				{
					throw new ArgumentOutOfRangeException("M", "Value must be between 0 and 1");
				}

				this.m = value;
			}
		}

		public double Y
		{
			get { return this.y; }

			set
			{
				if (value < 0 || value > 1.0)
				{
					throw new ArgumentOutOfRangeException("Y", "Value must be between 0 and 1");
				}

				this.y = value;
			}
		}

		public double K
		{
			get { return this.k; }

			set
			{
				if (value < 0 || value > 1.0)
				{
					throw new ArgumentOutOfRangeException("K", "Value must be between 0 and 1");
				}

				this.k = value;
			}
		}

		public override bool Equals(object obj)
		{
			PdfCmykColor o = obj as PdfCmykColor;
			if (o == null)
			{
				return false;
			}

			// Compares the doubles exactly; the colour space is not compared.
			if (o.C == this.c && o.M == this.m && o.Y == this.y && o.K == this.k)
			{
				return true;
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Hashes a weighted sum of the four inks: c=1 with the rest 0 hashes 1000.0, and k=1
			// alone hashes 1.0. Equal colours give equal sums.
			return (this.c * 1000.0 + this.m * 100.0 + this.y * 10.0 + this.k).GetHashCode();
		}

		public override PdfColor Copy()
		{
			return new PdfCmykColor(this.c, this.m, this.y, this.k);
		}

		internal override int GetComponents(double[] color, int colorOffset)
		{
			color[colorOffset] = this.c;
			color[colorOffset + 1] = this.m;
			color[colorOffset + 2] = this.y;
			color[colorOffset + 3] = this.k;

			// Writes four values, matching the component count of PdfCmykColorSpace.
			return 4;
		}
	}
}
