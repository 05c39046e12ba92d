using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Output intent: the colour characteristics of the intended output device (/OutputIntents
	/// entry of the catalog), required by PDF/A and PDF/X.
	/// </summary>
	public class PdfOutputIntent
	{
		private PdfCosDictionary intentDictionary;

		/// <summary>
		/// Creates a PDF/A output intent.
		/// </summary>
		public PdfOutputIntent()
		{
			intentDictionary = new PdfCosDictionary();
			intentDictionary[PdfNames.Type] = PdfNames.OutputIntent;
			Type = PdfOutputIntentType.GTS_PDFA1;
		}

		internal PdfOutputIntent(PdfCosDictionary intentDictionary)
		{
			this.intentDictionary = intentDictionary;
		}

		/// <summary>
		/// Gets the underlying dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return intentDictionary; }
		}

		/// <summary>
		/// Gets or sets the subtype; an unknown subtype reads as GTS_PDFA1.
		/// </summary>
		public PdfOutputIntentType Type
		{
			get
			{
				PdfOutputIntentType result;
				string name = intentDictionary.GetKeyValueAsString(PdfNames.S, "/GTS_PDFA1");
				return Enum.TryParse<PdfOutputIntentType>(name.TrimStart('/'), out result) ? result : PdfOutputIntentType.GTS_PDFA1;
			}
			set { intentDictionary[PdfNames.S] = new PdfCosName("/" + value.ToString()); }
		}

		/// <summary>
		/// Gets or sets the description of the output condition (/Info).
		/// </summary>
		public string Info
		{
			get { return GetText(PdfNames.Info); }
			set { SetText(PdfNames.Info, value); }
		}

		/// <summary>
		/// Gets or sets the name of the output condition (/OutputCondition).
		/// </summary>
		public string OutputCondition
		{
			get { return GetText(PdfNames.OutputCondition); }
			set { SetText(PdfNames.OutputCondition, value); }
		}

		/// <summary>
		/// Gets or sets the identifier of the output condition in the registry
		/// (/OutputConditionIdentifier).
		/// </summary>
		public string OutputConditionIdentifier
		{
			get { return GetText(PdfNames.OutputConditionIdentifier); }
			set { SetText(PdfNames.OutputConditionIdentifier, value); }
		}

		/// <summary>
		/// Gets or sets the registry of the output condition (/RegistryName).
		/// </summary>
		public string RegistryName
		{
			get { return GetText(PdfNames.RegistryName); }
			set { SetText(PdfNames.RegistryName, value); }
		}

		/// <summary>
		/// Gets or sets the ICC profile of the output device (/DestOutputProfile).
		/// </summary>
		public PdfIccColorSpace DestinationOutputProfile
		{
			get
			{
				PdfCosStream profile = intentDictionary[PdfNames.DestOutputProfile] as PdfCosStream;
				if (profile == null)
				{
					return null;
				}
				PdfCosArray array = new PdfCosArray();
				array.Add(new PdfCosName("/ICCBased"));
				array.Add(profile);
				return new PdfIccColorSpace(array);
			}
			set { intentDictionary[PdfNames.DestOutputProfile] = value != null ? value.Array[1] : null; }
		}

		private string GetText(PdfCosName key)
		{
			PdfCosString text = intentDictionary[key] as PdfCosString;
			return text != null ? text.Value : null;
		}

		private void SetText(PdfCosName key, string value)
		{
			intentDictionary[key] = value == null ? null : new PdfCosString(value);
		}
	}
}
