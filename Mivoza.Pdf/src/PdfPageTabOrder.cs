using System;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Tab order of the annotations of a page (/Tabs: first letter of the member name).
	/// </summary>
	public enum PdfPageTabOrder
	{
		Row,
		Column,
		Structure,
		Annotations,
		Widgets
	}
}
