namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// Path item commands beyond those named in GraphicPathItem.
	/// </summary>
	internal static class GraphicPathCommand
	{
		/// <summary>
		/// A placeholder first item with no points; it draws nothing and RemoveFirstItem drops it
		/// once the real items follow.
		/// </summary>
		internal const byte Unknown = GraphicPathItem.CmdStop;
	}
}
