using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Document information dictionary (trailer /Info): title, author, dates and any custom
	/// entries, which are reached through CosDictionary.
	/// </summary>
	public class PdfDocumentInformation
	{
		private PdfCosDictionaryContainer infoDictionary;

		/// <summary>
		/// Creates empty document information.
		/// </summary>
		public PdfDocumentInformation()
		{
			infoDictionary = new PdfCosDictionaryContainer();
		}

		internal PdfDocumentInformation(PdfCosDictionaryContainer infoDictionary)
		{
			this.infoDictionary = infoDictionary;
		}

		/// <summary>
		/// Gets the underlying dictionary, including custom entries.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return infoDictionary; }
		}

		/// <summary>
		/// The dictionary written as the trailer's /Info object.
		/// </summary>
		internal PdfCosDictionaryContainer DisconnectSelection
		{
			get { return infoDictionary; }
		}

		/// <summary>
		/// Gets or sets the document title.
		/// </summary>
		public string Title
		{
			get { return GetText(PdfNames.Title); }
			set { SetText(PdfNames.Title, value); }
		}

		/// <summary>
		/// Gets or sets the author.
		/// </summary>
		public string Author
		{
			get { return GetText(PdfNames.Author); }
			set { SetText(PdfNames.Author, value); }
		}

		/// <summary>
		/// Gets or sets the subject.
		/// </summary>
		public string Subject
		{
			get { return GetText(PdfNames.Subject); }
			set { SetText(PdfNames.Subject, value); }
		}

		/// <summary>
		/// Gets or sets the keywords.
		/// </summary>
		public string Keywords
		{
			get { return GetText(PdfNames.Keywords); }
			set { SetText(PdfNames.Keywords, value); }
		}

		/// <summary>
		/// Gets or sets the application that created the original document.
		/// </summary>
		public string Creator
		{
			get { return GetText(PdfNames.Creator); }
			set { SetText(PdfNames.Creator, value); }
		}

		/// <summary>
		/// Gets or sets the application that produced the PDF.
		/// </summary>
		public string Producer
		{
			get { return GetText(PdfNames.Producer); }
			set { SetText(PdfNames.Producer, value); }
		}

		/// <summary>
		/// Gets or sets the creation date; DateTime.MinValue when there is none.
		/// </summary>
		public DateTime CreationDate
		{
			get { return PdfTokenConverter.ParseDate(infoDictionary.GetKeyValueAsString("/CreationDate", "")); }
			set { infoDictionary[PdfNames.CreationDate] = value == DateTime.MinValue ? null : new PdfCosString(PdfTokenConverter.FormatDate(value)); }
		}

		/// <summary>
		/// Gets or sets the modification date; DateTime.MinValue when there is none.
		/// </summary>
		public DateTime ModifyDate
		{
			get { return PdfTokenConverter.ParseDate(infoDictionary.GetKeyValueAsString("/ModDate", "")); }
			set { infoDictionary[PdfNames.ModDate] = value == DateTime.MinValue ? null : new PdfCosString(PdfTokenConverter.FormatDate(value)); }
		}

		/// <summary>
		/// Text entries read as "" when missing.
		/// </summary>
		private string GetText(PdfCosName key)
		{
			PdfCosString value = infoDictionary[key] as PdfCosString;
			return (value != null) && (value.Value != null) ? value.Value : "";
		}

		/// <summary>
		/// Null removes the entry.
		/// </summary>
		private void SetText(PdfCosName key, string value)
		{
			infoDictionary[key] = value == null ? null : new PdfCosString(value);
		}
	}
}
