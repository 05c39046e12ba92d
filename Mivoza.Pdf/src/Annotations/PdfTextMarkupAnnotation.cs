/*
 * Models a text markup annotation (highlight, underline, strike-out or squiggly) and regenerates
 * its normal appearance stream whenever the subtype, rectangle or color changes. The Subtype,
 * QuadPoints and C entries of the annotation dictionary are the shared state. The setters write
 * these entries and then call RebuildAppearance, which reads them back through TextMarkupType,
 * Rectangle and TextMarkupColor to build a compressed form XObject stored under AP N.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents text markup annotation.
	/// </summary>
	public class PdfTextMarkupAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Creates new instance of the PdfTextMarkupAnnotation. 
		/// </summary>
		public PdfTextMarkupAnnotation()
		{
			// Subtype and C must be set before the RebuildAppearance call at the end, because it
			// reads both. The result is a yellow RGB highlight over a 1 by 1 rectangle.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Highlight;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 1, 0 }); //yellow

			annotationType = PdfAnnotationType.TextMarkup;

			RebuildAppearance();
		}

		/// <summary>
		/// No appearance is rebuilt for a loaded annotation here, so its stored AP entry is left as
		/// it is.
		/// </summary>
		internal PdfTextMarkupAnnotation(PdfCosDictionary annotationDictionary)
			: base(annotationDictionary)
		{
			annotationType = PdfAnnotationType.TextMarkup;
		}

		/// <summary>
		/// Gets or sets the text markup annotation type.
		/// </summary>
		public PdfTextMarkupAnnotationType TextMarkupType
		{
			get
			{
				PdfTextMarkupAnnotationType result = PdfTextMarkupAnnotationType.Highlight;
				// A missing Subtype, or one that is not recognized, reads as Highlight.
				string subtype = AnnotationDictionary.GetKeyValueAsString("/Subtype", string.Empty);

				if (subtype == "/Highlight")
				{
					result = PdfTextMarkupAnnotationType.Highlight;
				}
				else if (subtype == "/Squiggly")
				{
					result = PdfTextMarkupAnnotationType.Squiggly;
				}
				else if (subtype == "/StrikeOut")
				{
					result = PdfTextMarkupAnnotationType.StrikeOut;
				}
				else if(subtype == "/Underline")
				{
					result = PdfTextMarkupAnnotationType.Underline;
				}

				return result;
			}

			set
			{
				// The enum name becomes the PDF name, so StrikeOut gives /StrikeOut. The
				// comparison skips the rebuild when the type does not change.
				if (value != this.TextMarkupType)
				{
					AnnotationDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
					this.RebuildAppearance();
				}
			}
		}

		internal override PdfStandardRectangle Rectangle
		{
			get
			{
				return base.Rectangle;
			}
			set
			{
				base.Rectangle = value;

				// The corners are listed upper-left, upper-right, lower-left, lower-right. For
				// example, a rectangle from (10,20) to (110,40) gives [10 40 110 40 10 20 110 20].
				AnnotationDictionary[PdfNames.QuadPoints] = new PdfCosArray(new double[] { value.LLX, value.URY, value.URX, value.URY, value.LLX, value.LLY, value.URX, value.LLY });

				this.RebuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets text markup color.
		/// </summary>
		public PdfColor TextMarkupColor
		{
			get
			{
				PdfColor result = null;

				PdfCosArray c = AnnotationDictionary[PdfNames.C] as PdfCosArray;

				if (c != null)
				{
					// One component gives gray, three give RGB and four give CMYK; any other count
					// returns null. RGB components are scaled to bytes with rounding, so 0.5 gives
					// 128 and 1 gives 255.
					double[] a = c.ToDoubleArray();

					switch (a.Length)
					{
						case 1:
							result = new PdfGrayColor(a[0]);
							break;
						case 3:
							result = new PdfRgbColor((byte)(255.0 * a[0] + 0.5), (byte)(255.0 * a[1] + 0.5), (byte)(255.0 * a[2] + 0.5));
							break;
						case 4:
							result = new PdfCmykColor(a[0], a[1], a[2], a[3]);
							break;
					}
				}

				return result;
			}
			set
			{
				// Only Gray, RGB and CMYK colors are accepted. Null stores null under C, and
				// RebuildAppearance then writes no drawing operators.
				if (value != null && value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
				{
					throw new ArgumentOutOfRangeException("TextMarkupColor", "TextMarkupColor must be Gray, RGB or CMYK.");
				}

				if (value != null)
				{
					double[] array = value.Components;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(array);
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}

				this.RebuildAppearance();
			}
		}

		internal override void RebuildAppearance()
		{
			PdfCosStream apStream = new PdfCosStream();

			apStream[PdfNames.Type] = PdfNames.XObject;
			apStream[PdfNames.Subtype] = PdfNames.Form;

			apStream[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procset = new PdfCosArray();
			procset.Add(PdfNames.PDF);

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procset;

			string opacityName = string.Empty;
			// Highlight always uses the Multiply blend mode and ignores Opacity. The other types
			// get an opacity graphics state only when Opacity is at least 0 and below 1.
			if (TextMarkupType == PdfTextMarkupAnnotationType.Highlight)
			{
				PdfCosDictionaryContainer gsParams = new PdfCosDictionaryContainer();
				gsParams[PdfNames.Type] = PdfNames.ExtGState;
				gsParams[PdfNames.BM] = PdfNames.Multiply;

				PdfCosDictionary eGStates = new PdfCosDictionary();
				eGStates["/MultiplyBlendMode"] = gsParams;

				resources[PdfNames.ExtGState] = eGStates;

				opacityName = "/MultiplyBlendMode gs\r\n";
			}
			else if (Opacity < 1.0)
			{
				if (Opacity >= 0.0)
				{
					PdfCosDictionaryContainer gsParams = new PdfCosDictionaryContainer();
					gsParams[PdfNames.Type] = PdfNames.ExtGState;
					gsParams[PdfNames.CA] = new PdfCosNumber(Opacity);
					gsParams[PdfNames.ca] = new PdfCosNumber(Opacity);
					gsParams[PdfNames.BM] = PdfNames.Multiply;

					PdfCosDictionary eGStates = new PdfCosDictionary();
					eGStates["/Opacity"] = gsParams;

					resources[PdfNames.ExtGState] = eGStates;

					opacityName = "/Opacity gs\r\n";
				}
			}

			apStream[PdfNames.Resources] = resources;

			PdfStandardRectangle rect = Rectangle;

			double width = rect.Width;
			double height = rect.Height;

			int angle = Rotation;

			// Quarter-turn rotations swap width and height. For example, a 100 by 20 rectangle
			// rotated by 90 gets a BBox of 20 by 100.
			if (angle == 90 || angle == -90 || angle == 270 || angle == -270)
			{
				width = rect.Height;
				height = rect.Width;
			}

			double[] bbox = { 0, 0, width, height };

			apStream[PdfNames.BBox] = new PdfCosArray(bbox);

			apStream[PdfNames.Matrix] = new PdfCosArray(ContentStreamWriter.PageRotationMatrix(bbox, angle));

			apStream.InternalStream = new PdfBlockStream();
			// Any gs operator is written first, so it applies to all of the drawing that follows.
			PdfTokenWriter.Write(apStream.InternalStream, opacityName);

			PdfColor color = this.TextMarkupColor;

			if (color != null)
			{
				// The components go into the shared doubleBuffer, and colorLength tells WriteColor
				// how many of them to read.
				int colorLength = color.GetComponents(doubleBuffer, 0);

				switch (this.TextMarkupType)
				{
					case PdfTextMarkupAnnotationType.Highlight:
						// Fills one rectangle that covers the whole box.
						PdfTokenWriter.WriteColor(apStream.InternalStream, doubleBuffer, 0, colorLength, false);
						PdfTokenWriter.Write(apStream.InternalStream, "0 0 ");
						PdfTokenWriter.WriteNumbers(apStream.InternalStream, new double[] { width, height });
						PdfTokenWriter.Write(apStream.InternalStream, "re f");
						break;
					case PdfTextMarkupAnnotationType.Underline:
						// Strokes a line of width 1 at y = 0.5 across the full width.
						PdfTokenWriter.Write(apStream.InternalStream, "1 w "); //line width 1

						PdfTokenWriter.WriteColor(apStream.InternalStream, doubleBuffer, 0, colorLength, true);

						PdfTokenWriter.Write(apStream.InternalStream, "0 0.5 m ");

						PdfTokenWriter.WriteNumbers(apStream.InternalStream, new double[] { width });

						PdfTokenWriter.Write(apStream.InternalStream, "0.5 l S");
						break;
					case PdfTextMarkupAnnotationType.StrikeOut:
						// Strokes a horizontal line at half the height.
						PdfTokenWriter.WriteColor(apStream.InternalStream, doubleBuffer, 0, colorLength, true);
						PdfTokenWriter.Write(apStream.InternalStream, "0 ");

						PdfTokenWriter.WriteNumbers(apStream.InternalStream, new double[] { height / 2 });
						PdfTokenWriter.Write(apStream.InternalStream, "m ");

						PdfTokenWriter.WriteNumbers(apStream.InternalStream, new double[] { width, height / 2 });
						PdfTokenWriter.Write(apStream.InternalStream, " l S");
						break;
					case PdfTextMarkupAnnotationType.Squiggly:
						PdfTokenWriter.WriteColor(apStream.InternalStream, doubleBuffer, 0, colorLength, true);

						PdfTokenWriter.Write(apStream.InternalStream, "0 0 m ");

						bool draw = true;

						double amplitude = 2;
						// Draws a zigzag from (0,0) with a vertex every 2 units, alternating
						// between y = 2 and y = 0. For width 7 the vertices are (2,2), (4,0) and
						// (6,2). A width of 2 or less gives only the starting point.
						for (double i = amplitude; i < width; i += amplitude)
						{
							PdfTokenWriter.WriteNumbers(apStream.InternalStream, new double[] { i, draw ? amplitude : 0.0 });
							PdfTokenWriter.Write(apStream.InternalStream, "l ");

							draw = !draw;
						}

						PdfTokenWriter.Write(apStream.InternalStream, "S");
						
						break;
				}
			}

			apStream.InternalStream = PdfStreamFilters.Compress(apStream.InternalStream);

			// The Filter entry names FlateDecode because the body was just compressed, so these
			// two steps must stay together.
			apStream[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary ap = new PdfCosDictionary();
			ap[PdfNames.N] = apStream;

			AnnotationDictionary[PdfNames.AP] = ap;

			appearance = new PdfAnnotationAppearance(apStream);
		}
	}
}
