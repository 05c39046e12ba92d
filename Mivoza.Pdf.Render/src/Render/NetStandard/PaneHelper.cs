namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// PaneHelper.cs
	/// </summary>
	/// <exclude />
	internal class PaneHelper : DockingPaneConverter
	{
		#region Constructors

		/// <summary>
		/// A point that also carries an int, ah.
		/// </summary>
		internal PaneHelper(double x, double y, int ah) : base(x, y)
		{
			this.ah = ah;
		}

		#endregion

		#region Instance Data

		internal int ah;

		#endregion
	}
}
