using System;
using System.IO;
using System.Security.Cryptography;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Base class of the PDF documents (fixed, flow, portfolio): the underlying file, the
	/// document ID and the save methods.
	/// </summary>
	public abstract class PdfDocument
	{
		/// <summary>
		/// The file the document reads from and writes to.
		/// </summary>
		protected PdfFile pdfFile;

		/// <summary>
		/// Document ID written to the trailer /ID array (16 bytes).
		/// </summary>
		protected byte[] id;

		/// <summary>
		/// Security handler of the loaded file.
		/// </summary>
		protected PdfSecurityHandler securityHandler;

		/// <summary>
		/// Document security store (/DSS) of the loaded file.
		/// </summary>
		protected PdfDocumentSecurityStore documentSecurityStore;

		/// <summary>
		/// Gets the underlying file.
		/// </summary>
		internal PdfFile PdfFile
		{
			get { return pdfFile; }
		}

		/// <summary>
		/// Gets the document catalog.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return pdfFile.Catalog; }
		}

		/// <summary>
		/// Gets the document ID.
		/// </summary>
		public byte[] ID
		{
			get { return id; }
		}

		/// <summary>
		/// Gets or sets the natural language of the document (catalog /Lang), for example "en-US".
		/// </summary>
		public virtual string Language
		{
			get
			{
				PdfCosString language = pdfFile.Catalog[PdfNames.Lang] as PdfCosString;
				return language != null ? language.Value : null;
			}
			set
			{
				pdfFile.Catalog[PdfNames.Lang] = value == null ? null : new PdfCosString(value);
			}
		}

		/// <summary>
		/// Binds the document to its file and creates a new document ID.
		/// </summary>
		protected virtual void InitDocument(PdfFile file)
		{
			pdfFile = file;
			id = new byte[16];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(id);
			}
		}

		/// <summary>
		/// Writes the file attachment collection back to the catalog before saving.
		/// </summary>
		protected virtual void UpdateFileAttachments()
		{
		}

		/// <summary>
		/// Saves the document to a file.
		/// </summary>
		public void Save(string fileName)
		{
			Save(fileName, null, false);
		}

		/// <summary>
		/// Saves the document to a file, optionally packing objects into compressed object
		/// streams.
		/// </summary>
		public void Save(string fileName, bool enableObjectCompression)
		{
			Save(fileName, null, enableObjectCompression);
		}

		/// <summary>
		/// Saves the document to a file, encrypted by the given security handler.
		/// </summary>
		public void Save(string fileName, PdfSecurityHandler securityHandler)
		{
			Save(fileName, securityHandler, false);
		}

		/// <summary>
		/// Saves the document to a file.
		/// </summary>
		public virtual void Save(string fileName, PdfSecurityHandler securityHandler, bool enableObjectCompression)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				Save(stream, securityHandler, enableObjectCompression);
			}
		}

		/// <summary>
		/// Saves the document to a stream.
		/// </summary>
		public void Save(Stream stream)
		{
			Save(stream, null, false);
		}

		/// <summary>
		/// Saves the document to a stream, optionally packing objects into compressed object
		/// streams.
		/// </summary>
		public void Save(Stream stream, bool enableObjectCompression)
		{
			Save(stream, null, enableObjectCompression);
		}

		/// <summary>
		/// Saves the document to a stream, encrypted by the given security handler.
		/// </summary>
		public void Save(Stream stream, PdfSecurityHandler securityHandler)
		{
			Save(stream, securityHandler, false);
		}

		/// <summary>
		/// Saves the document to a stream.
		/// </summary>
		public abstract void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression);
	}
}
