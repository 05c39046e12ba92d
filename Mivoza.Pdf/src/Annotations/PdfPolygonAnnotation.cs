using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the PDF polygon annotation.
	/// Polygon annotations display closed polygons on the page.
	/// Such polygons may have any number of verticies connected by line segments.
	/// @exclude
	/// </summary>
	public class PdfPolygonAnnotation : PdfPolylineAnnotation
	{
		/// <summary>
		/// Creates new instance of PdfPolygonAnnotation object.
		/// </summary>
		public PdfPolygonAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Polygon;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			annotationType = PdfAnnotationType.Polygon;
			RebuildAppearance();
		}

		/// <summary>
		/// Loaded polygons keep their existing appearance, and only the type is fixed.
		/// </summary>
		internal PdfPolygonAnnotation(PdfCosDictionary variableToken)
			: base(variableToken)
		{
			annotationType = PdfAnnotationType.Polygon;
		}
	}
}
