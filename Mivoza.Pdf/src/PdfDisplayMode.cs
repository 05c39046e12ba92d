using System;

namespace Mivoza.Pdf
{
	/// <summary>
	/// How the document is shown when opened (catalog /PageMode); the member names are the PDF names.
	/// </summary>
	public enum PdfDisplayMode
	{
		UseNone,
		UseOutlines,
		UseThumbs,
		FullScreen,
		UseOC,
		UseAttachments
	}
}
