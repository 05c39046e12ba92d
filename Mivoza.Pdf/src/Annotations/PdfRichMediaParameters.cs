/*
 * Wraps a rich media parameters dictionary whose one exposed value, Variables, is stored under
 * /FlashVars.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfRichMediaParameters
	{
		private PdfCosDictionary cosDictionary;

		internal PdfCosDictionary DisconnectSelection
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

		public string Variables
		{
			get
			{
				return cosDictionary.GetKeyValueAsString("/FlashVars", "");
			}
			set
			{
				// A null value is stored as an empty string, so the entry stays present.
				cosDictionary[PdfNames.FlashVars] = new PdfCosString(value ?? "");
			}
		}

		public PdfRichMediaParameters()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames.RichMediaParams;
			// A new dictionary is given /Type, /Binding and an empty /FlashVars up front.
			cosDictionary[PdfNames.Binding] = PdfNames.Background;
			cosDictionary[PdfNames.FlashVars] = new PdfCosString("");
		}

		internal PdfRichMediaParameters(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
		}
	}
}
