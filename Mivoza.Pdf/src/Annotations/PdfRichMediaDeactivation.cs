/*
 * Wraps a rich media deactivation dictionary and translates its Condition name to and from
 * PdfRichMediaDeactivationCondition. The dictionary is either created here with the XD condition
 * and the RichMediaDeactivation type, or taken as is from a loaded document.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents rich media deactivation.
	/// </summary>
	public class PdfRichMediaDeactivation
	{
		private PdfCosDictionary _deactivationDictionary;

		/// <summary>
		/// Creates new instance of the PdfRichMediaDeactivation class.
		/// </summary>
		public PdfRichMediaDeactivation()
		{
			_deactivationDictionary = new PdfCosDictionary();
			_deactivationDictionary[PdfNames.Condition] = PdfNames.XD; //default value
			_deactivationDictionary[PdfNames.Type] = PdfNames.RichMediaDeactivation;
		}

		/// <summary>
		/// Keeps the given dictionary by reference, so condition changes are written straight into
		/// it.
		/// </summary>
		internal PdfRichMediaDeactivation(PdfCosDictionary deactivationDictionary)
		{
			_deactivationDictionary = deactivationDictionary;
		}

		internal PdfCosDictionary DeactivationDictionary
		{
			get
			{
				return _deactivationDictionary;
			}
		}

		/// <summary>
		/// Gets or sets the rich media deactivation condition.
		/// </summary>
		public PdfRichMediaDeactivationCondition DeactivationCondition
		{
			get
			{
				PdfRichMediaDeactivationCondition result = PdfRichMediaDeactivationCondition.ExplicitDeactivation;

				// A missing Condition reads as XD. Names other than XD, PC or PI also yield
				// ExplicitDeactivation.
				string condition = _deactivationDictionary.GetKeyValueAsString("/Condition", "/XD");

				if (condition == "/XD")
				{
					result = PdfRichMediaDeactivationCondition.ExplicitDeactivation;
				}
				else if (condition == "/PC")
				{
					result = PdfRichMediaDeactivationCondition.PageClose;
				}
				else if (condition == "/PI")
				{
					result = PdfRichMediaDeactivationCondition.PageInvisible;
				}

				return result;
			}
			set
			{
				// Values outside the three cases are ignored, and the stored condition stays as it
				// was.
				switch (value)
				{
					case PdfRichMediaDeactivationCondition.ExplicitDeactivation:
						_deactivationDictionary[PdfNames.Condition] = PdfNames.XD;
						break;
					case PdfRichMediaDeactivationCondition.PageClose:
						_deactivationDictionary[PdfNames.Condition] = PdfNames.PC;
						break;
					case PdfRichMediaDeactivationCondition.PageInvisible:
						_deactivationDictionary[PdfNames.Condition] = PdfNames.PI;
						break;
				}
			}
		}
	}
}
