using System;

namespace Mivoza.Pdf.Redaction
{
	/// <summary>
	/// Specifies type of the PDF content redaction operation.
	/// </summary>
	[Flags]
	public enum PdfContentRedactType
    {
		/// <summary>
		/// Redacts the content area containing text.
		/// </summary>
		Text = 1,

		/// <summary>
		/// Redacts the content area containing images.
		/// </summary>
		Image = 2
	}
}
