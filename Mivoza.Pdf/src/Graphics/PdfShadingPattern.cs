/*
 * Shading pattern kept as a dictionary container with Type Pattern and PatternType 2. Setting
 * Shading or Matrix writes straight into that dictionary, which BatchBuildMenu exposes.
 */
namespace Mivoza.Pdf.Graphics
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	public class PdfShadingPattern : PdfPattern
	{
		#region Constructors

		public PdfShadingPattern()
		{
			this.patternDictionary = new PdfCosDictionaryContainer();
			this.patternDictionary[PdfNames.Type] = (PdfCosObject)PdfNames.Pattern;
			this.patternDictionary[PdfNames.PatternType] = (PdfCosObject)new PdfCosNumber(2);
		}

		public PdfShadingPattern(PdfShading shading)
			: this()
		{
			this.Shading = shading;
		}

		#endregion



		#region Properties

		internal override PdfCosDictionaryContainer BatchBuildMenu
		{
			get
			{
				return this.patternDictionary;
			}
		}

		private PdfCosDictionaryContainer patternDictionary;

		private PdfShading shading;

		public PdfShading Shading
		{
			get
			{
				return this.shading;
			}
			set
			{
				this.shading = value;
				
				// The /Shading entry follows the property: it holds the shading's dictionary when
				// a shading is set and null when it is cleared.
				if (this.shading != null)
				{
					this.patternDictionary[PdfNames.Shading] = this.shading.ShadingDictionary;
				}
				else
				{
					this.patternDictionary[PdfNames.Shading] = null;
				}
			}
		}

		public PdfMatrix Matrix
		{
			get
			{
				PdfMatrix matrix = null;
				PdfCosArray cosMatrix = this.patternDictionary[PdfNames.Matrix] as PdfCosArray;
				
				// Returns null when no /Matrix entry is present.
				if (cosMatrix != null)
				{
					matrix = new PdfMatrix(cosMatrix.ToDoubleArray());
				}

				return matrix;
			}
			set
			{
				PdfCosArray cosMatrix = null;

				if (value != null)
				{
					// Elements are stored in PDF order [a b c d e f] as M11, M12, M21, M22, TX,
					// TY; a null value writes a null /Matrix entry.
					cosMatrix = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
				}

				this.patternDictionary[PdfNames.Matrix] = cosMatrix;
			}
		}

		#endregion
	}
}
