using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A name the library uses for its own marker entries (for example "/XFSPDF:Type").
	/// </summary>
	internal class FileQueue : PdfCosName
	{
		internal FileQueue(string value)
			: base(value)
		{
		}
	}
}
