namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Specifies PDF point data type.
	/// </summary>
	public enum PdfPointDataType
	{
		/// <summary>
		/// Latitude.
		/// </summary>
		Latitude = 0,

		/// <summary>
		/// Longitude.
		/// </summary>
		Longitude = 1,

		/// <summary>
		/// Altitude.
		/// </summary>
		Altitude = 2
	}
}
