using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Represents the PDF file specification dictionary.
	/// </summary>
	internal class PdfFileSpecification
	{
		private PdfCosDictionary fileSpecDictionary;
		private PdfEmbeddedFileDictionary embeddedFile;

		/// <summary>
		/// Initializes a new instance of the PdfFileSpecification class.
		/// </summary>
		internal PdfFileSpecification()
			: this(new PdfCosDictionaryContainer())
		{
			// Only a newly created specification gets Type set to Filespec; a loaded dictionary is
			// kept as found.
			fileSpecDictionary[PdfNames.Type] = PdfNames.Filespec;
		}

		/// <summary>
		/// Initializes a new instance of the PdfFileSpecification class.
		/// </summary>
		internal PdfFileSpecification(PdfCosDictionary dictionary)
		{
			this.fileSpecDictionary = dictionary;
			PdfCosDictionary efDictionary = dictionary[PdfNames.EF] as PdfCosDictionary;
			// Without an EF entry the embedded file stays null until one is assigned.
			if (efDictionary != null)
			{
				embeddedFile = new PdfEmbeddedFileDictionary(efDictionary);
			}
		}

		internal PdfCosDictionary Dictionary
		{
			get
			{
				return fileSpecDictionary;
			}
		}

		/// <summary>
		/// Gets or sets a file name associated with embedded file.
		/// </summary>
		internal string FileName
		{
			get
			{
				// The Unicode name UF takes precedence over F; an empty string is returned only
				// when both are absent.
				string result = fileSpecDictionary.GetKeyValueAsString("/UF", null);

				if (result == null)
				{
					result = fileSpecDictionary.GetKeyValueAsString("/F", "");
				}

				return result;
			}
			set
			{
				// An empty name is rejected as well as null, because F and UF are always written
				// together with the same value.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("FileName");
				}

				fileSpecDictionary[PdfNames.F] = new PdfCosString(value);
				fileSpecDictionary[PdfNames.UF] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets a description for the embedded file.
		/// </summary>
		internal string Description
		{
			get
			{
				return fileSpecDictionary.GetKeyValueAsString("/Desc", "");
			}
			set
			{
				if (value != null)
				{
					fileSpecDictionary[PdfNames.Desc] = new PdfCosString(value);
				}
				else
				{
					// Assigning null removes the Desc entry rather than writing an empty string.
					fileSpecDictionary[PdfNames.Desc] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets embedded file.
		/// </summary>
		internal PdfEmbeddedFileDictionary EmbeddedFiles
		{
			get
			{
				return embeddedFile;
			}
			set
			{
				embeddedFile = value;
				// The EF entry follows the assigned object, so setting null also removes it from
				// the dictionary.
				if (embeddedFile != null)
				{
					fileSpecDictionary[PdfNames.EF] = embeddedFile.Dictionary;
				}
				else
				{
					fileSpecDictionary[PdfNames.EF] = null;
				}
			}
		}
	}
}
