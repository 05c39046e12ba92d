using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Rendition action of a screen annotation: plays a media rendition (/S /Rendition, /OP 0).
	/// </summary>
	internal class RenditionAction : PdfAction
	{
		private PdfAnnotation annotation;
		private MediaRendition rendition;

		internal RenditionAction()
		{
			CosAction[PdfNames.S] = PdfNames.Rendition;
			CosAction["/OP"] = new PdfCosNumber(0);
		}

		internal RenditionAction(PdfCosDictionary cosAction)
			: base(cosAction)
		{
			PdfCosDictionaryContainer renditionDictionary = cosAction[PdfNames.R] as PdfCosDictionaryContainer;
			if (renditionDictionary != null)
			{
				rendition = new MediaRendition(renditionDictionary);
			}
		}

		/// <summary>
		/// The screen annotation the rendition plays in (/AN).
		/// </summary>
		internal PdfAnnotation Annotation
		{
			get { return annotation; }
			set
			{
				annotation = value;
				CosAction["/AN"] = annotation != null ? annotation.AnnotationDictionary : null;
			}
		}

		/// <summary>
		/// The media rendition played (/R).
		/// </summary>
		internal MediaRendition Rendition
		{
			get { return rendition; }
			set
			{
				rendition = value;
				CosAction[PdfNames.R] = rendition != null ? rendition.Dictionary : null;
			}
		}
	}
}
