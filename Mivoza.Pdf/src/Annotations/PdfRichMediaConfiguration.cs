/*
 * Wraps a rich media configuration dictionary. MediaType maps the /Subtype name to and from
 * PdfRichMediaType, and Instances is built over an asset collection handed in at construction.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfRichMediaConfiguration
	{
		private PdfCosDictionary cosDictionary;

		private PdfRichMediaInstanceCollection instances;

		internal PdfCosDictionary ConfigurationDictionary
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
				// A missing /Subtype, one that is not a name, or a name outside the four below
				// reads as Unknown.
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
				// Unknown clears /Subtype instead of writing a name.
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

		public PdfRichMediaInstanceCollection Instances => instances;

		public PdfRichMediaConfiguration()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames.RichMediaConfiguration;
			// A new configuration starts as Flash and gets a fresh asset collection for its
			// instances.
			cosDictionary[PdfNames.Subtype] = PdfNames.Flash;
			instances = new PdfRichMediaInstanceCollection(this, new PdfRichMediaAssetCollection());
		}

		/// <summary>
		/// Used when parsing; the caller supplies the asset collection, which is handed on to the
		/// instance collection.
		/// </summary>
		internal PdfRichMediaConfiguration(PdfCosDictionary cosDictionary, PdfRichMediaAssetCollection assets)
		{
			this.cosDictionary = cosDictionary;
			instances = new PdfRichMediaInstanceCollection(this, assets);
		}
	}
}
