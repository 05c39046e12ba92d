/*
 * Base for pattern types, plus a factory that rebuilds a pattern from a parsed pattern dictionary.
 * CreateFromDictionary branches on PatternType and, for tiling patterns, on PaintType.
 * Unrecognised values, or a shading pattern without a Shading dictionary, yield null. Subclasses
 * override BatchBuildMenu to expose the container holding their entries; the base returns null.
 */
namespace Mivoza.Pdf.Graphics
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.NetStandard;

	public abstract class PdfPattern
	{
		#region Constructors

		protected PdfPattern()
		{
		}

		#endregion



		#region Methods

		internal static PdfPattern CreateFromDictionary(PdfCosDictionary patternDictionary)
		{
			PdfPattern pattern = null;

			switch (patternDictionary.GetKeyValueAsInt(PdfNames.PatternType, 0))
			{
				case 1:
					{
						var patternForm = new PdfFormXObject(patternDictionary as PdfCosStream);

						switch (patternDictionary.GetKeyValueAsInt(PdfNames.PaintType, 0))
						{
							case 1:
								// The container the constructor builds is replaced at once by a
								// form over the parsed stream, so the parsed entries define the
								// pattern rather than the constructor's.
								pattern = new PdfColoredTilingPattern(1, 1);
								(pattern as PdfColoredTilingPattern).PatternContainer = patternForm;
								break;

							case 2:
								pattern = new PdfUncoloredTilingPattern(1, 1);
								(pattern as PdfUncoloredTilingPattern).PatternContainer = patternForm;
								break;
						}
					}
					break;

				case 2:
					{
						var shadingDictionary = patternDictionary[PdfNames.Shading] as PdfCosDictionary;

						if (shadingDictionary != null)
						{
							pattern = new PdfShadingPattern(PdfShading.CreateFromCosDictionary(shadingDictionary));
						}
					}
					break;
			}

			return pattern;
		}

		#endregion



		#region Properties

		internal virtual PdfCosDictionaryContainer BatchBuildMenu
		{
			get
			{
				return null;
			}
		}

		#endregion
	}
}
