/*
 * Maps a go-to action's /D entry to a destination object and back.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
	public class PdfGoToAction : PdfAction
	{
		private PdfDestination destination;

		public PdfDestination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				// Assigning the same object again leaves /D untouched; a named destination is
				// written as its name object, any other as its array.
				if (destination != value)
				{
					destination = value;
					if (destination == null)
					{
						base.CosAction[PdfNames.D] = null;
					}
					else if (destination is PdfNamedDestination pdfNamedDestination)
					{
						base.CosAction[PdfNames.D] = pdfNamedDestination.NameObject;
					}
					else
					{
						base.CosAction[PdfNames.D] = destination.DestinationArray;
					}
				}
			}
		}

		public PdfGoToAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.GoTo;
		}

		internal PdfGoToAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
			if (cosAction[PdfNames.D] is PdfCosArray pdfCosArray)
			{
				// An array starting with a number becomes a page-number destination, otherwise a
				// direct page destination; a string becomes a named destination.
				if (pdfCosArray[0] is PdfCosNumber)
				{
					destination = new PdfPageNumberDestination(pdfCosArray);
				}
				else
				{
					destination = new PdfPageDirectDestination(pdfCosArray);
				}
			}
			else if (cosAction[PdfNames.D] is PdfCosString cosString)
			{
				destination = new PdfNamedDestination();
				(destination as PdfNamedDestination).NameObject = cosString;
			}
		}
	}
}
