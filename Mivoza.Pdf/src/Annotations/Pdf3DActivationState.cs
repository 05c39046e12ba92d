using System;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// State of the 3D artwork after activation (/AIS).
	/// </summary>
	public enum Pdf3DActivationState
	{
		Instantiated,
		Live
	}
}
