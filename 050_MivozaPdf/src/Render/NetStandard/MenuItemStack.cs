namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Names the vertex fields: position and RGB.
	/// </summary>
	internal enum MenuItemStack
	{
		x,
		y,
		r,
		g,
		b
	}
}
