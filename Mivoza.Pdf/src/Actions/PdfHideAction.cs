/*
 * Edits a hide action: FieldName maps to /T and Hide maps to /H.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public class PdfHideAction : PdfAction
	{
		public string FieldName
		{
			get
			{
				return base.CosAction.GetKeyValueAsString("/T", "");
			}
			set
			{
				base.CosAction[PdfNames.T] = new PdfCosString(value);
			}
		}

		public bool Hide
		{
			get
			{
				// An absent /H reads as true.
				return base.CosAction.GetKeyValueAsBool("/H", true);
			}
			set
			{
				base.CosAction[PdfNames.H] = new PdfCosBoolean(value);
			}
		}

		public PdfHideAction()
		{
			base.CosAction[PdfNames.S] = PdfNames.Hide;
		}

		internal PdfHideAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}
	}
}
