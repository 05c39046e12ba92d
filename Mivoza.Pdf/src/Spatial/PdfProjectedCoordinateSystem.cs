using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Represents native projected coordinate system.
	/// </summary>
	public class PdfProjectedCoordinateSystem : PdfCoordinateSystem
	{
		/// <summary>
		/// Initializes a new instance of the PdfProjectedCoordinateSystem class.
		/// </summary>
		public PdfProjectedCoordinateSystem()
		{
			// The base class must already have created cosCoodinateSystem; this only stamps its
			// type name.
			cosCoodinateSystem[PdfNames.Type] = PdfNames.PROJCS;
		}

		/// <summary>
		/// Wraps an existing dictionary as is, without setting or checking its /Type.
		/// </summary>
		internal PdfProjectedCoordinateSystem(PdfCosDictionary projectedCoordinateSystem)
		{
			cosCoodinateSystem = projectedCoordinateSystem;
		}
	}
}
