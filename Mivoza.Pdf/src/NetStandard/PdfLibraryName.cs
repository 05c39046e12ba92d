using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A name the library uses for its own marker entries (for example "/XFSPDF:Type").
	/// </summary>
	internal class PdfLibraryName : PdfCosName
	{
		internal PdfLibraryName(string value)
			: base(value)
		{
		}
	}
}
