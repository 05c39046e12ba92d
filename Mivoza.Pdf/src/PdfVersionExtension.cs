using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Developer extension of the PDF version (an entry of the catalog's /Extensions
	/// dictionary), by default Adobe's (/ADBE).
	/// </summary>
	public class PdfVersionExtension
	{
		private PdfCosDictionary extensionDictionary;
		private string developerId;

		/// <summary>
		/// Creates an Adobe extension of PDF 1.7, level 0.
		/// </summary>
		public PdfVersionExtension()
		{
			extensionDictionary = new PdfCosDictionary();
			developerId = "/ADBE";
			PdfVersion = PdfVersion.Version17;
			Level = 0;
		}

		internal PdfVersionExtension(PdfCosDictionary extensionDictionary)
		{
			this.extensionDictionary = extensionDictionary;
			developerId = "/ADBE";
		}

		/// <summary>
		/// Gets the developer prefix under which the extension is stored, for example "/ADBE".
		/// </summary>
		public string ExtensionDeveloperID
		{
			get { return developerId; }
		}

		/// <summary>
		/// Gets or sets the extension level (/ExtensionLevel).
		/// </summary>
		public int Level
		{
			get { return extensionDictionary.GetKeyValueAsInt(PdfNames.ExtensionLevel, 0); }
			set { extensionDictionary[PdfNames.ExtensionLevel] = new PdfCosNumber(value); }
		}

		/// <summary>
		/// Gets or sets the PDF version the extension builds on (/BaseVersion).
		/// </summary>
		public PdfVersion PdfVersion
		{
			get
			{
				switch (extensionDictionary.GetKeyValueAsString(PdfNames.BaseVersion, ""))
				{
					case "/1.0": return PdfVersion.Version10;
					case "/1.1": return PdfVersion.Version11;
					case "/1.2": return PdfVersion.Version12;
					case "/1.3": return PdfVersion.Version13;
					case "/1.4": return PdfVersion.Version14;
					case "/1.5": return PdfVersion.Version15;
					case "/1.6": return PdfVersion.Version16;
					case "/1.7": return PdfVersion.Version17;
					case "/2.0": return PdfVersion.Version20;
				}
				return PdfVersion.Unknown;
			}
			set
			{
				string name = value == PdfVersion.Version20 ? "/2.0" : "/1." + (value - PdfVersion.Version10).ToString();
				extensionDictionary[PdfNames.BaseVersion] = value == PdfVersion.Unknown ? null : new PdfCosName(name);
			}
		}

		/// <summary>
		/// The extension dictionary.
		/// </summary>
		internal PdfCosDictionary BatchBuildMenu
		{
			get { return extensionDictionary; }
		}
	}
}
