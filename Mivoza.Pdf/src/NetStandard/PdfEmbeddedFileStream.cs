using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Represents the PDF embedded file stream object.
	/// </summary>
	internal class PdfEmbeddedFileStream
	{
		private PdfCosStream fileStream;

		/// <summary>
		/// Initializes a new instance of the PdfEmbeddedFileStream class.
		/// </summary>
		internal PdfEmbeddedFileStream()
		{
			this.fileStream = new PdfCosStream();
		}

		/// <summary>
		/// Initializes a new instance of the PdfEmbeddedFileStream class.
		/// </summary>
		internal PdfEmbeddedFileStream(PdfCosStream fileStream)
		{
			this.fileStream = fileStream;
		}

		internal PdfCosStream CosStream
		{
			get
			{
				return this.fileStream;
			}
		}

		/// <summary>
		/// Gets or sets byte array representation of embedded file content.
		/// </summary>
		internal byte[] Data
		{
			get
			{
				return (this.fileStream.DecodedStream as PdfBlockStream).ToArray();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("fileData", "fileData cannot be null.");
				}

				// The content is stored compressed, so Filter is set to FlateDecode to match; DL
				// and Params/Size both record the uncompressed length, e.g. a 1,000-byte array
				// gives DL 1000 and Size 1000.
				this.fileStream.InternalStream = PdfStreamFilters.Compress(new System.IO.MemoryStream(value));
				this.fileStream[PdfNames.Filter] = PdfNames.FlateDecode;
				this.fileStream[PdfNames.DL] = new PdfCosNumber(value.Length);
				// Params may be absent in a loaded stream; it is created on demand and shared with
				// the creation and modification date properties.
				PdfCosDictionary dict = this.fileStream[PdfNames.Params] as PdfCosDictionary;
				if (dict == null)
				{
					dict = new PdfCosDictionary();
					this.fileStream[PdfNames.Params] = dict;
				}
				dict[PdfNames.Size] = new PdfCosNumber(value.Length);
				// Replacing the content counts as a modification, so ModDate is updated to the
				// current local time on every assignment.
				this.ModificationDate = System.DateTime.Now;
			}
		}

		/// <summary>
		/// Gets or sets embedded file subtype.
		/// </summary>
		internal string Subtype
		{
			get
			{
				string mimeType = this.fileStream.GetKeyValueAsString("/Subtype", "");

				// A stored subtype is a name such as "/text#2Fplain"; the leading slash is dropped
				// before conversion, and an absent subtype yields an empty string.
				if (mimeType.Length > 0)
				{
					mimeType = PdfSyntaxHelper.UnescapeName(mimeType.Substring(1));
				}

				return mimeType;
			}
			set
			{
				string mimeType = PdfSyntaxHelper.EscapeName(value);

				// The raw value, not the converted one, is written after a leading slash.
				this.fileStream[PdfNames.Subtype] = new PdfCosName("/" + value);
			}
		}

		/// <summary>
		/// Gets or sets a date and time the embedded file was created.
		/// </summary>
		internal DateTime CreationDate
		{
			get
			{
				// DateTime.MinValue stands for "no creation date", both when Params is missing and
				// when the entry is empty.
				DateTime result = DateTime.MinValue;

				PdfCosDictionary dict = this.fileStream[PdfNames.Params] as PdfCosDictionary;

				if (dict != null)
				{
					string creationDate = dict.GetKeyValueAsString("/CreationDate", "");
					if (creationDate != "")
						result = PdfTokenConverter.ParseDate(creationDate);
				}

				return result;
			}
			set
			{
				PdfCosDictionary dict = this.fileStream[PdfNames.Params] as PdfCosDictionary;
				if (dict == null)
				{
					dict = new PdfCosDictionary();
					this.fileStream[PdfNames.Params] = dict;
				}

				dict[PdfNames.CreationDate] = new PdfCosString(PdfTokenConverter.FormatDate(value));
			}
		}

		/// <summary>
		/// Gets or sets a date and time the embedded file was last modified.
		/// </summary>
		public DateTime ModificationDate
		{
			get
			{
				// DateTime.MinValue stands for "no modification date", both when Params is missing
				// and when the entry is empty.
				DateTime result = DateTime.MinValue;

				PdfCosDictionary dict = this.fileStream[PdfNames.Params] as PdfCosDictionary;

				if (dict != null)
				{
					string modDate = dict.GetKeyValueAsString("/ModDate", "");
					if (modDate != "")
					{
						result = PdfTokenConverter.ParseDate(modDate);
					}
				}

				return result;
			}
			set
			{
				PdfCosDictionary dict = this.fileStream[PdfNames.Params] as PdfCosDictionary;
				if (dict == null)
				{
					dict = new PdfCosDictionary();
					this.fileStream[PdfNames.Params] = dict;
				}

				dict[PdfNames.ModDate] = new PdfCosString(PdfTokenConverter.FormatDate(value));
			}
		}
	}
}
