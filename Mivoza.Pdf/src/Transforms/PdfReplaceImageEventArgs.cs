using System;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Transforms {
	/// <summary>
	/// Arguments of PdfReplaceImageTransform.ReplaceImage: the image found on the page and, once a
	/// handler sets NewImage (a null image removes it), the image that takes its place.
	/// </summary>
	public class PdfReplaceImageEventArgs : EventArgs {
		private PdfVisualImage oldImage;
		private PdfCosName oldImageID;
		private PdfImage newImage;
		private PdfCosName newImageID;
		private bool replace;

		internal PdfReplaceImageEventArgs (PdfVisualImage oldImage, PdfCosName oldImageID)
		{
			this.oldImage = oldImage;
			this.oldImageID = oldImageID;
			// The new image is stored under the old name unless a handler picks another one.
			this.newImageID = oldImageID;
		}

		/// <summary>
		/// Gets the decoded image (null unless DecodeOldImage is set).
		/// </summary>
		public PdfVisualImage OldImage {
			get { return this.oldImage; }
		}

		/// <summary>
		/// Gets the resource name of the image.
		/// </summary>
		public PdfCosName OldImageID {
			get { return this.oldImageID; }
		}

		/// <summary>
		/// Gets or sets the image that replaces the old one; setting null removes the image.
		/// </summary>
		public PdfImage NewImage {
			get { return this.newImage; }
			set {
				this.newImage = value;
				this.replace = true;
			}
		}

		/// <summary>
		/// Gets or sets the resource name the new image is stored under.
		/// </summary>
		public PdfCosName NewImageID {
			get { return this.newImageID; }
			set { this.newImageID = value; }
		}

		/// <summary>
		/// True once a handler has set NewImage.
		/// </summary>
		internal bool DisposeSymbol {
			get { return this.replace; }
		}
	}
}
