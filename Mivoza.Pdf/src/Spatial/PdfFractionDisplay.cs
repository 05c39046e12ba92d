using System;

namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Specifies PDF fraction display mode.
	/// </summary>
	public enum PdfFractionDisplay
    {
		/// <summary>
		/// Displays as decimal fraction.
		/// </summary>
		Decimal = 0,

		/// <summary>
		/// Displays as vulgar fraction.  
		/// </summary>
		Fraction = 1,

		/// <summary>
		/// Displays rounded whole number. 
		/// </summary>
		Round = 2,

		/// <summary>
		/// Displays truncated whole number. 
		/// </summary>
		Truncate = 3
	}
}
