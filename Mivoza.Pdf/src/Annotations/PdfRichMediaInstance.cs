/*
 * Wraps a rich media instance dictionary. MediaType maps /Subtype, Parameters writes /Params, and
 * Asset writes the asset's file specification dictionary under /Asset. When parsed, the instance
 * resolves its /Asset entry against the asset collection passed in, so where one matches it refers
 * to the same wrapper the collection holds.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfRichMediaInstance
	{
		private PdfCosDictionary cosDictionary;

		private PdfRichMediaParameters parameters;

		private PdfRichMediaAsset asset;

		internal PdfCosDictionary ConnectRegistry
		{
			get
			{
				return cosDictionary;
			}
			set
			{
				cosDictionary = value;
			}
		}

		public PdfRichMediaType MediaType
		{
			get
			{
				PdfRichMediaType result = PdfRichMediaType.Unknown;
				// Same mapping as the configuration's MediaType: anything other than these four
				// names reads as Unknown.
				if (cosDictionary[PdfNames.Subtype] is PdfCosName pdfCosName)
				{
					switch (pdfCosName.Value)
					{
					case "/3D":
						result = PdfRichMediaType.ThreeD;
						break;
					case "/Flash":
						result = PdfRichMediaType.Flash;
						break;
					case "/Sound":
						result = PdfRichMediaType.Sound;
						break;
					case "/Video":
						result = PdfRichMediaType.Video;
						break;
					}
				}
				return result;
			}
			set
			{
				if (value == PdfRichMediaType.Unknown)
				{
					cosDictionary[PdfNames.Subtype] = null;
					return;
				}
				switch (value)
				{
				case PdfRichMediaType.ThreeD:
					cosDictionary[PdfNames.Subtype] = PdfNames._3D;
					break;
				case PdfRichMediaType.Flash:
					cosDictionary[PdfNames.Subtype] = PdfNames.Flash;
					break;
				case PdfRichMediaType.Sound:
					cosDictionary[PdfNames.Subtype] = PdfNames.Sound;
					break;
				case PdfRichMediaType.Video:
					cosDictionary[PdfNames.Subtype] = PdfNames.Video;
					break;
				}
			}
		}

		public PdfRichMediaParameters Parameters
		{
			get
			{
				return parameters;
			}
			set
			{
				parameters = value;
				if (parameters != null)
				{
					// Writes the parameters' own dictionary, so later changes to Variables show up
					// under /Params.
					cosDictionary[PdfNames.Params] = parameters.DisconnectSelection;
				}
				else
				{
					cosDictionary[PdfNames.Params] = null;
				}
			}
		}

		public PdfRichMediaAsset Asset
		{
			get
			{
				return asset;
			}
			set
			{
				asset = value;
				if (asset != null)
				{
					cosDictionary[PdfNames.Asset] = asset.FileSpecification.Dictionary;
				}
				else
				{
					cosDictionary[PdfNames.Asset] = null;
				}
			}
		}

		public PdfRichMediaInstance()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames.RichMediaInstance;
			cosDictionary[PdfNames.Subtype] = PdfNames.Flash;
			// A new instance starts as Flash, with fresh parameters written into /Params through
			// the setter.
			Parameters = new PdfRichMediaParameters();
		}

		internal PdfRichMediaInstance(PdfCosDictionary cosDictionary, PdfRichMediaAssetCollection assets)
		{
			this.cosDictionary = cosDictionary;
			if (this.cosDictionary[PdfNames.Params] is PdfCosDictionary cosParams)
			{
				parameters = new PdfRichMediaParameters(cosParams);
			}
			PdfCosDictionary pdfCosDictionary = cosDictionary[PdfNames.Asset] as PdfCosDictionary;
			// Matches by == on the file specification dictionary; the loop does not stop early, so
			// if several assets match, the last one wins.
			for (int i = 0; i < assets.Count; i++)
			{
				if (assets[i].FileSpecification.Dictionary == pdfCosDictionary)
				{
					asset = assets[i];
				}
			}
			// When no asset matches, the dictionary is wrapped under the name "RichMediaAsset";
			// with no /Asset entry, Asset stays null.
			if (asset == null && pdfCosDictionary != null)
			{
				asset = new PdfRichMediaAsset("RichMediaAsset", pdfCosDictionary);
			}
		}
	}
}
