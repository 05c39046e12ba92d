/*
 * Gives a read-only view over a list of colour spaces; it wraps the list without copying it, so
 * later changes to the list show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics
{
	public class PdfColorSpaceCollection : ReadOnlyCollection<PdfColorSpace>
	{
        internal PdfColorSpaceCollection(IList<PdfColorSpace> parameters) : base(parameters)
		{
		}
	}
}
