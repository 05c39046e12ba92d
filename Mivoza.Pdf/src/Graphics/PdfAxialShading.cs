using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents axial shading PdfShading object.
	/// </summary>
	public class PdfAxialShading : PdfShading
	{
		private PdfFunction function = null;
		private PdfColor startColor = null;
		private PdfColor endColor = null;

		/// <summary>
		/// Creates new axial shading.
		/// </summary>
		public PdfAxialShading() : base()
		{
			// Shading type 2 marks this dictionary as axial.
			this.ShadingDictionary[PdfNames.ShadingType] = new PdfCosNumber(2d);
			// The default function is linear over [0,1] with exponent 1, so it interpolates evenly
			// from C0 to C1.
			PdfExponentialFunction function = new PdfExponentialFunction();
			function.Domain = new double[] { 0, 1 };
			function.Exponent = 1;
			// Function must be assigned before StartColor and EndColor, because their setters
			// throw unless Function is a PdfExponentialFunction.
			this.Function = function;
			this.StartColor = new PdfRgbColor(0, 0, 0);
			this.EndColor = new PdfRgbColor(1, 1, 1);
			// Coords holds four zeros, x0 y0 x1 y1, so StartPoint and EndPoint can write into the
			// array without creating it.
			this.ShadingDictionary[PdfNames.Coords] = new PdfCosArray(new double[4]);
		}

		internal PdfAxialShading(PdfCosDictionary dictionary) : base(dictionary) 
		{
			// When reading an existing dictionary, only a dictionary-valued Function entry is
			// loaded; any other form leaves function null.
			PdfCosDictionary functionDictionary = dictionary[PdfNames.Function] as PdfCosDictionary;

			if (functionDictionary != null)
			{
				this.function = PdfFunction.CreateFromCosFunction(functionDictionary);
			}

			// Start and end colors are rebuilt only when a color space and an exponential function
			// are both present; otherwise they stay null.
			if (this.ColorSpace != null)
			{
				if (this.function != null)
				{
					PdfExponentialFunction exponentialFunction = this.function as PdfExponentialFunction;

					if (exponentialFunction != null)
					{
						this.startColor = this.ColorSpace.CreateColor(exponentialFunction.C0);
						this.endColor = this.ColorSpace.CreateColor(exponentialFunction.C1);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets PdfFunction that is used by this PdfAxialShading. Relevant only if ColorSpace is not null.
		/// </summary>
		public PdfFunction Function
		{
			get
			{
				return this.function;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Function", "Function cannot be null.");
				}
				this.function = value;
				// The function's own object is stored in the dictionary, so later changes to the
				// function show up in the saved shading.
				this.ShadingDictionary[PdfNames.Function] = this.function.FunctionDictionary;
			}
		}

		/// <summary>
		/// Gets or sets PdfPoint that represents start point of the shading. The PdfPoint coordinates are in shading coordinate system.
		/// </summary>
		public PdfPoint StartPoint
		{
			get
			{
				PdfPoint ans = null;

				PdfCosArray array = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;

				if (array != null)
				{
					// This assumes Coords has at least four entries; a shorter array loaded from a
					// document throws IndexOutOfRangeException.
					double[] coords = array.ToDoubleArray();
					ans = new PdfPoint(coords[0], coords[1]);
				}

				return ans;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("StartPoint cannot be null.");
				}

				// There is no check that Coords exists; the setter relies on the constructor
				// having created the array.
				PdfCosArray array = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;

				array[0] = new PdfCosNumber(value.X);
				array[1] = new PdfCosNumber(value.Y);
			}
		}

		/// <summary>
		/// Gets or sets PdfPoint that represents end point of the shading. The PdfPoint coordinates are in shading coordinate system.
		/// </summary>
		public PdfPoint EndPoint
		{
			get
			{
				PdfPoint ans = null;

				PdfCosArray array = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;

				if (array != null)
				{
					double[] coords = array.ToDoubleArray();
					ans = new PdfPoint(coords[2], coords[3]);
				}

				return ans;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EndPoint cannot be null.");
				}

				PdfCosArray array = this.ShadingDictionary[PdfNames.Coords] as PdfCosArray;

				array[2] = new PdfCosNumber(value.X);
				array[3] = new PdfCosNumber(value.Y);
			}
		}

		/// <summary>
		/// Gets or sets array of two values that represent the interval that limits the [0;1] domain of the shading function used by this PdfAxialShading.
		/// </summary>
		public double[] Domain
		{
			get
			{
				double[] ans = null;

				PdfCosArray array = this.ShadingDictionary[PdfNames.Domain] as PdfCosArray;

				if (array != null)
				{
					ans = array.ToDoubleArray();
				}

				return ans;
			}
			set
			{
				if (value != null)
				{
					if (value.Length != 2)
					{
						throw new ArgumentOutOfRangeException("Domain", "Domain array must have 2 elements.");
					}

					// Each bound is clamped to [0,1] in place, which also changes the caller's
					// array. For example, {-0.5, 2} becomes {0, 1}. The two bounds are not ordered
					// against each other.
					if (value[0] < 0)
					{
						value[0] = 0;
					}

					if (value[0] > 1)
					{
						value[0] = 1;
					}

					if (value[1] < 0)
					{
						value[1] = 0;
					}

					if (value[1] > 1)
					{
						value[1] = 1;
					}

					this.ShadingDictionary[PdfNames.Domain] = new PdfCosArray(value);
				}
				else
				{
					// Assigning null removes the Domain entry from the dictionary.
					this.ShadingDictionary[PdfNames.Domain] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets PdfColor that represents start axial shade color. Relevant only if Function is of PdfExponentialFunction type.
		/// </summary>
		public PdfColor StartColor
		{
			get { return this.startColor; }
			
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("StartColor", "StartColor cannot be null.");
				}

				this.startColor = value;
				// ColorSpace follows the most recently assigned color, so StartColor and EndColor
				// should use the same color space.
				this.ColorSpace = this.startColor.ColorSpace;

				// At this point the color and color space have already been changed, even if the
				// check below then throws.
				PdfExponentialFunction exponentialFunction = this.Function as PdfExponentialFunction;

				if (exponentialFunction == null)
				{
					throw new ArgumentException("StartColor can be set only when the shading function is a PdfExponentialFunction object.");
				}

				exponentialFunction.C0 = this.startColor.Components;
			}
		}

		/// <summary>
		/// Gets or sets PdfColor that represents end axial shade color. Relevant only if Function is of PdfExponentialFunction type.
		/// </summary>
		public PdfColor EndColor
		{
			get { return this.endColor; }

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("EndColor", "EndColor cannot be null.");
				}

				this.endColor = value;
				this.ColorSpace = this.endColor.ColorSpace;

				PdfExponentialFunction exponentialFunction = this.Function as PdfExponentialFunction;

				if (exponentialFunction == null)
				{
					throw new ArgumentException("EndColor can be set only when the shading function is a PdfExponentialFunction object.");
				}

				exponentialFunction.C1 = this.endColor.Components;
			}
		}

		/// <summary>
		/// Gets or sets value that indicates weither shading of the axial shading object should be extended beyond starting point.
		/// </summary>
		public bool ExtendStart
		{
			get
			{
				bool ans = false;

				// This reads /Extend by name, while the other accessors use PdfNames.Extend.
				PdfCosArray array = this.ShadingDictionary.GetKeyValueAsArray("/Extend", null);

				if (array != null)
				{
					// Fewer than two entries is treated as false for both ends.
					if (array.Length >= 2)
					{
						PdfCosBoolean val = array[0] as PdfCosBoolean;

						if (val != null)
						{
							ans = val.Value;
						}
					}
				}
				return ans;
			}
			set
			{
				PdfCosArray array = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;

				if (array == null)
				{
					array = new PdfCosArray();
					array.Add(new PdfCosBoolean(false));
					array.Add(new PdfCosBoolean(false));

					this.ShadingDictionary[PdfNames.Extend] = array;
				}

				// A one-entry array is padded to two entries so that index 1 exists.
				if (array.Length == 1)
				{
					array.Add(new PdfCosBoolean(false));
				}

				if (array != null)
				{
					array[0] = new PdfCosBoolean(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets value that indicates weither shading of the axial shading object should be extended beyond ending point.
		/// </summary>
		public bool ExtendEnd
		{
			get
			{
				bool ans = false;

				PdfCosArray array = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;

				if (array != null)
				{
					if (array.Length >= 2)
					{
						PdfCosBoolean val = array[1] as PdfCosBoolean;

						if (val != null)
						{
							ans = val.Value;
						}
					}
				}
				return ans;
			}
			set
			{
				PdfCosArray array = this.ShadingDictionary[PdfNames.Extend] as PdfCosArray;

				if (array == null)
				{
					array = new PdfCosArray();
					array.Add(new PdfCosBoolean(false));
					array.Add(new PdfCosBoolean(false));

					this.ShadingDictionary[PdfNames.Extend] = array;
				}

				if (array.Length == 1)
				{
					array.Add(new PdfCosBoolean(false));
				}

				if (array != null)
				{
					array[1] = new PdfCosBoolean(value);
				}
			}
		}

		internal override void DisposeSymbol()
		{
			// Only RGB shadings are converted: the function is given the current color space and
			// the shading is then switched to gray. ColorSpace must not be null, and for the RGB
			// case neither may function.
			if (this.ColorSpace.Type == PdfColorSpaceType.Rgb)
			{
				this.function.SetIndexedFunctionInput(this.ColorSpace);
				this.ColorSpace = new PdfGrayColorSpace();
			}
		}
	}
}
