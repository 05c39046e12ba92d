namespace Mivoza.Pdf.Portfolios
{ 
	/// <summary>
	/// Specifies PDF portfolio display mode.
	/// </summary>
	public enum PdfPortfolioDisplayMode
	{
		/// <summary>
		/// Display details.
		/// </summary>
		Details = 0,

		/// <summary>
		/// Display tiles.
		/// </summary>
		Tile = 1,

		/// <summary>
		/// The portfolio should be hidden initially.
		/// </summary>
		Hidden = 2
	}
}
