/*
 * Rewrites a page's image XObjects so their samples are gray. As each content stream operator
 * passes through TransformOperator, an image-drawing operator has its named image looked up in the
 * container's resources. Unless that image already uses /DeviceGray, it is decoded and replaced in
 * the XObject dictionary by a new stream. ConvertToGray picks a converter by color space family:
 * RGB and CalRGB samples are weighted into one byte each, CalGray is relabelled, indexed images
 * keep their indices but get a gray palette, and other spaces go through ConvertToRgb first. A
 * converter that returns null leaves the original image in place, and every operator is passed on
 * unchanged whether or not its image was replaced.
 */
using System.Collections.Generic;
using System.IO;

using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Transforms
{
	/// <summary>
	/// Represents PDF page transform that converts all color images to grayscale.
	/// </summary>
	/// <example>
	/// 	<para>This example demonstrates how to convert images in a page to grayscale.</para>
	/// 	<code/>
	/// 	<code>
	/// 		<![CDATA[// create new pdf document 
	/// PdfFixedDocument document = new PdfFixedDocument();
	/// 
	/// // load existing PDF document
	/// document.Load(inputFileName);
	/// 
	/// // create pdf transform object
	/// PdfConvertImagesToGrayTransform convertToGrayTransform = new PdfConvertImagesToGrayTransform();
	/// 
	/// // do the transformation
	/// convertToGrayTransform.TransformPage(document.Pages[0]);
	/// 
	/// // save the transformed page to new file
	/// document.Save(outputFileName);]]>
	/// 	</code>
	/// 	<code language="vbnet">
	/// 		<![CDATA[' create new pdf document 
	/// Dim document As New PdfFixedDocument()
	/// 
	/// ' load existing PDF document
	/// document.Load(inputFileName)
	/// 
	/// ' create pdf transform object
	/// Dim convertToGrayTransform As New PdfConvertImagesToGrayTransform()
	/// 
	/// ' do the transformation
	/// convertToGrayTransform.TransformPage(document.Pages(0))
	/// 
	/// ' save the transformed page to new file
	/// document.Save(outputFileName)]]>
	/// 	</code>
	/// </example>
	public class PdfConvertImagesToGrayTransform : PdfPageTransform
	{
		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfConvertImagesToGrayTransform"/> class.
		/// </summary>
		public PdfConvertImagesToGrayTransform()
		{
		}

		#endregion //constructors

		#region protected methods  

		/// <inheritdoc />
		protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
		{
			// Only image-drawing operators trigger a lookup; all others fall straight through to
			// the output list.
			PdfDisplayImageXObjectOperator disImageOper = input as PdfDisplayImageXObjectOperator;

			if (disImageOper != null)
			{
				PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

				if (resources != null)
				{
					PdfCosDictionary xObject = resources[PdfNames.XObject] as PdfCosDictionary;

					if (xObject != null)
					{
						PdfCosStream image = xObject[disImageOper.ImageID] as PdfCosStream;
						if (image != null)
						{
							// Images that have no color space value get the fallback and, like
							// images already in /DeviceGray, are left as they are.
							string cs = image.GetKeyValueAsString("/ColorSpace", "");

							if (cs != "" && cs != "/DeviceGray")
							{

								PdfVisualImage pdfImage = PdfImageDecoder.Decode(image);

								PdfCosStream cosStream = ConvertToGray(pdfImage);

								if (cosStream != null)
								{
									// For the RGB, CalGray and other results the new /ColorSpace
									// is /DeviceGray, so a later operator naming the same ID finds
									// the replaced stream and skips it.
									xObject[disImageOper.ImageID] = (PdfCosObject)cosStream;
								}
							}
						}
					}
				}
			}

			output.Add(input);
		}

		#endregion protected methods


		private PdfCosStream ConvertToGray(PdfVisualImage visualImage)
		{
			PdfCosStream gray = null;

			if (visualImage.ColorSpace.Type == PdfColorSpaceType.Rgb
				|| visualImage.ColorSpace.Type == PdfColorSpaceType.CalRgb)
			{
				gray = ConvertRgbToGray(visualImage);
			}
			else if (visualImage.ColorSpace.Type == PdfColorSpaceType.CalGray)
			{
				// CalGray samples already have one component, so only the dictionary changes: the
				// decoded data is recompressed with Flate and labelled /DeviceGray, and
				// BitsPerComponent keeps its source value.
				gray = new PdfCosStream(visualImage.BaseObject.Items);
				gray[PdfNames.Filter] = PdfNames.FlateDecode;
				gray[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				gray.InternalStream = PdfStreamFilters.Compress((Stream)visualImage.ImageStream);
			}
			else if (visualImage.ColorSpace.Type == PdfColorSpaceType.Indexed)
			{
				gray = ConvertIndexedToGray(visualImage);
			}

			else
			{
				gray = ConvertOtherToGray(visualImage);
			}

			return gray;
		}

		private PdfCosStream ConvertRgbToGray(PdfVisualImage visualImage)
		{
			PdfBlockStream grayStream = new PdfBlockStream();

			if (visualImage.BitsPerComponent == 8)
			{
				byte[] originalRgbBuffer = new byte[3];

				while (visualImage.ImageStream.Read(originalRgbBuffer, 0, 3) == 3)
				{
					// The weights sum to 1, and the +0.5 rounds before the byte cast truncates.
					// Pure red (255,0,0) gives 0.21*255+0.5 = 54.05, stored as 54. White gives
					// 255.5, stored as 255. A short read ends the loop, so a trailing partial
					// pixel is dropped.
					byte gray = (byte)(0.21 * originalRgbBuffer[0] + 0.72 * originalRgbBuffer[1] + 0.07 * originalRgbBuffer[2] + 0.5);
					grayStream.WriteByte(gray);
				}
			}
			else if (visualImage.BitsPerComponent == 4)
			{
				bool alternate = true;

				byte rgb1 = 0;
				byte r = 0;
				byte g = 0;
				byte b = 0;

				for (int i = 0; i < visualImage.Height; i++)
				{
					// Resetting at the start of each row makes every row begin on a fresh byte,
					// matching rows padded to a byte boundary.
					alternate = true;
					for (int j = 0; j < visualImage.Width; j++)
					{
						if (alternate)
						{
							byte x = (byte)visualImage.ImageStream.ReadByte();
							rgb1 = (byte)visualImage.ImageStream.ReadByte();
							r = (byte)(x | 0xF);
							g = (byte)(x << 4 | 0xF);
							b = (byte)(rgb1 | 0xF);
						}
						else
						{
							byte x = (byte)visualImage.ImageStream.ReadByte();
							r = (byte)(rgb1 << 4 | 0xF);
							g = (byte)(x | 0xF);
							b = (byte)(x << 4 | 0xF);
						}

						byte gray = (byte)(0.21 * r + 0.72 * g + 0.07 * b + 0.5);
						grayStream.WriteByte(gray);

						alternate = !alternate;
					}
				}
			}
			else
			{
				// Other sample depths return null, which makes TransformOperator keep the original
				// image.
				return null;
			}

			// Rewinds the gray data so compression reads it from its first byte.
			grayStream.Position = 0;

			// Starts from the source dictionary's entries so keys not set here carry over. Filter,
			// ColorSpace and BitsPerComponent are overwritten because the new samples are one
			// Flate-compressed byte per pixel.
			PdfCosStream cosStreamGray = new PdfCosStream(visualImage.BaseObject.Items)
			{
				[PdfNames.Filter] = PdfNames.FlateDecode,
				[PdfNames.ColorSpace] = PdfNames.DeviceGray,
				[PdfNames.BitsPerComponent] = new PdfCosNumber(8),
				InternalStream = PdfStreamFilters.Compress((Stream)grayStream)
			};
			return cosStreamGray;
		}

		private PdfCosStream ConvertIndexedToGray(PdfVisualImage visualImage)
		{
			(visualImage.ColorSpace as PdfIndexedColorSpace).Init();


			byte[] rgbColorTable = (visualImage.ColorSpace as PdfIndexedColorSpace).RgbColorTable;
			// The table holds three bytes per palette entry, so a 768-byte table gives 256 gray
			// entries.
			byte[] grayColorTable = new byte[rgbColorTable.Length / 3];
			for (int i = 0; i < grayColorTable.Length; i++)
			{
				grayColorTable[i] = (byte)(0.21 * rgbColorTable[3 * i] + 0.72 * rgbColorTable[3 * i + 1] + 0.07 * rgbColorTable[3 * i + 2] + 0.5);
			}
			PdfIndexedColorSpace grayIndexedColorSpace = new PdfIndexedColorSpace();
			grayIndexedColorSpace.BaseColorSpace = new PdfGrayColorSpace();
			grayIndexedColorSpace.ColorCount = grayColorTable.Length;
			grayIndexedColorSpace.ColorTable = grayColorTable;

			// Index samples are reused as they are and only recompressed. BitsPerComponent is not
			// set, so it keeps the source depth, while the color space becomes the new gray-based
			// indexed space.
			PdfCosStream grayStream = new PdfCosStream(visualImage.BaseObject.Items)
			{
				[PdfNames.Filter] = PdfNames.FlateDecode,
				[PdfNames.ColorSpace] = grayIndexedColorSpace.ViewAssistant,
				InternalStream = PdfStreamFilters.Compress((Stream)visualImage.ImageStream)
			};
			return grayStream;
		}

		private PdfCosStream ConvertOtherToGray(PdfVisualImage visualImage)
		{
			PdfBlockStream grayImageStream = new PdfBlockStream();

			int colorSpaces = visualImage.ColorSpace.ColorComponentCount;
			if (visualImage.BitsPerComponent == 8)
			{
				double[] pisNumber = new double[colorSpaces];

				// Each read fills workBuffer with one pixel's components, for example four bytes
				// for a four-component space; a short read ends the loop.
				while (visualImage.ImageStream.Read(workBuffer, 0, colorSpaces) == colorSpaces)
				{
					for (int i = 0; i < colorSpaces; i++)
					{
						// Components are scaled to 0..1 before ConvertToRgb, so a byte of 128
						// becomes about 0.502.
						pisNumber[i] = workBuffer[i] / 255.0;
					}

					// ConvertToRgb writes its result back into workBuffer. Reusing the buffer
					// works because the input was already copied into pisNumber, and its first
					// three bytes are then weighted as in the RGB path.
					visualImage.ColorSpace.ConvertToRgb(pisNumber, 0, workBuffer, 0);

					byte gray = (byte)(0.21 * workBuffer[0] + 0.72 * workBuffer[1] + 0.07 * workBuffer[2] + 0.5);
					grayImageStream.WriteByte(gray);
				}
			}
			else
			{
				// Only 8-bit samples are handled here; null keeps the original image.
				return null;
			}

			grayImageStream.Position = 0;

			PdfCosStream cosStreamGray = new PdfCosStream(visualImage.BaseObject.Items)
			{
				[PdfNames.Filter] = PdfNames.FlateDecode,
				[PdfNames.ColorSpace] = PdfNames.DeviceGray,
				[PdfNames.BitsPerComponent] = new PdfCosNumber(8),
				InternalStream = PdfStreamFilters.Compress((Stream)grayImageStream)
			};
			return cosStreamGray;
		}
	}
}
