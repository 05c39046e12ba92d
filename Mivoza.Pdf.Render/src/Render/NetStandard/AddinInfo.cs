/*
 * Base class whose two virtual members do nothing: DetachDatabase leaves x and y as given and
 * returns 0, and AllocateCommand ignores its argument.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// AddinInfo.cs
	/// </summary>
	/// <exclude />
	internal class AddinInfo
	{
		#region Instance Methods

		internal virtual int DetachDatabase(ref double x, ref double y)
		{
			return 0;
		}

		internal virtual void AllocateCommand(int c)
		{
		}

		#endregion
	}
}
