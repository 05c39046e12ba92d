/*
 * Page transform that lets a subscriber replace or remove each image drawn through an image
 * XObject operator. For each such operator it finds the image in the page's XObject resources,
 * decodes it if DecodeOldImage is set, and raises ReplaceImage. From the handler's answers it
 * stores a new image under a new name and draws that instead, or deletes the entry and drops the
 * operator. Other operators pass through unchanged.
 */
using System;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Transforms {
	public class PdfReplaceImageTransform : PdfPageTransform {
		protected override void TransformOperator (Graphics.Operators.PdfContentStreamOperator input, System.Collections.Generic.List<Graphics.Operators.PdfContentStreamOperator> output)
		{
			PdfDisplayImageXObjectOperator pdfDisplayImageXObjectOperator = input as PdfDisplayImageXObjectOperator;
			if(pdfDisplayImageXObjectOperator != null){
				Core.Cos.PdfCosDictionary pdfCosDictionary = this.Context.ContentStreamContainer[PdfNames.Resources] as Core.Cos.PdfCosDictionary;
				if(pdfCosDictionary != null){
					Core.Cos.PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[PdfNames.XObject] as Core.Cos.PdfCosDictionary;
					if(pdfCosDictionary2 != null){
						Core.Cos.PdfCosStream pdfCosStream;
						// An operator whose name is not a stream in the XObject dictionary is
						// dropped from the output, even with no handler attached.
						input = ((pdfCosStream = (pdfCosDictionary2[pdfDisplayImageXObjectOperator.ImageID] as Core.Cos.PdfCosStream)) == null) ? null : input;
						Content.PdfVisualImage pdfVisualImage = (pdfCosStream != null) ?
						(this.decodeOldImage ? ((Imaging.PdfImageDecoder.Decode (pdfCosStream))) : (null)) : (null);
						if(this.replaceImage != null){
							PdfReplaceImageEventArgs pdfReplaceImageEventArgs = new PdfReplaceImageEventArgs (pdfVisualImage, pdfDisplayImageXObjectOperator.ImageID);
							this.replaceImage (this, pdfReplaceImageEventArgs);
							// Nothing changes unless the handler sets DisposeSymbol; set with no
							// NewImage, it removes the image.
							if(pdfReplaceImageEventArgs.DisposeSymbol){
								if(pdfReplaceImageEventArgs.NewImage != null){
									// The old entry stays unless NewImageID equals the old name.
									pdfCosDictionary2 [pdfReplaceImageEventArgs.NewImageID] = pdfReplaceImageEventArgs.NewImage.ImageStream;
									input = new PdfDisplayImageXObjectOperator (pdfReplaceImageEventArgs.NewImageID);
								} else {
									input = null;
									pdfCosDictionary2 [pdfDisplayImageXObjectOperator.ImageID] = null;
								}
							}
						}
					}
				}
			}
			if(input != null){
				output.Add (input);
			}
		}

		private System.EventHandler<PdfReplaceImageEventArgs> replaceImage;

		bool decodeOldImage;
		
		public event EventHandler<PdfReplaceImageEventArgs> ReplaceImage {
			// Combines with a snapshot and retries when another thread changed the field before
			// CompareExchange stored the result.
			add	{ 
				EventHandler<PdfReplaceImageEventArgs> handler2;
				EventHandler<PdfReplaceImageEventArgs> handler = this.replaceImage;
				do {
					handler2 = handler;
					EventHandler<PdfReplaceImageEventArgs> value2 = (EventHandler<PdfReplaceImageEventArgs>)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<EventHandler<PdfReplaceImageEventArgs>>(ref this.replaceImage, value2, handler2);
				} while (handler != handler2);
			}
			remove	{
				EventHandler<PdfReplaceImageEventArgs> handler2;
				EventHandler<PdfReplaceImageEventArgs> handler = this.replaceImage;
				do {
					handler2 = handler;
					EventHandler<PdfReplaceImageEventArgs> value2 = (EventHandler<PdfReplaceImageEventArgs>)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<EventHandler<PdfReplaceImageEventArgs>>(ref this.replaceImage, value2, handler2);
				} while (handler != handler2);
			}
		}

		public bool DecodeOldImage
		{
			get{ return this.decodeOldImage;}
			set{ this.decodeOldImage = value;}
		}

		public PdfReplaceImageTransform ()
		{

			// By default handlers receive a null image rather than a decoded one.
			this.decodeOldImage = false;
		}
	}
}
