namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Specifies PDF preferred display unit.
	/// </summary>
	public enum PdfPreferredDisplayUnit
    {
		/// <summary>
		/// Metre.
		/// </summary>
		Metre = 1,

		/// <summary>
		/// Kilometre.
		/// </summary>
		Kilometre = 2,

		/// <summary>
		/// International foot.
		/// </summary>
		Foot = 3,

		/// <summary>
		/// US survey foot.
		/// </summary>
		USFoot = 4,

		/// <summary>
		/// Statute mile.
		/// </summary>
		Mile = 5,

		/// <summary>
		/// Nautical mile.
		/// </summary>
		NauticalMile = 6,

		/// <summary>
		/// Square metre.
		/// </summary>
		SquareMetre = 101,

		/// <summary>
		/// Hectare.
		/// </summary>
		Hectare = 102,

		/// <summary>
		/// Square kilometre.
		/// </summary>
		SquareKilometre = 103,

		/// <summary>
		/// Square US foot.
		/// </summary>
		SquareUSFoot = 104,

		/// <summary>
		/// Acre.
		/// </summary>
		Acre = 105,

		/// <summary>
		/// Square mile.
		/// </summary>
		SquareMile = 106,

		/// <summary>
		/// Degree.
		/// </summary>
		Degree = 201,

		/// <summary>
		/// Grad.
		/// </summary>
		Grad = 202
	}
}
