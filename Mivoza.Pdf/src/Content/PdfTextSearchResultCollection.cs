/*
 * Exposes search hits as a read-only list whose construction is limited to code in this assembly.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public sealed class PdfTextSearchResultCollection : ReadOnlyCollection<PdfTextSearchResult>
	{
		internal PdfTextSearchResultCollection(IList<PdfTextSearchResult> list)
			: base(list)
		{
		}
	}
}
