/*
 * Wraps a rich media settings dictionary and the activation and deactivation objects kept under
 * /Activation and /Deactivation. Each setter writes the object's dictionary, or null, into its
 * key.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	public class PdfRichMediaSettings
	{
		private PdfCosDictionary cosDictionary;

		private PdfRichMediaActivation mediaActivation;

		private PdfRichMediaDeactivation mediaDeactivation;

		internal PdfCosDictionary SettingsDictionary
		{
			get
			{
				return cosDictionary;
			}
			set
			{
				cosDictionary = value;
			}
		}

		public PdfRichMediaActivation MediaActivation
		{
			get
			{
				return mediaActivation;
			}
			internal set
			{
				mediaActivation = value;
				cosDictionary[PdfNames.Activation] = mediaActivation?.ActivationDictionary;
			}
		}

		public PdfRichMediaDeactivation MediaDeactivation
		{
			get
			{
				return mediaDeactivation;
			}
			internal set
			{
				mediaDeactivation = value;
				cosDictionary[PdfNames.Deactivation] = mediaDeactivation?.DeactivationDictionary;
			}
		}

		public PdfRichMediaSettings()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames.RichMediaSettings;
			MediaActivation = new PdfRichMediaActivation();
			MediaDeactivation = new PdfRichMediaDeactivation();
		}

		/// <summary>
		/// Existing entries are wrapped through the fields without writing back, since they are
		/// already in the dictionary. A missing or non-dictionary entry is replaced through the
		/// setter with a new default object, so a parsed settings object has both.
		/// </summary>
		internal PdfRichMediaSettings(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
			if (this.cosDictionary[PdfNames.Activation] is PdfCosDictionary cosActivation)
			{
				mediaActivation = new PdfRichMediaActivation(cosActivation);
			}
			else
			{
				MediaActivation = new PdfRichMediaActivation();
			}
			if (this.cosDictionary[PdfNames.Deactivation] is PdfCosDictionary cosDeactivation)
			{
				mediaDeactivation = new PdfRichMediaDeactivation(cosDeactivation);
			}
			else
			{
				MediaDeactivation = new PdfRichMediaDeactivation();
			}
		}
	}
}
