using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Named action: runs a predefined viewer command (NextPage, PrevPage, FirstPage, LastPage).
	/// </summary>
	public class PdfNamedAction : PdfAction
	{
		/// <summary>
		/// Creates the action.
		/// </summary>
		public PdfNamedAction()
		{
			base.CosAction[PdfNames.S] = new PdfCosName("/Named");
		}

		internal PdfNamedAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}

		/// <summary>
		/// Gets or sets the command name without its slash, for example "NextPage".
		/// </summary>
		public string Name
		{
			get { return base.CosAction.GetKeyValueAsString("/N", "/").Substring(1); }
			set { base.CosAction[PdfNames.N] = new PdfCosName("/" + value); }
		}
	}
}
