using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The /EF dictionary of a file specification, holding the embedded file stream under /F.
	/// </summary>
	internal class PdfEmbeddedFileDictionary
	{
		private PdfCosDictionary efDictionary;
		private PdfEmbeddedFileStream embeddedFile;

		internal PdfEmbeddedFileDictionary()
			: this(new PdfCosDictionary())
		{
		}

		internal PdfEmbeddedFileDictionary(PdfCosDictionary efDictionary)
		{
			this.efDictionary = efDictionary;
			PdfCosStream fileStream = efDictionary[PdfNames.F] as PdfCosStream;
			if (fileStream != null)
			{
				embeddedFile = new PdfEmbeddedFileStream(fileStream);
			}
		}

		/// <summary>
		/// The /EF dictionary.
		/// </summary>
		internal PdfCosDictionary Dictionary
		{
			get { return efDictionary; }
		}

		/// <summary>
		/// The embedded file; setting it writes /F (null removes it).
		/// </summary>
		internal PdfEmbeddedFileStream EmbeddedFile
		{
			get { return embeddedFile; }
			set
			{
				embeddedFile = value;
				efDictionary[PdfNames.F] = embeddedFile != null ? embeddedFile.CosStream : null;
			}
		}
	}
}
