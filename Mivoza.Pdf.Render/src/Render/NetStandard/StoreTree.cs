/*
 * Base class with four virtual members that do nothing: FormatBookmark returns 0 and leaves x and
 * y as given.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
	/// StoreTree.cs
	/// </summary>
	/// <exclude />
	internal class StoreTree
	{
		#region Instance Methods

		internal virtual void ClearGroup(double x, double y, int ah)
		{
		}

		internal virtual void SearchSymbol(int c)
		{
		}

		internal virtual int FormatBookmark(ref double x, ref double y)
		{
			return 0;
		}

		internal virtual void SearchView()
		{
		}

		#endregion
	}
}
