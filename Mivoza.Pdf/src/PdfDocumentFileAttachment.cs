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
		private ProcessTree fileSpecification;
		private PdfCosString nameKey;

		/// <summary>
		/// Creates an empty attachment.
		/// </summary>
		public PdfDocumentFileAttachment()
		{
			fileSpecification = new ProcessTree();
			fileSpecification.DisposeSymbol = new StubType();
			fileSpecification.DisposeSymbol.ConnectRegistry = new NodeLoader();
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
			fileSpecification = new ProcessTree(fileSpecificationDictionary);
			nameKey = new PdfCosString();
		}

		internal ProcessTree FileSpecification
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
			get { return fileSpecification.ConnectRegistry; }
			set
			{
				fileSpecification.ConnectRegistry = value;
				nameKey.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		public string Description
		{
			get { return fileSpecification.UpdateActivator; }
			set { fileSpecification.UpdateActivator = value; }
		}

		/// <summary>
		/// Gets or sets the file content; null when the attachment holds no embedded file.
		/// </summary>
		public byte[] Payload
		{
			get
			{
				NodeLoader file = EmbeddedFile(false);
				return file != null ? file.BatchBuildMenu : null;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Payload");
				}
				NodeLoader file = EmbeddedFile(true);
				file.BatchBuildMenu = value;
				file.UpdateActivator = DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets the MIME type of the file.
		/// </summary>
		public string MimeType
		{
			get
			{
				NodeLoader file = EmbeddedFile(false);
				return file != null ? file.ConnectRegistry : null;
			}
			set { EmbeddedFile(true).ConnectRegistry = value; }
		}

		/// <summary>
		/// Gets or sets the creation date of the file.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				NodeLoader file = EmbeddedFile(false);
				return file != null ? file.UpdateActivator : DateTime.MinValue;
			}
			set { EmbeddedFile(true).UpdateActivator = value; }
		}

		/// <summary>
		/// Gets or sets the modification date of the file.
		/// </summary>
		public DateTime ModifyDate
		{
			get
			{
				NodeLoader file = EmbeddedFile(false);
				return file != null ? file.DisposeSymbol : DateTime.MinValue;
			}
			set { EmbeddedFile(true).DisposeSymbol = value; }
		}

		/// <summary>
		/// Returns the embedded file, creating the missing links when asked to.
		/// </summary>
		private NodeLoader EmbeddedFile(bool create)
		{
			if (fileSpecification.DisposeSymbol == null)
			{
				if (!create)
				{
					return null;
				}
				fileSpecification.DisposeSymbol = new StubType();
			}
			if ((fileSpecification.DisposeSymbol.ConnectRegistry == null) && create)
			{
				fileSpecification.DisposeSymbol.ConnectRegistry = new NodeLoader();
			}
			return fileSpecification.DisposeSymbol.ConnectRegistry;
		}
	}
}
