/*
 * Wraps a rich media content dictionary together with its asset collection and a configuration
 * collection that is built over those same assets.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfRichMediaContent
	{
		private PdfCosDictionary cosDictionary;

		private PdfRichMediaConfigurationCollection configurations;

		private PdfRichMediaAssetCollection assets;

		internal PdfCosDictionary ContentDictionary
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

		public PdfRichMediaConfigurationCollection Configurations => configurations;

		public PdfRichMediaAssetCollection Assets
		{
			get
			{
				return assets;
			}
			// The setter also writes the collection's dictionary under /Assets, which the
			// constructors rely on when they create a new collection.
			internal set
			{
				assets = value;
				if (assets != null)
				{
					cosDictionary[PdfNames.Assets] = assets.DisconnectSelection;
				}
				else
				{
					cosDictionary[PdfNames.Assets] = null;
				}
			}
		}

		public PdfRichMediaContent()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames.RichMediaContent;
			Assets = new PdfRichMediaAssetCollection();
			configurations = new PdfRichMediaConfigurationCollection(this, assets);
		}

		internal PdfRichMediaContent(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
			if (this.cosDictionary[PdfNames.Assets] is PdfCosDictionary cosAssets)
			{
				// An existing /Assets dictionary is wrapped through the field because it is
				// already in place; otherwise the property setter adds a new one.
				assets = new PdfRichMediaAssetCollection(cosAssets);
			}
			else
			{
				Assets = new PdfRichMediaAssetCollection();
			}
			configurations = new PdfRichMediaConfigurationCollection(this, assets);
		}
	}
}
