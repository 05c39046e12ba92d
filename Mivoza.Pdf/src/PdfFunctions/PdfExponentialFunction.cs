/*
 * Wraps a PDF type 2 (exponential interpolation) function whose C0, C1 and N values live in the
 * shared function dictionary. The properties read and write those entries directly.
 * FunctionOutputCount falls back from Range to the lengths of C0 and C1. Calculate evaluates C0 +
 * x^N × (C1 − C0) for each output, clamping x to Domain and each result to Range.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.PdfFunctions
{
	public class PdfExponentialFunction : PdfFunction
	{
		internal PdfExponentialFunction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		public PdfExponentialFunction()
		{
			FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		/// <summary>
		/// The flag's value is not read. Any call gives a domain of [0, 1], four [0, 1] output
		/// ranges, exponent 1 and four zero C0 values, with C1 left absent.
		/// </summary>
		internal PdfExponentialFunction(bool newObject) : this()
		{
			this.Domain = new double[]  { 0 , 1 };
			this.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 } ;
			this.Exponent = 1;
			this.C0 = new double[] { 0, 0, 0, 0 };

			FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		public PdfExponentialFunction(double[] c0, double[] c1, int exponent)
		{
			this.C0 = c0;
			this.C1 = c1;
			this.Exponent = exponent;

			FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
		}

		public double[] C0
		{
			get
			{
				double[] c0 = null;

				PdfCosArray c0Array = FunctionDictionary[PdfNames.C0] as PdfCosArray;

				if (c0Array != null)
				{
					c0 = c0Array.ToDoubleArray();
				}

				return c0;
			}

			set
			{
				if (value != null)
				{
					FunctionDictionary[PdfNames.C0] = new PdfCosArray(value);
				}
				else
				{
					FunctionDictionary[PdfNames.C0] = null;
				}
			}
		}

		public double[] C1
		{
			get
			{
				double[] c1 = null;

				PdfCosArray c1Array = FunctionDictionary[PdfNames.C1] as PdfCosArray;

				if (c1Array != null)
				{
					c1 = c1Array.ToDoubleArray();
				}

				return c1;
			}

			set
			{
				if (value != null)
				{
					FunctionDictionary[PdfNames.C1] = new PdfCosArray(value);
				}
				else
				{
					FunctionDictionary[PdfNames.C1] = null;
				}
			}
		}

		public double Exponent
		{
			get
			{
				// A missing N reads as 0. Math.Pow then gives 1 for every x, so every output
				// equals C1.
				return FunctionDictionary.GetKeyValueAsNumber("/N", 0);
			}

			set
			{
				FunctionDictionary[PdfNames.N] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// For example, no Range and a C0 of three values give 3; with neither C0 nor C1 the count
		/// is 1.
		/// </summary>
		internal override int FunctionOutputCount
		{
			get
			{
				int outputCount = base.FunctionOutputCount;

				if (outputCount == 0)
				{
					double[] c0 = this.C0;

					if (c0 != null)
					{
						outputCount = c0.Length;
					}
					else
					{
						double[] c1 = this.C1;

						if (c1 != null)
						{
							outputCount = c1.Length;
						}
						else
						{
							outputCount = 1;
						}
					}
				}

				return outputCount;
			}
		}

		/// <summary>
		/// C0 and C1 default to all zeros and all ones. So with no C0 or C1 and N = 2, an input of
		/// 0.5 gives 0.25. Only the first input value is used.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override double[] Calculate(double[] input)
		{
			int outputCount = this.FunctionOutputCount;
			double[] c0 = this.C0;

			if (c0 == null)
			{
				c0 = new double[outputCount];
			}

			double[] c1 = this.C1;

			if (c1 == null)
			{
				c1 = new double[outputCount];

				for (int i = 0; i < c1.Length; i++)
				{
					c1[i] = 1.0;
				}
			}

			double[] range = this.Range;

			if (range == null)
			{
				// With no Range, outputs are not clamped.
				range = new double[2 * outputCount];

				for (int i = 0; i < range.Length; i += 2)
				{
					range[i] = double.NegativeInfinity;
					range[i + 1] = double.PositiveInfinity;
				}
			}

			double[] domain = this.Domain;
			double exponent = this.Exponent;
			double x = input[0];

			if (domain != null && domain.Length >= 2)
			{
				// With Domain [0, 1], an input of 1.5 becomes 1 and an input of -0.2 becomes 0.
				x = x > domain[1] ? domain[1] : x < domain[0] ? domain[0] : x;
			}

			double o = (Math.Pow(x, exponent));
			double[] output = new double[outputCount];

			for (int j = 0; j < outputCount; j++)
			{
				// A C0 or C1 shorter than the output count contributes 0 for each missing entry.
				double c0j = j < c0.Length ? c0[j] : 0;
				double c1j = j < c1.Length ? c1[j] : 0;
				output[j] = c0j + o * (c1j - c0j);

				// Only outputs that have a full Range pair are clamped.
				if (2 * j + 1 < range.Length)
				{
					output[j] = output[j] > range[2 * j + 1] ? range[2 * j + 1] : output[j] < range[2 * j] ? range[2 * j] : output[j];
				}
			}

			return output;
		}
	}
}
