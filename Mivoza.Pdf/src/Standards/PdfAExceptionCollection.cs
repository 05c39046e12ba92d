/*
 * A read-only view of PDF/A exceptions that only this assembly can create.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Mivoza.Pdf.Standards {
	public class PdfAExceptionCollection : ReadOnlyCollection<PdfAException> {
		internal PdfAExceptionCollection(List<PdfAException> list): base(list)
{
}
	}
}
