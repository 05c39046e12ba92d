/*
 * Exposes lines of extracted text as a read-only list built only inside the assembly.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public sealed class PdfTextLineCollection : ReadOnlyCollection<PdfTextLine>
	{
		internal PdfTextLineCollection(IList<PdfTextLine> list)
			: base(list)
		{
		}
	}
}
