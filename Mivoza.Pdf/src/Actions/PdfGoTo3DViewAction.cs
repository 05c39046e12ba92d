/*
 * Edits a go-to-3D-view action. View, ViewIndex and ViewName all write the /V entry, so whichever
 * setter runs last decides its form, and TargetAnnotation writes /TA.
 */
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
	public class PdfGoTo3DViewAction : PdfAction
	{
		private Pdf3DView view;

		private Pdf3DAnnotation targetAnnotation;

		public Pdf3DView View
		{
			get
			{
				return view;
			}
			set
			{
				view = value;
				if (value != null)
				{
					base.CosAction[PdfNames.V] = value.ViewDictionary;
				}
				else
				{
					base.CosAction[PdfNames.V] = null;
				}
			}
		}

		public int ViewIndex
		{
			get
			{
				// Reads /V as an integer with -1 as the default; a negative value passed to the
				// setter clears /V instead.
				return base.CosAction.GetKeyValueAsInt("/V", -1);
			}
			set
			{
				if (value >= 0)
				{
					base.CosAction[PdfNames.V] = new PdfCosNumber(value);
				}
				else
				{
					base.CosAction[PdfNames.V] = null;
				}
			}
		}

		public string ViewName
		{
			get
			{
				return base.CosAction.GetKeyValueAsString("/V", "");
			}
			set
			{
				if (value != null)
				{
					// These five values are stored as names; any other text, such as "Front", is
					// stored as a string.
					if (value == "/F" || value == "/L" || value == "/N" || value == "/P" || value == "/D")
					{
						base.CosAction[PdfNames.V] = new PdfCosName(value);
					}
					else
					{
						base.CosAction[PdfNames.V] = new PdfCosString(value);
					}
				}
				else
				{
					base.CosAction[PdfNames.V] = null;
				}
			}
		}

		public Pdf3DAnnotation TargetAnnotation
		{
			get
			{
				return targetAnnotation;
			}
			set
			{
				targetAnnotation = value;
				if (targetAnnotation != null)
				{
					base.CosAction[PdfNames.TA] = targetAnnotation.AnnotationDictionary;
				}
				else
				{
					base.CosAction[PdfNames.TA] = null;
				}
			}
		}

		public PdfGoTo3DViewAction()
		{
			// Only the public constructor sets /S; the parsing constructor relies on the
			// dictionary already carrying it.
			base.CosAction[PdfNames.S] = PdfNames.GoTo3DView;
		}

		internal PdfGoTo3DViewAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
		}
	}
}
