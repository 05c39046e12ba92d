using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Represents a Stitching function.
	/// </summary>
	public class PdfStitchingFunction : PdfFunction
	{
		internal PdfStitchingFunction(PdfCosDictionary cosDictionary)
			:base(cosDictionary)
		{
			// A missing Functions array is written into the dictionary so the collection and
			// dictionary share one array.
			PdfCosArray functionsArray = _cosDictionary[PdfNames.Functions] as PdfCosArray;

			if (functionsArray == null)
			{
				functionsArray = new PdfCosArray();

				_cosDictionary[PdfNames.Functions] = functionsArray;
			}

			functions = new PdfFunctionCollection(functionsArray);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfStitchingFunction"/> class.
		/// </summary>
		public PdfStitchingFunction()
		{
			PdfCosArray functionsArray = new PdfCosArray();

			_cosDictionary[PdfNames.Functions] = functionsArray;

			functions = new PdfFunctionCollection(functionsArray);

			// Type 3 is the stitching function type.
			_cosDictionary[PdfNames.FunctionType] = new PdfCosNumber(3);
		}

		/// <summary>
		/// Gets the functions collection.
		/// </summary>
		public PdfFunctionCollection Functions
		{
			get
			{
				return functions;
			}
		}

		/// <summary>
		/// Gets or sets array of numbers defining the partition of the domain into subdomains.
		/// set value to null throw <see cref="ArgumentNullException">ArgumnetNullException</see>.
		/// </summary>
		public double[] Bounds
		{
			get
			{
				double[] bounds = null;

				PdfCosArray boundsArray = _cosDictionary[PdfNames.Bounds] as PdfCosArray;

				if (boundsArray != null)
					bounds = boundsArray.ToDoubleArray();

				return bounds;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException(nameof(Bounds));

				_cosDictionary[PdfNames.Bounds] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets an array of numbers mapping each subdomain defined by Bounds to the domain of the corresponding input function.
		/// set value to null throw <see cref="ArgumentNullException">ArgumnetNullException</see>.
		/// </summary>
		public double[] Encode
		{
			get
			{
				double[] encodes = null;

				PdfCosArray encodesArray = _cosDictionary[PdfNames.Encode] as PdfCosArray;

				if (encodesArray != null)
					encodes = encodesArray.ToDoubleArray();

				return encodes;
			}
			set
			{
				if(value == null)
					throw new ArgumentNullException(nameof(Encode));

				_cosDictionary[PdfNames.Encode] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Calculates function's result.
		/// </summary>
		/// <param name="input">Input values array.</param>
		/// <returns>Calculation result.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override double[] Calculate(double[] input)
		{

			int functionsCount = functions.Count;
			double[] b = Bounds;
			double[] domain = Domain;

			double[] encode = Encode;

			if (encode == null)
			{
				// With no Encode entry, every subdomain maps to [0, 1]. Three functions give {0,
				// 1, 0, 1, 0, 1}.
				encode = new double[2 * functionsCount];

				for (int i = 0; i < functionsCount; i++)
				{
					encode[2 * i] = 0;
					encode[2 * i + 1] = 1;
				}
			}

			// Only the first input is clamped to Domain, and the caller's array is changed in
			// place before being passed on.
			input[0] = input[0] > domain[1] ? domain[1] : (input[0] < domain[0] ? domain[0] : input[0]);

			int k;

			// Picks the first subdomain whose upper bound exceeds the input, or the last one if
			// none does. An input equal to a bound falls into the next subdomain. With Bounds
			// {0.3, 0.7}, 0.5 selects k = 1, covering [0.3, 0.7].
			for (k = 0; k < functionsCount - 1; k++)
			{
				if (input[0] < b[k])
					break;
			}

			double domainMin, domainMax;

			// A single function has no bounds, so it covers the whole domain.
			if (k == 0 && functionsCount == 1)
			{
				domainMin = domain[0];
				domainMax = domain[1];
			}
			else if (k == 0)
			{
				domainMin = domain[0];
				domainMax = b[0];
			}
			else if (k == functionsCount - 1)
			{
				domainMin = b[functionsCount - 2];
				domainMax = domain[1];
			}
			else
			{
				domainMin = b[k - 1];
				domainMax = b[k];
			}

			input[0] = MathExtensions.EncodeValue(input[0], domainMin, domainMax, encode[2*k], encode[2*k+1]);

			return functions[k].Calculate(input);
		}

		internal override void ConvertToGray(PdfColorSpace parentColorSpace)
		{
			if (parentColorSpace.Type == PdfColorSpaceType.Rgb)
			{
				double[] range = Range;

				if (range.Length == 6)
				{
					double[] yRange = new double[2];

					// Each channel's min and max are weighted with luma coefficients to give a
					// single gray range.
					yRange[0] = 0.2126 * range[0] + 0.7152 * range[2] + 0.0722 * range[4];
					yRange[1] = 0.2126 * range[1] + 0.7152 * range[3] + 0.0722 * range[5];

					Range = yRange;
				}
			}

			// Child functions are converted after this function's own range.
			for (int i = 0; i < functions.Count; i++)
			{
				functions[i].ConvertToGray(parentColorSpace);
			}
		}

		protected PdfFunctionCollection functions;
	}
}
