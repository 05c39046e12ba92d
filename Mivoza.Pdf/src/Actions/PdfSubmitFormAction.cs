using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Submit-form action: sends the form field values to a URL.
	/// </summary>
	public class PdfSubmitFormAction : PdfAction
	{
		/// <summary>
		/// Creates the action.
		/// </summary>
		public PdfSubmitFormAction()
		{
			base.CosAction[PdfNames.S] = new PdfCosName("/SubmitForm");
		}

		internal PdfSubmitFormAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}

		/// <summary>
		/// Gets or sets the address the data is sent to.
		/// </summary>
		public string URL
		{
			get
			{
				PdfCosObject value = base.CosAction["/F"];
				PdfCosStream stream = value as PdfCosStream;
				if (stream != null)
				{
					byte[] data = stream.Stream;
					return PdfTokenConverter.DecodeTextString(data, 0, data.Length);
				}
				PdfCosDictionary fileSpecification = value as PdfCosDictionary;
				if (fileSpecification != null)
				{
					return fileSpecification.GetKeyValueAsString("/F", "");
				}
				return value != null ? value.ToString() : "";
			}
			set { base.CosAction["/F"] = value == null ? null : new PdfCosString(value); }
		}
	}
}
