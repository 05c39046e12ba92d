/*
 * Wraps a PDF action dictionary and exposes its /Next entry as a collection of follow-up actions.
 * CreateAction reads the /S name and builds the matching subclass around the same dictionary.
 * PdfActionCollection calls CreateAction for each dictionary in a /Next array, so a chain of
 * actions is parsed recursively. Subclass setters write straight into CosAction, which keeps the
 * wrapper and the dictionary in step.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public abstract class PdfAction
	{
		private PdfCosDictionary actionDictionary;

		private PdfActionCollection actions;

		public PdfCosDictionary CosAction => actionDictionary;

		public PdfActionCollection Actions
		{
			get
			{
				return actions;
			}
			set
			{
				actions = value;
				if (value != null)
				{
					// Stores the collection's own array, so later adds and removes on the
					// collection edit /Next in place.
					actionDictionary[PdfNames.Next] = value.DisconnectSelection;
				}
				else
				{
					actionDictionary[PdfNames.Next] = null;
				}
			}
		}

		protected PdfAction()
			: this(new PdfCosDictionary())
		{
		}

		protected PdfAction(PdfCosDictionary cosAction)
		{
			actionDictionary = cosAction;
			// A single action dictionary under /Next is replaced by a one-element array, so the
			// collection edits an array that lives in the dictionary.
			PdfCosArray pdfCosArray = cosAction[PdfNames.Next] as PdfCosArray;
			if (pdfCosArray == null)
			{
				if (cosAction[PdfNames.Next] is PdfCosDictionary item)
				{
					pdfCosArray = new PdfCosArray();
					pdfCosArray.Add(item);
					cosAction[PdfNames.Next] = pdfCosArray;
				}
			}
			// When /Next is absent or is neither an array nor a dictionary, Actions stays null.
			if (pdfCosArray != null)
			{
				actions = new PdfActionCollection(pdfCosArray);
			}
		}

		public static PdfAction CreateAction(PdfCosDictionary cosAction)
		{
			PdfAction result = null;
			if (cosAction != null)
			{
				// Any /S value not listed below, including a missing one, yields null rather than
				// a generic action.
				string text = cosAction.GetKeyValueAsString("/S", "");
				if (text == "/GoTo")
				{
					result = new PdfGoToAction(cosAction);
				}
				else if (text == "/GoToR")
				{
					result = new PdfRemoteGoToAction(cosAction);
				}
				else if (text == "/Launch")
				{
					result = new PdfLaunchAction(cosAction);
				}
				else if (text == "/URI")
				{
					result = new PdfUriAction(cosAction);
				}
				else if (text == "/JavaScript")
				{
					result = new PdfJavaScriptAction(cosAction);
				}
				else if (text == "/SubmitForm")
				{
					result = new PdfSubmitFormAction(cosAction);
				}
				else if (text == "/ResetForm")
				{
					result = new PdfResetFormAction(cosAction);
				}
				else if (text == "/Hide")
				{
					result = new PdfHideAction(cosAction);
				}
				else if (text == "/Named")
				{
					result = new PdfNamedAction(cosAction);
				}
				else if (text == "/GoTo3DView")
				{
					result = new PdfGoTo3DViewAction(cosAction);
				}
			}
			return result;
		}
	}
}
