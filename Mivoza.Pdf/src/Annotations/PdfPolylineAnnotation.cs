/*
 * Models a polyline markup annotation whose vertices are stored as a flat x,y number array in the
 * annotation dictionary. That array is in page space and is converted to and from visual
 * coordinates through the owning page. Each setter writes its dictionary entry (vertices, padded
 * bounding Rect, C and IC colors, BS width) and then calls RebuildAppearance. RebuildAppearance
 * regenerates the normal appearance form XObject from the current dictionary state. Points can
 * only be set once the annotation has a Page. When annotationType is Polygon, the same code also
 * closes the path.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a polyline, consisting of an arbitrary number of connected line segments.
    /// </summary>
    public class PdfPolylineAnnotation : PdfMarkupAnnotation
    {
        #region ctor :
        /// <summary>
        /// Creates new instance of the PdfPolylineAnnotation class.
        /// </summary>
        public PdfPolylineAnnotation()
        {
            // A new annotation starts with a placeholder 1x1 Rect and a three-component line color
            // of 1,0,0 (red in RGB). The appearance is built right away; with no vertices yet, the
            // stream holds only color and width operators and no path.
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.PolyLine;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            this.annotationType = PdfAnnotationType.Polyline;
            RebuildAppearance();
        }
        #endregion

        /// <summary>
        /// Wraps a dictionary that already exists. Unlike the public constructor, it writes no
        /// defaults and does not rebuild the appearance, so any existing appearance stays as
        /// loaded.
        /// </summary>
        internal PdfPolylineAnnotation(PdfCosDictionary variableToken)
            : base(variableToken)
        {
            this.annotationType = PdfAnnotationType.Polyline;
        }

        #region public PdfPoint[] Points { get; set; }
        /// <summary>
        /// Gets or sets an array of values defining the coordinates of the vertices of the polyline.
        /// </summary>
        public PdfPoint[] Points
        {
            get
            {
                PdfPoint[] points = null;
                PdfCosArray cosPoints = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;
                if (cosPoints != null)
                {
                    if (cosPoints.Length > 0)
                    {
                        // Numbers are read in x,y pairs, and integer division drops a trailing
                        // unpaired value: five numbers give two points. A missing or empty vertex
                        // array makes the getter return null.
                        points = new PdfPoint[cosPoints.Length / 2];
                        for (int i = 0; i < points.Length; i++)
                        {
                            double x = cosPoints.GetElementAsNumber(2 * i);
                            double y = cosPoints.GetElementAsNumber(2 * i + 1);
                            // Without a page, raw page-space coordinates are returned because
                            // there is nothing to convert them against.
                            if (Page != null)
                            {
                                points[i] = PdfPageHelper.PageToVisual(new PdfPoint(x, y), Page);
                            }
                            else
                            {
                                points[i] = new PdfPoint(x, y);
                            }
                        }
                    }
                }

                return points;
            }
            set
            {
                if (Page == null)
                {
                    throw new ArgumentException("You must add the annotation to a page before setting the Points property.");
                }

                // Null clears the vertex entry and returns before RebuildAppearance. The previous
                // appearance stream and Rect are left in place.
                if (value == null)
                {
                    AnnotationDictionary[PdfNames.Vertices] = null;
                    return;
                }
                else
                {
                    // The plus and minus 999999 sentinels seed the bounding-box search, so any
                    // realistic page coordinate replaces them.
                    double minX = 999999;
                    double minY = 999999;
                    double maxX = -999999;
                    double maxY = -999999;
                    bool isValidPath = false;

                    PdfCosArray cosPoints = new PdfCosArray();
                    // The empty array is placed in the dictionary first and filled in place. If
                    // every element of value is null, Vertices ends up empty and Rect is not
                    // changed.
                    AnnotationDictionary[PdfNames.Vertices] = cosPoints;
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (value[i] != null)
                        {
                            // Each point is converted to page space before it is stored, so
                            // Vertices and Rect share the coordinate system the getter converts
                            // back from. Null entries are skipped rather than rejected.
                            PdfPoint point = PdfPageHelper.VisualToPage(value[i], Page);
                            cosPoints.Add(new PdfCosNumber(point.X));
                            cosPoints.Add(new PdfCosNumber(point.Y));
                            if (point.X < minX) minX = point.X;
                            if (point.X > maxX) maxX = point.X;
                            if (point.Y < minY) minY = point.Y;
                            if (point.Y > maxY) maxY = point.Y;
                            isValidPath = true;
                        }
                    }

                    if (isValidPath)
                    {
                        // Rect is the vertex bounding box padded by 25 on every side. For example,
                        // points (100,200) and (300,50) in page space give Rect 75,25,325,225.
                        AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { minX - 25, minY - 25, maxX + 25, maxY + 25 });
                    }
                }

                RebuildAppearance();
            }
        }
        #endregion

        #region public PdfVisualRectangle VisualRectangle { get; set; }
        /// <summary>
        /// Gets or sets the rectangle where annotation is placed on a page.
        /// </summary>
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }
            set
            {
                // Rect is derived only from the vertices in the Points setter, so direct
                // assignment is refused.
                throw new InvalidOperationException("VisualRectangle property cannot be set for polyline / polygon annotations, use the Points property instead.");
            }
        }
        #endregion

        #region public PdfColor InteriorColor { get; set; }
        /// <summary>
        /// Gets or sets the interior color used to fill the annotation's line endings.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                PdfColor color = null;
                PdfCosArray cosColor = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (cosColor != null)
                {
                    // The number of components selects the color type: 1 is gray, 3 is RGB and 4
                    // is CMYK. Any other count yields null.
                    double[] colorArr = cosColor.ToDoubleArray();
                    switch (colorArr.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(colorArr[0]);
                            break;
                        case 3:
                            // RGB components in 0..1 are scaled to bytes with rounding: 0.5 gives
                            // 255*0.5+0.5 = 128.
                            color = new PdfRgbColor((byte)(255 * colorArr[0] + 0.5), (byte)(255 * colorArr[1] + 0.5), (byte)(255 * colorArr[2] + 0.5));
                            break;
                        case 4:
                            color = new PdfCmykColor(colorArr[0], colorArr[1], colorArr[2], colorArr[3]);
                            break;
                    }
                }

                return color;
            }
            set
            {
                // The entry is rewritten and the appearance rebuilt only when the value differs
                // from what the getter reads back.
                if (InteriorColor != value)
                {
                    if (value != null)
                    {
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                            value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                            value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] colorArr = value.Components;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(colorArr);
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.IC] = null;
                    }

                    RebuildAppearance();
                }
            }
        }
        #endregion

        #region public PdfColor LineColor { get; set; }
        /// <summary>
        /// Gets or sets the line color used to colorize of the annotation's lines.
        /// </summary>
        public PdfColor LineColor
        {
            get
            {
                PdfColor color = null;
                PdfCosArray cosColor = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (cosColor != null)
                {
                    double[] colorArr = cosColor.ToDoubleArray();
                    switch (colorArr.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(colorArr[0]);
                            break;
                        case 3:
                            color = new PdfRgbColor((byte)(255 * colorArr[0] + 0.5), (byte)(255 * colorArr[1] + 0.5), (byte)(255 * colorArr[2] + 0.5));
                            break;
                        case 4:
                            color = new PdfCmykColor(colorArr[0], colorArr[1], colorArr[2], colorArr[3]);
                            break;
                    }
                }

                return color;
            }
            set
            {
                // Unlike InteriorColor, this setter does no equality check, so every assignment
                // rebuilds the appearance.
                if (value != null)
                {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                    {
                        throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
                    }

                    double[] colorArr = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(colorArr);
                }
                else
                {
                    AnnotationDictionary[PdfNames.C] = null;
                }

                RebuildAppearance();
            }
        }
        #endregion

        #region public double LineWidth { get; set; }
        /// <summary>
        /// Gets or sets the line width.
        /// </summary>
        public double LineWidth
        {
            get
            {
                // A width of 1 is used when there is no BS dictionary or when that dictionary has
                // no W entry.
                double width = 1;
                PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (borderStyle != null)
                {
                    width = borderStyle.GetKeyValueAsNumber("/W", 1);
                }

                return width;
            }
            set
            {
                // Zero is accepted. RebuildAppearance then writes no width and no stroke color, so
                // lines are not stroked.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("LineWidth");
                }

                if (value != LineWidth)
                {
                    PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (borderStyle == null)
                    {
                        // The BS dictionary is created only when it is missing; it also gets an S
                        // entry, and an existing one keeps its other keys.
                        borderStyle = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = borderStyle;
                        borderStyle[PdfNames.S] = PdfNames.S;
                    }

                    borderStyle[PdfNames.W] = new PdfCosNumber(value);

                    RebuildAppearance();
                }
            }
        }
        #endregion

        internal override void RebuildAppearance()
        {
            PdfCosStream cosStream = new PdfCosStream();
            cosStream[PdfNames.Type] = PdfNames.XObject;
            cosStream[PdfNames.Subtype] = PdfNames.Form;
            cosStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray array = new PdfCosArray();
            array.Add(PdfNames.PDF);

            PdfCosDictionary procSet = new PdfCosDictionary();
            procSet[PdfNames.ProcSet] = array;

            string opacity = "";
            // A graphics state named /Opacity is added only for opacity in [0,1). Its gs operator
            // is written first so it applies to everything painted after it.
            if (Opacity < 1 && Opacity >= 0)
            {
                PdfCosDictionaryContainer gstate = new PdfCosDictionaryContainer();
                gstate[PdfNames.Type] = PdfNames.ExtGState;
                gstate[PdfNames.CA] = new PdfCosNumber(Opacity);
                gstate[PdfNames.ca] = new PdfCosNumber(Opacity);

                PdfCosDictionary grstate = new PdfCosDictionary();
                grstate["/Opacity"] = gstate;
                procSet[PdfNames.ExtGState] = grstate;

                opacity = "/Opacity gs\r\n";
            }

            cosStream[PdfNames.Resources] = procSet;
            cosStream.InternalStream = new PdfBlockStream();
            PdfTokenWriter.Write(cosStream.InternalStream, opacity);

            PdfStandardRectangle rectangle = Rectangle;
            double width = rectangle.Width;
            double height = rectangle.Height;
            int rotation = Rotation;
            // For quarter-turn rotations the form's width and height are swapped and a scale is
            // written to stretch content back. For example, a 200x100 Rect gives width 100, height
            // 200, ratioWidth 2, ratioHeight 0.5, and writes "0.5 0 0 2 0 0 cm".
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = rectangle.Height;
                height = rectangle.Width;
                double ratioWidth = rectangle.Width / width;
                double ratioHeight = rectangle.Height / height;
                PdfTokenWriter.WriteNumbers((Stream)cosStream.InternalStream, new double[] { ratioHeight, 0, 0, ratioWidth });
                PdfTokenWriter.Write(cosStream.InternalStream, "0 0 cm\n");
            }

            // BBox starts at the origin, which is why vertices are later shifted by the Rect's
            // lower-left corner. Matrix comes from PageRotationMatrix for the same box and
            // rotation.
            double[] arrBox = new double[] { 0, 0, width, height };
            cosStream[PdfNames.BBox] = new PdfCosArray(arrBox);

            double[] arrM = ContentStreamWriter.PageRotationMatrix(arrBox, rotation);
            cosStream[PdfNames.Matrix] = new PdfCosArray(arrM);

            double lineWidth = LineWidth;

            // paintType indexes this table. A line color with a positive width adds 2 and an
            // interior color adds 1, so line only gives "S", interior only gives "f", both give
            // "B", and neither gives an empty operator.
            string[] paintOperators = new string[4] { "", "f", "S", "B" };
            int paintType = 0;
            if (LineColor != null && lineWidth > 0)
            {
                // doubleBuffer receives the color components, and the returned count tells
                // WriteColor how many of them to use.
                int count = LineColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(cosStream.InternalStream, doubleBuffer, 0, count, true);
                paintType = 2;
            }

            if (InteriorColor != null)
            {
                int count = InteriorColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(cosStream.InternalStream, doubleBuffer, 0, count, false);
                paintType++;
            }

            if (lineWidth > 0)
            {
                PdfTokenWriter.WriteNumbers((Stream)cosStream.InternalStream, new double[] { lineWidth });
                PdfTokenWriter.Write(cosStream.InternalStream, "w\n");
            }

            PdfCosArray cosPoints = AnnotationDictionary[PdfNames.Vertices] as PdfCosArray;
            if (cosPoints != null)
            {
                if (cosPoints.Length > 0)
                {
                    double[] points = cosPoints.ToDoubleArray();
                    if (points.Length > 1)
                    {
                        // Each vertex is made relative to the Rect's lower-left corner. With Rect
                        // 75,25,325,225, vertex (100,200) becomes (25,175). The first vertex
                        // starts the path with m and each later one adds a segment with l.
                        double offsetX = points[0] - rectangle.LLX;
                        double offsetY = points[1] - rectangle.LLY;

                        PdfTokenWriter.WriteNumbers((Stream)cosStream.InternalStream, new double[] { offsetX, offsetY });
                        PdfTokenWriter.Write(cosStream.InternalStream, "m\n");
                    }

                    for (int i = 2; i < points.Length; i = i + 2)
                    {
                        double x = points[i] - rectangle.LLX;
                        double y = points[i + 1] - rectangle.LLY;
                        PdfTokenWriter.WriteNumbers((Stream)cosStream.InternalStream, new double[] { x, y });
                        PdfTokenWriter.Write(cosStream.InternalStream, "l\n");
                    }

                    // The painting operator is written only when there are at least two vertices,
                    // that is, four numbers. A single vertex leaves an unpainted move.
                    if (points.Length > 3)
                    {
                        // Polygon type closes the path with h before painting, so the last vertex
                        // joins the first.
                        if (annotationType == PdfAnnotationType.Polygon)
                        {
                            PdfTokenWriter.Write(cosStream.InternalStream, "h ");
                        }

                        PdfTokenWriter.Write(cosStream.InternalStream, paintOperators[paintType] + "\n");
                    }
                }
            }

            // The content is compressed and marked FlateDecode. The new AP dictionary holds it as
            // the normal appearance and replaces any previous AP entry. The cached appearance
            // object is refreshed to match.
            cosStream.InternalStream = PdfStreamFilters.Compress((Stream)cosStream.InternalStream);

            cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary ap = new PdfCosDictionary();
            ap[PdfNames.N] = cosStream;
            AnnotationDictionary[PdfNames.AP] = ap;
            this.appearance = new PdfAnnotationAppearance(cosStream);
        }
    }
}
