/*
 * Keeps an ink annotation's strokes, color and stroke width in its COS dictionary, and regenerates
 * a Form XObject appearance stream after each change. Points converts between the InkList's flat
 * x,y number arrays in page space and arrays of visual-space points, using PdfPageHelper with the
 * owning Page. The Points setter widens Rect to enclose the strokes with a 25-unit margin before
 * it rebuilds the appearance, because RebuildAppearance draws every point relative to Rect's
 * lower-left corner. InkColor and InkWidth read and write the C array and the BS dictionary's W
 * entry. SaveActivity recomputes bounds from the stored InkList and replaces Rect only when the
 * strokes reach outside it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents an ink annotation used to edit free hand drawing.
	/// </summary>
	public class PdfInkAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// A new annotation starts with an empty InkList, a Rect from (0,0) to (1,1) and red ink
		/// (RGB 1,0,0).
		/// </summary>
		public PdfInkAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Ink;
			AnnotationDictionary[PdfNames.InkList] = new PdfCosArray();
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
			annotationType = PdfAnnotationType.Ink;
		}

		/// <summary>
		/// Wraps an existing dictionary and leaves its entries as they are; only the annotation
		/// type is set.
		/// </summary>
		internal PdfInkAnnotation(PdfCosDictionary variableToken) : base(variableToken)
		{
			annotationType = PdfAnnotationType.Ink;
		}

		/// <summary>
		/// Gets or sets the list of ink line segment in the annotation.
		/// </summary>
		public PdfPoint[][] Points
		{
			get
			{
				PdfPoint[][] points = null;

				// Returns null, not an empty array, when InkList is missing or has no entries.
				PdfCosArray inkList = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
				if (inkList != null)
				{
					if (inkList.Length > 0)
					{
						points = new PdfPoint[inkList.Length][];
						for (int i = 0; i < points.Length; i++)
						{
							// A stroke entry that is not an array leaves a null slot in the
							// result.
							PdfCosArray arr = inkList[i] as PdfCosArray;
							if (arr != null)
							{
								// An odd trailing number is dropped: an array of 5 numbers yields
								// 2 points.
								points[i] = new PdfPoint[arr.Length / 2];
								for (int j = 0; j < points[i].Length; j++)
								{
									double x = arr.GetElementAsNumber(2 * j);
									double y = arr.GetElementAsNumber((2 * j) + 1);
									// Without a page, the raw page-space coordinates are returned
									// unconverted.
									if (Page != null)
									{
										points[i][j] = PdfPageHelper.PageToVisual(new PdfPoint(x, y), Page);
									}
									else
									{
										points[i][j] = new PdfPoint(x, y);
									}
								}
							}
						}

					}
				}

				return points;
			}

			set
			{
				// Page is required because VisualToPage needs it to convert each point.
				if (Page == null)
				{
					throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
				}

				if (value == null)
				{
					AnnotationDictionary[PdfNames.InkList] = null;
					RebuildAppearance();
				}
				else
				{
					// Bounds start at ±999999 so the first stored point replaces them.
					double minX = 999999;
					double minY = 999999;
					double maxX = -999999;
					double maxY = -999999;
					bool somePointsAreSet = false;
					PdfCosArray masterCos = new PdfCosArray();
					// The new InkList replaces the old one before the loop, so earlier strokes are
					// discarded.
					AnnotationDictionary[PdfNames.InkList] = masterCos;

					for (int i = 0; i < value.Length; i++)
					{
						// Null or empty strokes are skipped, so the stored InkList can have fewer
						// entries than value; null points inside a stroke are skipped too.
						if (value[i] != null && value[i].Length > 0)
						{
							PdfCosArray cosArray = new PdfCosArray();
							for (int j = 0; j < value[i].Length; j++)
							{
								if (value[i][j] != null)
								{
									PdfPoint point = PdfPageHelper.VisualToPage(value[i][j], Page);
									cosArray.Add(new PdfCosNumber(point.X));
									cosArray.Add(new PdfCosNumber(point.Y));

									if (point.X < minX)
									{
										minX = point.X;
									}

									if (point.X > maxX)
									{
										maxX = point.X;
									}

									if (point.Y < minY)
									{
										minY = point.Y;
									}

									if (point.Y > maxY)
									{
										maxY = point.Y;
									}

									somePointsAreSet = true;
								}
							}

							masterCos.Add(cosArray);
						}
					}

					if (somePointsAreSet == true)
					{
						// Example: page points spanning (100,200) to (150,260) give Rect [75 175
						// 175 285]. If no point was stored, Rect keeps its previous value.
						AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minX - 25, minY - 25, maxX + 25, maxY + 25 });
					}

					RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets the ink color.
		/// </summary>
		public PdfColor InkColor
		{
			get
			{
				PdfColor color = null;

				PdfCosArray array = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (array != null)
				{
					// The number of components picks the color space: 1 is gray, 3 is RGB, 4 is
					// CMYK; any other count returns null.
					double[] values = array.ToDoubleArray();
					switch (values.Length)
					{
						case 1:
							color = new PdfGrayColor(values[0]);
							break;

						case 3:
							// RGB components from 0 to 1 are scaled to bytes with rounding: 0.5
							// becomes 127.5 + 0.5, that is 128.
							color = new PdfRgbColor((byte)((255.0 * values[0]) + 0.5), (byte)((255.0 * values[1]) + 0.5), (byte)((255.0 * values[2]) + 0.5));
							break;

						case 4:
							color = new PdfCmykColor(values[0], values[1], values[2], values[3]);
							break;
					}

				}

				return color;
			}

			set
			{
				if (value != null)
				{
					// The C array can only hold gray, RGB or CMYK components, so any other color
					// space is rejected.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("InkColor", "InkColor must be Gray, RGB or CMYK.");
					}

					double[] values = value.Components;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(values);
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}

				RebuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the ink width of the annotation.
		/// </summary>
		public double InkWidth
		{
			get
			{
				double width = 1;

				PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (borderStyle != null)
				{
					// Width defaults to 1 when there is no BS dictionary or it has no W entry.
					width = borderStyle.GetKeyValueAsNumber("/W", 1);
				}

				return width;
			}

			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				// An unchanged width skips both the write and the appearance rebuild.
				if (value != InkWidth)
				{
					PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (borderStyle == null)
					{
						borderStyle = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = borderStyle;
						// A new border style dictionary gets style /S, the solid border style.
						borderStyle[PdfNames.S] = PdfNames.S;
					}

					borderStyle[PdfNames.W] = new PdfCosNumber(value);

					RebuildAppearance();
				}
			}
		}

		/// <summary>
		/// Rect is derived from the strokes, so the rectangle can only change through Points.
		/// </summary>
		public override PdfVisualRectangle VisualRectangle
		{
			get
			{
				return base.VisualRectangle;
			}

			set
			{
				throw new InvalidOperationException("VisualRectangle property cannot be set for ink annotations, use the Points property instead.");
			}
		}

		/// <summary>
		/// Widens Rect to cover the stored strokes without rebuilding the appearance.
		/// </summary>
		internal void SaveActivity()
		{
			double minX = 999999;
			double minY = 999999;
			double maxX = -999999;
			double maxY = -999999;
			bool somePointsAreSet = false;

			PdfCosArray masterCos = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
			if (masterCos != null && masterCos.Length > 0)
			{
				for (int i = 0; i < masterCos.Length; i++)
				{
					PdfCosArray arr = masterCos[i] as PdfCosArray;
					if (arr != null)
					{
						for (int j = 0; j < arr.Length; j += 2)
						{
							double x = arr.GetElementAsNumber(j);
							double y = arr.GetElementAsNumber(j + 1);

							if (x < minX)
							{
								minX = x;
							}

							if (x > maxX)
							{
								maxX = x;
							}

							if (y < minY)
							{
								minY = y;
							}

							if (y > maxY)
							{
								maxY = y;
							}

							somePointsAreSet = true;
						}
					}
				}
			}

			PdfStandardRectangle rect = Rectangle;
			// Rect is replaced only when a corner of the point bounds lies outside it; if InkList
			// holds no points, Rect is left untouched.
			if (somePointsAreSet && (rect.IsPointInRectangle(minX, minY) == false || rect.IsPointInRectangle(maxX, maxY) == false))
			{
				AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minX - 25, minY - 25, maxX + 25, maxY + 25 });
			}
		}

		/// <summary>
		/// Builds a fresh Form XObject on each call and installs it as the normal (N) appearance,
		/// replacing any earlier /AP.
		/// </summary>
		internal override void RebuildAppearance()
		{
			PdfCosStream streamCos = new PdfCosStream();
			streamCos[PdfNames.Type] = PdfNames.XObject;
			streamCos[PdfNames.Subtype] = PdfNames.Form;
			streamCos[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSetDict = new PdfCosArray();
			procSetDict.Add(PdfNames.PDF);

			PdfCosDictionary resourceDict = new PdfCosDictionary();
			resourceDict[PdfNames.ProcSet] = procSetDict;

			string gsLine = "";
			// The ExtGState is added only for opacity in [0,1); it sets both stroking (CA) and
			// non-stroking (ca) alpha, and an opacity of 1 writes no gs operator.
			if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer opacityParent = new PdfCosDictionaryContainer();
				opacityParent[PdfNames.Type] = PdfNames.ExtGState;
				opacityParent[PdfNames.CA] = new PdfCosNumber(Opacity);
				opacityParent[PdfNames.ca] = new PdfCosNumber(Opacity);

				PdfCosDictionary opacityDict = new PdfCosDictionary();
				opacityDict["/Opacity"] = opacityParent;

				resourceDict[PdfNames.ExtGState] = opacityDict;

				gsLine = "/Opacity gs\n";
			}

			streamCos[PdfNames.Resources] = resourceDict;

			streamCos.InternalStream = new PdfBlockStream();
			PdfTokenWriter.Write(streamCos.InternalStream, gsLine);

			PdfStandardRectangle rect = Rectangle;
			double width = rect.Width;
			double height = rect.Height;

			int angle = Rotation;
			if (angle == 90 || angle == -90 || angle == 270 || angle == -270)
			{
				// For quarter-turn rotations the BBox uses the swapped dimensions, so that
				// PageRotationMatrix maps it back onto the unrotated Rect.
				width = rect.Height;
				height = rect.Width;

				double transXScale = rect.Width / width;
				double transYScale = rect.Height / height;

				PdfTokenWriter.WriteNumbers(streamCos.InternalStream, new double[] { transYScale, 0, 0, transXScale });

				PdfTokenWriter.Write(streamCos.InternalStream, "0 0 cm\n");
			}

			double[] bbox = new double[] { 0, 0, width, height };
			streamCos[PdfNames.BBox] = new PdfCosArray(bbox);

			double[] matrix = ContentStreamWriter.PageRotationMatrix(bbox, angle);

			streamCos[PdfNames.Matrix] = new PdfCosArray(matrix);

			double inkWidth = InkWidth;
			// With no color or a zero width, no strokes are drawn, but the stream is still
			// written, compressed and installed.
			if (InkColor != null && inkWidth > 0)
			{
				int len = InkColor.GetComponents(doubleBuffer, 0);

				PdfTokenWriter.WriteColor(streamCos.InternalStream, doubleBuffer, 0, len, true);

				PdfTokenWriter.WriteNumbers(streamCos.InternalStream, new double[] { inkWidth });
				PdfTokenWriter.Write(streamCos.InternalStream, "w\n");

				// Round line joins and round line caps.
				PdfTokenWriter.Write(streamCos.InternalStream, "1 j 1 J\n");

				PdfCosArray masterCos = AnnotationDictionary[PdfNames.InkList] as PdfCosArray;
				if (masterCos != null)
				{
					for (int i = 0; i < masterCos.Length; i++)
					{
						PdfCosArray arr = masterCos[i] as PdfCosArray;
						if (arr != null)
						{
							if (arr.Length > 0)
							{
								double[] points = arr.ToDoubleArray();

								if (points.Length > 1)
								{
									// Points are shifted by Rect's lower-left corner to match the
									// BBox origin: (100,200) with Rect [75 175 ...] is drawn at
									// (25,25).
									double x = points[0] - rect.LLX;
									double y = points[1] - rect.LLY;
									PdfTokenWriter.WriteNumbers(streamCos.InternalStream, new double[] { x, y });
									PdfTokenWriter.Write(streamCos.InternalStream, "m\n");
								}

								// Coordinates are read in x,y pairs starting after the first
								// point; an odd trailing value is ignored.
								for (int j = 2; j + 1 < points.Length; j += 2)
								{
									double x = points[j] - rect.LLX;
									double y = points[j + 1] - rect.LLY;
									PdfTokenWriter.WriteNumbers(streamCos.InternalStream, new double[] { x, y });
									PdfTokenWriter.Write(streamCos.InternalStream, "l\n");
								}

								// Stroking needs at least two points; a single point leaves a lone
								// moveto with no paint operator.
								if (points.Length > 3)
								{
									PdfTokenWriter.Write(streamCos.InternalStream, "S\n");
								}
							}
						}
					}
				}
			}


			// The stream is compressed and then marked FlateDecode so that readers decode it.
			streamCos.InternalStream = PdfStreamFilters.Compress(streamCos.InternalStream);
			streamCos[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
			appearanceDictionary[PdfNames.N] = streamCos;

			AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
			// Keeps the in-memory appearance object in step with the /AP entry just written.
			appearance = new PdfAnnotationAppearance(streamCos);
		}
	}
}
