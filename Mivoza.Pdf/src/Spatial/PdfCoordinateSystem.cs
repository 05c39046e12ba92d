using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Base class of the coordinate systems of a geospatial measure; it holds the coordinate
	/// system dictionary.
	/// </summary>
	public abstract class PdfCoordinateSystem
	{
		internal PdfCosDictionary cosCoodinateSystem;

		/// <summary>
		/// Initializes a new instance of the PdfCoordinateSystem class with an empty dictionary.
		/// </summary>
		protected PdfCoordinateSystem()
		{
			cosCoodinateSystem = new PdfCosDictionary();
		}
	}
}
