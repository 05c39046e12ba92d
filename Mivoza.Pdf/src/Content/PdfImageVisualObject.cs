/*
 * Wraps a visual image as a visual object of type Image, set in the constructor. Its bounds come
 * from the image's own corner points, so the image passed in must not be null.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfImageVisualObject : PdfVisualObject
	{
		#region Private fields.

		PdfVisualImage _Image;

		internal PdfImageVisualObject(PdfVisualImage image, PdfContentStreamContainer owner)
			: base(owner)
		{
			_Image = image;
			_Type = PdfVisualObjectType.Image;
		}

		#endregion Private fields.

		#region Public methods and properties.

		public PdfVisualImage Image
		{
			get
			{
				return _Image;
			}
		}

		public override PdfVisualRectangle VisualBounds
		{
			get
			{
				return Mivoza.Pdf.NetStandard.MathHelper.BoundingBox(_Image.ImageCorners);
			}
		}

		#endregion Public methods and properties.
	}
}
