using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Imaging
{
	/// <summary>
	/// Represents image encoder.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ImageEncoder
	{
		/// <summary>
		/// Initializes new instance of image encoder.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageEncoder(int width, int height, PdfStream input)
		{
			this.width = width;
			this.height = height;
			this.input = input;
		}

		/// <summary>
		/// Gets or sets width.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Width { get { return width; } set { width = value; } }
		/// <summary>
		/// Gets or sets height.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Height { get { return height; } set { height = value; } }
		/// <summary>
		/// Gets or sets bits per component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int BitsPerComponent { get { return bitsPerComponent; } set { bitsPerComponent = value; } }
		/// <summary>
		/// Gets or sets input raw image data.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream Input { get { return input; } set { input = value; } }

		/// <summary>
		/// Encodes specified image to output stream.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void Encode(Stream outputStream) { }

		protected int width;
		protected int height;
		protected int bitsPerComponent;

		protected PdfStream input;
	}
}
