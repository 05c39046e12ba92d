using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Remote go-to action: jumps to a destination in another PDF file.
	/// </summary>
	public class PdfRemoteGoToAction : PdfAction
	{
		/// <summary>
		/// Creates the action.
		/// </summary>
		public PdfRemoteGoToAction()
		{
			base.CosAction[PdfNames.S] = new PdfCosName("/GoToR");
		}

		internal PdfRemoteGoToAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}

		/// <summary>
		/// Gets or sets the other file.
		/// </summary>
		public string FileName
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
