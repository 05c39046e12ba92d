using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
	/// <summary>
	/// A file embedded in the document (an entry of the /EmbeddedFiles name tree).
	/// </summary>
	public class PdfDocumentFileAttachment
	{
		private PdfFileSpecification fileSpecification;
		private PdfCosString nameKey;

		/// <summary>
		/// Creates an empty attachment.
		/// </summary>
		public PdfDocumentFileAttachment()
		{
			fileSpecification = new PdfFileSpecification();
			fileSpecification.EmbeddedFiles = new PdfEmbeddedFileDictionary();
			fileSpecification.EmbeddedFiles.EmbeddedFile = new PdfEmbeddedFileStream();
			nameKey = new PdfCosString();
		}

		/// <summary>
		/// Creates an attachment holding the given file.
		/// </summary>
		public PdfDocumentFileAttachment(byte[] payload, string fileName)
			: this()
		{
			Payload = payload;
			FileName = fileName;
		}

		internal PdfDocumentFileAttachment(PdfCosDictionary fileSpecificationDictionary)
		{
			fileSpecification = new PdfFileSpecification(fileSpecificationDictionary);
			nameKey = new PdfCosString();
		}

		internal PdfFileSpecification FileSpecification
		{
			get { return fileSpecification; }
		}

		internal PdfCosString NameKey
		{
			get { return nameKey; }
			set { nameKey = value; }
		}

		/// <summary>
		/// Gets or sets the file name.
		/// </summary>
		public string FileName
		{
			get { return fileSpecification.FileName; }
			set
			{
				fileSpecification.FileName = value;
				nameKey.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get { return fileSpecification.Description; }
			set { fileSpecification.Description = value; }
		}

		/// <summary>
		/// Gets or sets the file content; null when the attachment holds no embedded file.
		/// </summary>
		public byte[] Payload
		{
			get
			{
				PdfEmbeddedFileStream file = EmbeddedFile(false);
				return file != null ? file.Data : null;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Payload");
				}
				PdfEmbeddedFileStream file = EmbeddedFile(true);
				file.Data = value;
				file.CreationDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets the MIME type of the file.
		/// </summary>
		public string MimeType
		{
			get
			{
				PdfEmbeddedFileStream file = EmbeddedFile(false);
				return file != null ? file.Subtype : null;
			}
			set { EmbeddedFile(true).Subtype = value; }
		}

		/// <summary>
		/// Gets or sets the creation date of the file.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				PdfEmbeddedFileStream file = EmbeddedFile(false);
				return file != null ? file.CreationDate : DateTime.MinValue;
			}
			set { EmbeddedFile(true).CreationDate = value; }
		}

		/// <summary>
		/// Gets or sets the modification date of the file.
		/// </summary>
		public DateTime ModifyDate
		{
			get
			{
				PdfEmbeddedFileStream file = EmbeddedFile(false);
				return file != null ? file.ModificationDate : DateTime.MinValue;
			}
			set { EmbeddedFile(true).ModificationDate = value; }
		}

		/// <summary>
		/// Returns the embedded file, creating the missing links when asked to.
		/// </summary>
		private PdfEmbeddedFileStream EmbeddedFile(bool create)
		{
			if (fileSpecification.EmbeddedFiles == null)
			{
				if (!create)
				{
					return null;
				}
				fileSpecification.EmbeddedFiles = new PdfEmbeddedFileDictionary();
			}
			if ((fileSpecification.EmbeddedFiles.EmbeddedFile == null) && create)
			{
				fileSpecification.EmbeddedFiles.EmbeddedFile = new PdfEmbeddedFileStream();
			}
			return fileSpecification.EmbeddedFiles.EmbeddedFile;
		}
	}
}
