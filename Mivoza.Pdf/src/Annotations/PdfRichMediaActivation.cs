/*
 * Wraps a rich media activation dictionary, either built here with defaults or taken as is from a
 * loaded document, and maps its Condition name to and from PdfRichMediaActivationCondition. The
 * Configuration property keeps a wrapper object and the dictionary's Configuration entry in step:
 * reads return the cached wrapper, while writes update both.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the rich media activation.
	/// </summary>
	public class PdfRichMediaActivation
	{
		private PdfCosDictionary _activationDictionary;
		private PdfRichMediaConfiguration _configuration;

		/// <summary>
		/// Creates new instance of the PdfRichMediaActivation class.
		/// </summary>
		public PdfRichMediaActivation()
		{
			// The presentation subdictionary starts with every flag false and the Embedded style,
			// and is stored under Presentation below.
			PdfCosDictionary presentation = new PdfCosDictionary();

			presentation[PdfNames.NavigationPane] = PdfCosBoolean.False; //default value
			presentation[PdfNames.PassContextClick] = PdfCosBoolean.False;//default value
			presentation[PdfNames.Toolbar] = PdfCosBoolean.False; //default value
			presentation[PdfNames.Transparent] = PdfCosBoolean.False; //default value
			presentation[PdfNames.Style] = PdfNames.Embedded; //default value

			_activationDictionary = new PdfCosDictionary();
			_activationDictionary[PdfNames.Condition] = PdfNames.XA; //default value
			_activationDictionary[PdfNames.Presentation] = presentation; //default value
			_activationDictionary[PdfNames.Type] = PdfNames.RichMediaActivation;
		}

		/// <summary>
		/// Keeps the given dictionary by reference, so later property writes change that same
		/// dictionary object.
		/// </summary>
		internal PdfRichMediaActivation(PdfCosDictionary activationDictionary)
		{
			_activationDictionary = activationDictionary;
			// A Configuration entry that is missing or is not a dictionary leaves Configuration
			// null. A dictionary found here is wrapped together with a new, empty asset
			// collection.
			_configuration = activationDictionary[PdfNames.Configuration] is PdfCosDictionary configuration ? new PdfRichMediaConfiguration(configuration, new PdfRichMediaAssetCollection()) : null;
		}

		internal PdfCosDictionary ActivationDictionary
		{
			get
			{
				return _activationDictionary;
			}
		}

		/// <summary>
		/// Gets or sets the rich media activation condition.
		/// </summary>
		public PdfRichMediaActivationCondition ActivationCondition
		{
			get
			{
				PdfRichMediaActivationCondition result = PdfRichMediaActivationCondition.ExplicitActivation;

				// A missing Condition reads as XA. Any name other than XA, PO or PV also yields
				// ExplicitActivation.
				string condition = _activationDictionary.GetKeyValueAsString("/Condition", "/XA");

				if (condition == "/XA")
				{
					result = PdfRichMediaActivationCondition.ExplicitActivation;
				}
				else if (condition == "/PO")
				{
					result = PdfRichMediaActivationCondition.PageOpen;
				}
				else if (condition == "/PV")
				{
					result = PdfRichMediaActivationCondition.PageVisible;
				}

				return result;
			}
			set
			{
				// An enum value outside these three cases leaves the Condition entry unchanged.
				switch (value)
				{
					case PdfRichMediaActivationCondition.ExplicitActivation:
						_activationDictionary[PdfNames.Condition] = PdfNames.XA;
						break;
					case PdfRichMediaActivationCondition.PageOpen:
						_activationDictionary[PdfNames.Condition] = PdfNames.PO;
						break;
					case PdfRichMediaActivationCondition.PageVisible:
						_activationDictionary[PdfNames.Condition] = PdfNames.PV;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the rich media configuration.
		/// </summary>
		public PdfRichMediaConfiguration Configuration
		{
			get
			{
				return _configuration;
			}
			set
			{
				_configuration = value;
				// Assigning null writes null under Configuration, so the cached wrapper and the
				// dictionary entry never disagree.
				_activationDictionary[PdfNames.Configuration] = _configuration != null ? _configuration.ConfigurationDictionary : null;
			}
		}
	}
}
