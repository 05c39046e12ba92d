using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Reset-form action: sets form fields back to their default values.
	/// </summary>
	public class PdfResetFormAction : PdfAction
	{
		/// <summary>
		/// Creates the action.
		/// </summary>
		public PdfResetFormAction()
		{
			base.CosAction[PdfNames.S] = new PdfCosName("/ResetForm");
		}

		internal PdfResetFormAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}
	}
}
