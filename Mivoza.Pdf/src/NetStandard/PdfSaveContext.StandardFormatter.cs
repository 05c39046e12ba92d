using System;
using Mivoza.Pdf.Standards;

namespace Mivoza.Pdf.NetStandard
{
	internal partial class PdfSaveContext
	{
		private PdfStandardFormatter standardFormatter;

		/// <summary>
		/// The standard (for example PDF/A) the streamed save prepares the document for.
		/// </summary>
		internal PdfStandardFormatter StandardFormatter
		{
			get { return standardFormatter; }
			set { standardFormatter = value; }
		}
	}
}
