/*
 * Exposes extracted words as a read-only list constructed only by code in this assembly.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public sealed class PdfTextWordCollection : ReadOnlyCollection<PdfTextWord>
	{
		internal PdfTextWordCollection(IList<PdfTextWord> list)
			: base(list)
		{
		}
	}
}
