using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// JavaScript action: a script run by the viewer.
	/// </summary>
	public class PdfJavaScriptAction : PdfAction
	{
		/// <summary>
		/// Creates the action.
		/// </summary>
		public PdfJavaScriptAction()
		{
			base.CosAction[PdfNames.S] = new PdfCosName("/JavaScript");
		}

		/// <summary>
		/// Creates a JavaScript action with the given script.
		/// </summary>
		public PdfJavaScriptAction(string script)
			: this()
		{
			Script = script;
		}

		internal PdfJavaScriptAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}

		/// <summary>
		/// Gets or sets the JavaScript code.
		/// </summary>
		public string Script
		{
			get
			{
				PdfCosObject value = base.CosAction["/JS"];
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
			set { base.CosAction["/JS"] = value == null ? null : new PdfCosString(value); }
		}
	}
}
