namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Specifies PDF/UA format.
	/// </summary>
	public enum PdfUAFormat
	{
		/// <summary>
		/// Indicates PDF/UA-1 format.
		/// </summary>
		PdfUA1 = 0
	}
}
