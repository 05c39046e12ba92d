namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Specifies interpolation mode used by PDF function.
	/// </summary>
	public enum PdfFunctionInterpolationMode
	{
		/// <summary>
		/// Linear interpolation.
		/// </summary>
		Linear = 1,

		/// <summary>
		/// Cubic spline interpolation. 
		/// </summary>
		CubicSpline = 3
	}
}
