using System;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A pair of counts or coordinates of the image decoder's tiling, for example the number of
	/// tiles across (variableToken) and down (rootSession).
	/// </summary>
	internal class NetworkResolver
	{
		internal int variableToken;
		internal int rootSession;
	}
}
