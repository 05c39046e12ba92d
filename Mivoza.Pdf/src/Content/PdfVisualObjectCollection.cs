/*
 * Exposes visual objects as a read-only list that only code in this assembly can build.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Content
{
	public class PdfVisualObjectCollection : ReadOnlyCollection<PdfVisualObject>
	{
		#region Constructors.

		internal PdfVisualObjectCollection(IList<PdfVisualObject> list)
			: base(list)
		{
		}

		#endregion Constructors.
	}
}
