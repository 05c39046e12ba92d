using System;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Animation style of 3D artwork (/Subtype of the animation dictionary).
	/// </summary>
	public enum Pdf3DAnimationStyle
	{
		None,
		Linear,
		Oscillating
	}
}
