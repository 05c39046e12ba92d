/*
 * Exposes the segments of a path as a read-only list that only code in this assembly can
 * construct.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public class PdfPathItemCollection : ReadOnlyCollection<PdfPathItem>
	{
		#region Constructors.

		internal PdfPathItemCollection(IList<PdfPathItem> list)
			: base(list)
		{
		}

		#endregion Constructors.
	}
}
