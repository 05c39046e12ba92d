using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// Launch action: opens a file or starts an application.
	/// </summary>
	public class PdfLaunchAction : PdfAction
	{
		/// <summary>
		/// Creates the action.
		/// </summary>
		public PdfLaunchAction()
		{
			base.CosAction[PdfNames.S] = new PdfCosName("/Launch");
		}

		internal PdfLaunchAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}

		/// <summary>
		/// Gets or sets the file to open.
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
