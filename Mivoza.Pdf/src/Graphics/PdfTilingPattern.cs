/*
 * Base for tiling patterns, wrapping a form XObject whose stream dictionary also serves as the
 * pattern dictionary. The constructor turns the form into a pattern with the given cell size, and
 * Graphics draws into that cell. Width, Height, XStep, YStep and Matrix all read or write the
 * current container. Replacing PatternContainer therefore switches every property, and
 * BatchBuildMenu, over to the new object.
 */
namespace Mivoza.Pdf.Graphics
{
	using System.ComponentModel;

	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	public abstract class PdfTilingPattern : PdfPattern
	{
		#region Constructors

		public PdfTilingPattern(double width, double height)
		{
			this.patternContainer = new PdfFormXObject(width, height);
			this.patternContainer.ContentStreamContainer[PdfNames.Type] = (PdfCosObject)PdfNames.Pattern;
			this.patternContainer.ContentStreamContainer[PdfNames.Subtype] = null; // must be empty.
			this.patternContainer.ContentStreamContainer[PdfNames.PatternType] = (PdfCosObject)new PdfCosNumber(1);
			// Steps equal to the cell size make tiles abut without gaps: a 20-by-10 pattern
			// repeats every 20 units across and every 10 units up.
			this.patternContainer.ContentStreamContainer[PdfNames.TilingType] = (PdfCosObject)new PdfCosNumber(1);
			this.patternContainer.ContentStreamContainer[PdfNames.XStep] = (PdfCosObject)new PdfCosNumber(width);
			this.patternContainer.ContentStreamContainer[PdfNames.YStep] = (PdfCosObject)new PdfCosNumber(height);
		}

		#endregion

		
		
		#region Properties

		protected PdfFormXObject patternContainer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfFormXObject PatternContainer
		{
			get
			{
				return this.patternContainer;
			}
			set
			{
				this.patternContainer = value;
			}
		}

		internal override PdfCosDictionaryContainer BatchBuildMenu
		{
			get
			{
				return this.patternContainer.ContentStreamContainer;
			}
		}

		public PdfGraphics Graphics
		{
			get
			{
				return this.patternContainer.Graphics;
			}
		}

		public double Width
		{
			get
			{
				return this.patternContainer.Width;
			}
		}

		public double Height
		{
			get
			{
				return this.patternContainer.Height;
			}
		}

		public double XStep
		{
			get
			{
				// Returns 0 when the /XStep entry is absent; YStep does the same for /YStep.
				return this.patternContainer.ContentStreamContainer.GetKeyValueAsNumber("/XStep", 0);
			}
			set
			{
				this.patternContainer.ContentStreamContainer[PdfNames.XStep] = (PdfCosObject)new PdfCosNumber(value);
			}
		}

		public double YStep
		{
			get
			{
				return this.patternContainer.ContentStreamContainer.GetKeyValueAsNumber("/YStep", 0);
			}
			set
			{
				this.patternContainer.ContentStreamContainer[PdfNames.YStep] = (PdfCosObject)new PdfCosNumber(value);
			}
		}

		public PdfMatrix Matrix
		{
			get
			{
				PdfMatrix matrix = null;
				PdfCosArray cosMatrix = this.patternContainer.ContentStreamContainer[PdfNames.Matrix] as PdfCosArray;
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
					// Written as [M11 M12 M21 M22 TX TY]. A null value stores a null /Matrix
					// entry, and the getter then returns null.
					cosMatrix = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
				}

				this.patternContainer.ContentStreamContainer[PdfNames.Matrix] = (PdfCosObject)cosMatrix;
			}
		}

		#endregion
	}
}
