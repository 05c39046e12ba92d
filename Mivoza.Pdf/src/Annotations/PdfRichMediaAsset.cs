using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents rich media asset.
	/// </summary>
	public class PdfRichMediaAsset
	{
		private PdfFileSpecification _fileSpecification;

		/// <summary>
		/// Creates new instance of the PdfRichMediaAsset class.
		/// </summary>
		public PdfRichMediaAsset()
		{
			// A new asset starts with an empty embedded file stream so the Content and Subtype
			// setters have an object to write into.
			_fileSpecification = new PdfFileSpecification();
			_fileSpecification.EmbeddedFiles = new PdfEmbeddedFileDictionary();
			_fileSpecification.EmbeddedFiles.EmbeddedFile = new PdfEmbeddedFileStream();
		}

		/// <summary>
		/// Creates new instance of the PdfRichMediaAsset class.
		/// </summary>
		/// <param name="assetName">The name of the rich media asset.</param>
		/// <param name="assetData">The data of the asset.</param>
		/// <exception cref="System.ArgumentNullException">File name cannot be null or empty.</exception>
		/// <exception cref="System.ArgumentNullException">File data cannot be null.</exception>
		public PdfRichMediaAsset(string assetName, byte[] assetData)
			: this()
		{
			AssetName = assetName;
			AssetData = assetData;
		}

		/// <summary>
		/// Skips this(), so the embedded file objects come from the wrapped dictionary. The name is
		/// set separately because it is passed in rather than read from the dictionary.
		/// </summary>
		internal PdfRichMediaAsset(string assetName, PdfCosDictionary fileSpecificationDictionary)
		{
			_fileSpecification = new PdfFileSpecification(fileSpecificationDictionary);
			AssetName = assetName;
		}

		internal PdfFileSpecification FileSpecification
		{
			get
			{
				return _fileSpecification;
			}

			set
			{
				_fileSpecification = value;
			}
		}

		/// <summary>
		/// Gets or sets the asset name.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">File name cannot be null or empty.</exception>
		public string AssetName
		{
			get
			{
				return _fileSpecification.FileName;
			}
			set
			{
				// Null and empty are both rejected. The text given is passed as the exception's
				// parameter name.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("AssetName cannot be empty.");
				}
				else
				{
					_fileSpecification.FileName = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the asset data.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">File data cannot be null.</exception>
		public byte[] AssetData
		{
			get
			{
					return _fileSpecification.EmbeddedFiles.EmbeddedFile.Data;
			}
			set
			{
				// Null data is rejected, but an empty array is accepted.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				else
				{
					_fileSpecification.EmbeddedFiles.EmbeddedFile.Data = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets embedded file mime type (subtype).
		/// </summary>
		/// <exception cref="System.ArgumentNullException">Mime type is null or empty.</exception>
		public string MimeType
		{
			get
			{
				return _fileSpecification.EmbeddedFiles.EmbeddedFile.Subtype;
			}
			set
			{
				// Null or empty MIME types are rejected. Other values are stored as given, without
				// any format check.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("MimeType", "MimeType cannot be null or empty.");
				}
				else
				{
					_fileSpecification.EmbeddedFiles.EmbeddedFile.Subtype = value;
				}
			}
		}
	}
}
