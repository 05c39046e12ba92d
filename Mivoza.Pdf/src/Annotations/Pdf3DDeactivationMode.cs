using System;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// When a 3D annotation is deactivated (/D of the activation dictionary).
	/// </summary>
	public enum Pdf3DDeactivationMode
	{
		ExplicitDeactivation,
		PageClose,
		PageInvisible
	}
}
