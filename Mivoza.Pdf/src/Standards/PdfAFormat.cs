namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Specifies PDF/A format.
	/// </summary>
	public enum PdfAFormat
	{
		/// <summary>
		/// Indicates PDF/A-1b format.
		/// </summary>
		PdfA1b = 0,

		/// <summary>
		/// Indicates PDF/A-2a format.
		/// </summary>
		PdfA2a = 1,

		/// <summary>
		/// Indicates PDF/A-2b format.
		/// </summary>
		PdfA2b = 2,

		/// <summary>
		/// Indicates PDF/A-2u format.
		/// </summary>
		PdfA2u = 3,

		/// <summary>
		/// Indicates PDF/A-3a format.
		/// </summary>
		PdfA3a = 4,

		/// <summary>
		/// Indicates PDF/A-3b format.
		/// </summary>
		PdfA3b = 5,

		/// <summary>
		/// Indicates PDF/A-3u format.
		/// </summary>
		PdfA3u = 6
	}
}
