using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// URI action: opens a web address.
	/// </summary>
	public class PdfUriAction : PdfAction
	{
		/// <summary>
		/// Creates the action.
		/// </summary>
		public PdfUriAction()
		{
			base.CosAction[PdfNames.S] = new PdfCosName("/URI");
		}

		internal PdfUriAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}

		/// <summary>
		/// Gets or sets the address.
		/// </summary>
		public string URI
		{
			get { return base.CosAction.GetKeyValueAsString("/URI", ""); }
			set { base.CosAction["/URI"] = value == null ? null : new PdfCosString(value); }
		}
	}
}
