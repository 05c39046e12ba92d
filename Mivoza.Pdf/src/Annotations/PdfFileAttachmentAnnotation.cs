using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// File attachment annotation: an icon on the page that holds an embedded file (/FS).
	/// </summary>
	public class PdfFileAttachmentAnnotation : PdfMarkupAnnotation
	{
		private PdfDocumentFileAttachment fileAttachment;

		/// <summary>
		/// Creates a file attachment annotation with the push-pin icon.
		/// </summary>
		public PdfFileAttachmentAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = new PdfCosName("/FileAttachment");
			AnnotationDictionary[PdfNames.Name] = new PdfCosName("/PushPin");
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
			annotationType = PdfAnnotationType.FileAttachment;
		}

		internal PdfFileAttachmentAnnotation(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			annotationType = PdfAnnotationType.FileAttachment;
			PdfCosDictionary fileSpecification = dictionary[PdfNames.FS] as PdfCosDictionary;
			if (fileSpecification != null)
			{
				fileAttachment = new PdfDocumentFileAttachment(fileSpecification);
			}
		}

		/// <summary>
		/// Gets or sets the attached file.
		/// </summary>
		public PdfDocumentFileAttachment FileAttachment
		{
			get { return fileAttachment; }
			set
			{
				fileAttachment = value;
				AnnotationDictionary[PdfNames.FS] = value != null ? value.FileSpecification.Dictionary : null;
			}
		}

		/// <summary>
		/// Gets or sets the top-left corner of the 20 by 20 icon.
		/// </summary>
		public PdfPoint Location
		{
			get { return VisualRectangle == null ? null : new PdfPoint(VisualRectangle.Left, VisualRectangle.Top); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Location");
				}
				VisualRectangle = new PdfVisualRectangle(value.X, value.Y, 20d, 20d);
			}
		}
	}
}
