using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents function based shading PdfShading object.
	/// </summary>
	public class PdfFunctionShading : PdfShading
	{
		private PdfFunction function = null;

		/// <summary>
		/// Creates new function based shading.
		/// </summary>
		public PdfFunctionShading() : base()
		{
			// Shading type 1 is function-based. No Function is set by default, so it must be
			// assigned before the shading is usable.
			this.ShadingDictionary[PdfNames.ShadingType] = new PdfCosNumber(1d);
		}

		internal PdfFunctionShading(PdfCosDictionary dictionary) : base(dictionary) 
		{
			PdfCosDictionary functionDictionary = dictionary[PdfNames.Function] as PdfCosDictionary;

			if (functionDictionary != null)
			{
				this.function = PdfFunction.CreateFromCosFunction(functionDictionary);
			}
		}

		/// <summary>
		/// Gets or sets PdfFunction that is used by this PdfFunctionShading. Relevant only if ColorSpace is not null.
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
				this.ShadingDictionary[PdfNames.Function] = this.function.FunctionDictionary;
			}
		}

		/// <summary>
		/// Gets or sets array of four values that represent the domain of the shading function, each clamped to [0;1].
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
					// Four values are required, and each is clamped to [0,1] in place, which
					// changes the caller's array. For example, {0, 3, -1, 0.5} becomes {0, 1, 0,
					// 0.5}.
					if (value.Length != 4)
					{
						throw new ArgumentOutOfRangeException("Domain", "Domain array must have 4 elements.");
					}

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

					if (value[2] < 0)
					{
						value[2] = 0;
					}

					if (value[2] > 1)
					{
						value[2] = 1;
					}

					if (value[3] < 0)
					{
						value[3] = 0;
					}

					if (value[3] > 1)
					{
						value[3] = 1;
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
		/// An array of six numbers specifying a transformation matrix mapping the coordinate system specified by the shading dictionary's Domain array and Function entry into the target coordinate system
		/// </summary>
		public double[] Matrix
		{
			get
			{
				double[] ans = null;

				PdfCosArray array = this.ShadingDictionary[PdfNames.Matrix] as PdfCosArray;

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
					// Only the length is checked; any six values are stored unchanged. Assigning
					// null removes the entry.
					if (value.Length != 6)
					{
						throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 6 elements.");
					}

					this.ShadingDictionary[PdfNames.Matrix] = new PdfCosArray(value);
				}
				else
				{
					this.ShadingDictionary[PdfNames.Matrix] = null; 
				}
			}
		}
	}
}
