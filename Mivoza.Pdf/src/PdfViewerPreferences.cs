using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// How a viewer presents the document (catalog /ViewerPreferences).
	/// </summary>
	public class PdfViewerPreferences
	{
		private PdfCosDictionary preferencesDictionary;

		/// <summary>
		/// Creates empty viewer preferences.
		/// </summary>
		public PdfViewerPreferences()
		{
			preferencesDictionary = new PdfCosDictionary();
		}

		internal PdfViewerPreferences(PdfCosDictionary preferencesDictionary)
		{
			this.preferencesDictionary = preferencesDictionary;
		}

		/// <summary>
		/// Gets the underlying dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return preferencesDictionary; }
		}

		/// <summary>
		/// Gets or sets whether the window title shows the document title instead of the file
		/// name (/DisplayDocTitle).
		/// </summary>
		public bool DisplayDocumentTitle
		{
			get { return preferencesDictionary.GetKeyValueAsBool("/DisplayDocTitle", false); }
			set { preferencesDictionary["/DisplayDocTitle"] = value ? PdfCosBoolean.True : PdfCosBoolean.False; }
		}
	}
}
