namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Holds a set of integer layout settings.
	/// </summary>
	internal class RasterEdge
	{
		internal int variableToken;
		internal int rootSession;
		internal int userDataLength;
		internal int propStoreMap;
		internal int generatorAvailable;
		internal int captionHandle;
		internal int urlHandle;
		internal int propStoreInstance;
		internal int activeHandler;
	}
}
