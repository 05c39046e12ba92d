namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// PNG chunk types.
	/// </summary>
	internal class PngChunkType
	{
		/// <summary>
		/// IHDR chunks type.
		/// </summary>
		internal const int Ihdr = 1229472850;
		/// <summary>
		/// Idat chunks type.
		/// </summary>
		internal const int Idat = 1229209940;
		/// <summary>
		/// Trns chunks type.
		/// </summary>
		internal const int Trns = 1951551059;
		/// <summary>
		/// IEND chunks type.
		/// </summary>
		internal const int Iend = 1229278788;
		/// <summary>
		/// PLTE chunks type.
		/// </summary>
		internal const int Plte = 1347179589;
    }
}
