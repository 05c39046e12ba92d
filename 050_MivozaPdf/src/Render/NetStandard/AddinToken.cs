namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Names the fields of the mesh vertex reader.
	/// </summary>
	internal enum AddinToken
	{
		x,
		y,
		r,
		g,
		b,
		xmin,
		xmax,
		ymin,
		ymax,
		cmin,
		cmax,
		cspace,
		func,
		userData,
		nColorComponents,
		CoordBits,
		ColorBits,
		FlagBits,
		CoordMask,
		ColorMask,
		cache_x,
		cache_y,
		yarray,
		xbufs
	}
}
