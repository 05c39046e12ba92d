/*
 * Models a PDF line annotation by reading and writing its COS dictionary entries directly: L holds
 * the two endpoints, C and IC the stroke and fill colours, BS/W the width and LE the two ending
 * symbols. Property setters update those entries, keep Rect padded around the line where they
 * touch the geometry, and then call RebuildAppearance. RebuildAppearance regenerates a
 * Flate-compressed form XObject under AP/N from the current entries. The drawing helpers write
 * path operators into that stream and return the points where the main segment should start and
 * end, so ending symbols and the line join up. Point properties convert between visual and page
 * coordinates through the attached page, so setting them needs a page first.
 */
using System;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents the PDF Line Annotation.
    /// </summary>
    public class PdfLineAnnotation : PdfMarkupAnnotation
    {
        /// <summary>
        /// Creates new PDF Line Annotation object.
        /// </summary>
        public PdfLineAnnotation()
        {
            // The defaults are a red RGB line from (0,0) to (1,1) inside a 1×1 Rect. They ensure
            // RebuildAppearance has coordinates and a colour to draw the first appearance.
            this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.Line;
            this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            this.AnnotationDictionary[PdfNames.Rect] =  new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // L uses the same four numbers as Rect, x1 y1 x2 y2, so the initial line runs corner
            // to corner of the initial Rect.
            this.AnnotationDictionary[PdfNames.L] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            this.annotationType = PdfAnnotationType.Line;
            // RebuildAppearance must come after the entries above because it reads Rect, C, L and
            // the width from the dictionary.
            RebuildAppearance();
        }

        /// <summary>
        /// Wraps a dictionary read from an existing document; this constructor itself writes no
        /// defaults and does not call RebuildAppearance.
        /// </summary>
        internal PdfLineAnnotation(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            this.annotationType = PdfAnnotationType.Line;
        }

        /// <summary>
        /// Gets or sets the interior color.
        /// </summary>
        public PdfColor InteriorColor
        {
            get
            {
                // Returns null when IC is absent or not an array, and also when its length is
                // anything other than 1, 3 or 4, since no case matches.
                PdfColor color = null;

                PdfCosArray cosArray = this.AnnotationDictionary[PdfNames.IC] as PdfCosArray;

                if (cosArray != null)
                {
                    double[] values = cosArray.ToDoubleArray();

                    switch (values.Length)
                    {
                        case (1):
                            {
                                color = new PdfGrayColor(values[0]);
                                break;
                            }
                        case (3):
                            {
                                // RGB components stored in 0..1 are scaled to bytes with
                                // round-half-up: 0.5 becomes 127.5 + 0.5 = 128, and 1 becomes
                                // 255.5, truncated to 255.
                                color = new PdfRgbColor((byte)((255 * values[0]) + 0.5), (byte)((255 * values[1]) + 0.5), (byte)((255 * values[2]) + 0.5));
                                break;
                            }
                        case (4):
                            {
                                color = new PdfCmykColor(values[0], values[1], values[2], values[3]);
                                break;
                            }
                    }
                }

                return color;
            }
            set
            {
                // The comparison is against a colour freshly built from IC, so clearing an already
                // absent interior colour with null skips the rebuild.
                if (this.InteriorColor != value)
                {
                    if (value != null)
                    {
                        // Only these three spaces correspond to the 1, 3 and 4 component layouts
                        // the getter decodes.
                        if ((value.ColorSpace.Type != PdfColorSpaceType.Gray) && (value.ColorSpace.Type != PdfColorSpaceType.Rgb) && (value.ColorSpace.Type != PdfColorSpaceType.Cmyk))
                        {
                            throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] values = value.Components;

                        this.AnnotationDictionary[PdfNames.IC] = new PdfCosArray(values);
                    }
                    else
                    {
                        // With IC gone the getter finds no array, and RebuildAppearance then
                        // writes no fill colour and leaves the fill bit out of the paint operator.
                        this.AnnotationDictionary[PdfNames.IC] = null;
                    }

                    RebuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the line color.
        /// </summary>
        public PdfColor LineColor
        {
            get
            {
                PdfColor color = null;

                // Decodes C with the same 1, 3 or 4 length rules and the same RGB byte rounding as
                // InteriorColor.
                PdfCosArray cosArray = this.AnnotationDictionary[PdfNames.C] as PdfCosArray;

                if (cosArray != null)
                {
                    double[] values = cosArray.ToDoubleArray();

                    switch (values.Length)
                    {
                        case (1):
                            {
                                color = new PdfGrayColor(values[0]);
                                break;
                            }
                        case (3):
                            {
                                color = new PdfRgbColor((byte)((255 * values[0]) + 0.5), (byte)((255 * values[1]) + 0.5), (byte)((255 * values[2]) + 0.5));
                                break;
                            }
                        case (4):
                            {
                                color = new PdfCmykColor(values[0], values[1], values[2], values[3]);
                                break;
                            }
                    }
                }

                return color;
            }
            set
            {
                // Unlike InteriorColor, this setter has no equality check, so every assignment
                // regenerates the appearance.
                if (value != null)
                {
                    if ((value.ColorSpace.Type != PdfColorSpaceType.Gray) && (value.ColorSpace.Type != PdfColorSpaceType.Rgb) && (value.ColorSpace.Type != PdfColorSpaceType.Cmyk))
                    {
                        throw new ArgumentOutOfRangeException("LineColor", "LineColor must be Gray, RGB or CMYK.");
                    }

                    double[] values = value.Components;

                    this.AnnotationDictionary[PdfNames.C] = new PdfCosArray(values);
                }
                else
                {
                    // Without C, RebuildAppearance writes no stroke colour and leaves the stroke
                    // bit clear, so the path is not stroked.
                    this.AnnotationDictionary[PdfNames.C] = null;
                }

                RebuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the width of the border.
        /// </summary>
        public double LineWidth
        {
            get
            {
                // Width defaults to 1 both when BS is missing and when BS has no W entry.
                double width = 1;

                PdfCosDictionary borderStyleDictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                if (borderStyleDictionary != null)
                {
                    width = borderStyleDictionary.GetKeyValueAsNumber("/W", 1);
                }
                return width;
            }
            set
            {
                // Zero is accepted; RebuildAppearance then skips the stroke bit and the w
                // operator, and Rect gets no padding.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("BorderWidth");
                }

                // Assigning the current width changes nothing, so Rect and the appearance are left
                // as they are.
                if (value != this.LineWidth)
                {
                    PdfCosDictionary borderStyleDictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

                    if (borderStyleDictionary == null)
                    {
                        // A newly created BS gets style S (solid) before the width; an existing BS
                        // keeps its style and only W changes.
                        borderStyleDictionary = new PdfCosDictionary();
                        this.AnnotationDictionary[PdfNames.BS] = borderStyleDictionary;
                        borderStyleDictionary[PdfNames.S] = PdfNames.S; //solid border
                    }

                    borderStyleDictionary[PdfNames.W] = new PdfCosNumber(value);

                    // Rect is recomputed only when L is a four-number array; otherwise W changes
                    // but Rect keeps its old bounds.
                    PdfCosArray lineCoordinates = this.AnnotationDictionary[PdfNames.L] as PdfCosArray;

                    if (lineCoordinates != null)
                    {
                        if (lineCoordinates.Length == 4)
                        {
                            double x1 = lineCoordinates.GetElementAsNumber(0);
                            double y1 = lineCoordinates.GetElementAsNumber(1);
                            double x2 = lineCoordinates.GetElementAsNumber(2);
                            double y2 = lineCoordinates.GetElementAsNumber(3);
                            // Re-reading LineWidth returns the value just stored in W, so the
                            // padding uses the new width.
                            double lineWidth = this.LineWidth;

                            // Rect is the line's bounding box grown by five widths on each side,
                            // matching the largest ending, since DrawArrow caps arrows at five
                            // widths and DrawCircle circles at three. Example: L = (0, 0, 1, 1)
                            // and width 2 give Rect (-10, -10, 11, 11).
                            this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(x1, x2) - 5*lineWidth, Math.Min(y1, y2) - 5*lineWidth, Math.Max(x1, x2) + 5*lineWidth, Math.Max(y1, y2) + 5*lineWidth });
                        }
                    }

                    RebuildAppearance();
                }
            }
        }


        /// <summary>
        /// Gets or sets the start symbol of a line.
        /// </summary>
        public PdfLineEndSymbol StartLineSymbol
        {
            get
            {
                PdfLineEndSymbol lineEndType = PdfLineEndSymbol.None;

                // Entry 0 of LE is the start symbol; any name other than the four listed reads as
                // None.
                PdfCosArray lineEndArray = this.AnnotationDictionary.GetKeyValueAsArray("/LE", null);

                if (lineEndArray != null)
                {
                    string endSymbol = (lineEndArray[0] as PdfCosName).Value;

                    if (endSymbol == "/None")
                    {
                        lineEndType = PdfLineEndSymbol.None;
                    }
                    else if (endSymbol == "/Circle")
                    {
                        lineEndType = PdfLineEndSymbol.Circle;
                    }
                    else if (endSymbol == "/ClosedArrow")
                    {
                        lineEndType = PdfLineEndSymbol.ClosedArrow;
                    }
                    else if (endSymbol == "/OpenArrow")
                    {
                        lineEndType = PdfLineEndSymbol.OpenArrow;
                    }
                }

                return lineEndType;
            }
            set
            {
                if (value != this.StartLineSymbol)
                {
                    PdfCosArray lineEndArray = this.AnnotationDictionary[PdfNames.LE] as PdfCosArray;

                    // A missing LE is created with both ends None, so writing one index leaves the
                    // other end without a symbol.
                    if (lineEndArray == null)
                    {
                        lineEndArray = new PdfCosArray();
                        lineEndArray.Add(new PdfCosName("/None"));
                        lineEndArray.Add(new PdfCosName("/None"));
                        this.AnnotationDictionary[PdfNames.LE] = lineEndArray;
                    }

                    // The PDF name is built from the enum member's name, e.g. ClosedArrow becomes
                    // /ClosedArrow, the same string the getter matches.
                    lineEndArray[0] = new PdfCosName("/" + value.ToString());
                    RebuildAppearance();
                }
            }
        }

        /// <summary>
        /// Gets or sets the end symbol of a line.
        /// </summary>
        public PdfLineEndSymbol EndLineSymbol
        {
            get
            {
                PdfLineEndSymbol lineEndType = PdfLineEndSymbol.None;

                PdfCosArray lineEndArray = this.AnnotationDictionary.GetKeyValueAsArray("/LE", null);

                if (lineEndArray != null)
                {
                    // Entry 1 of LE is the end symbol, decoded with the same name table as
                    // StartLineSymbol.
                    string endSymbol = (lineEndArray[1] as PdfCosName).Value;

                    if (endSymbol == "/None")
                    {
                        lineEndType = PdfLineEndSymbol.None;
                    }
                    else if (endSymbol == "/Circle")
                    {
                        lineEndType = PdfLineEndSymbol.Circle;
                    }
                    else if (endSymbol == "/ClosedArrow")
                    {
                        lineEndType = PdfLineEndSymbol.ClosedArrow;
                    }
                    else if (endSymbol == "/OpenArrow")
                    {
                        lineEndType = PdfLineEndSymbol.OpenArrow;
                    }
                }

                return lineEndType;
            }
            set
            {
                if (value != this.EndLineSymbol)
                {
                    PdfCosArray lineEndArray = this.AnnotationDictionary[PdfNames.LE] as PdfCosArray;

                    if (lineEndArray == null)
                    {
                        lineEndArray = new PdfCosArray();
                        lineEndArray.Add(new PdfCosName("/None"));
                        lineEndArray.Add(new PdfCosName("/None"));
                        this.AnnotationDictionary[PdfNames.LE] = lineEndArray;
                    }

                    // Only index 1 is replaced, so the start symbol in index 0 is kept.
                    lineEndArray[1] = new PdfCosName("/" + value.ToString());
                    RebuildAppearance();

                }
            }
        }

        /// <summary>
        /// Gets the visual rectangle. Setting it throws InvalidOperationException, the rectangle of a line annotation is calculated from its start and end points.
        /// </summary>
        public override PdfVisualRectangle VisualRectangle
        {
            get
            {
                return base.VisualRectangle;
            }
            set
            {
                throw new InvalidOperationException("VisualRectangle property cannot be set for line annotations, use the StartPoint / EndPoint properties instead.");
            }
        }

       

        /// <summary>
        /// Gets or sets the start point of a line.
        /// </summary>
        public PdfPoint StartPoint
        {
            get
            {
                // Returns null when L is missing or does not have exactly four entries. Without a
                // page the raw L coordinates are returned; with one they are converted by
                // PdfPageHelper.PageToVisual.
                PdfPoint point = null;

                PdfCosArray lineCoordinates = this.AnnotationDictionary[PdfNames.L] as PdfCosArray;

                if (lineCoordinates != null)
                {
                    if (lineCoordinates.Length == 4)
                    {
                        point = new PdfPoint();
                        point.X = lineCoordinates.GetElementAsNumber(0);
                        point.Y = lineCoordinates.GetElementAsNumber(1);

                        if (this.Page != null)
                        {
                            point = PdfPageHelper.PageToVisual(point, this.Page);
                        }
                    }
                }

                return point;
            }
            set
            {
                // The page check comes before the null check, so a detached annotation reports the
                // missing page even for a null value.
                if (this.Page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the StartPoint property.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("StartPoint");
                }

                PdfCosArray lineCoordinates = this.AnnotationDictionary[PdfNames.L] as PdfCosArray;

                // A missing or malformed L is replaced by the default line (0, 0) to (1, 1) before
                // the start is overwritten, so the end point becomes (1, 1) in page space.
                if ((lineCoordinates == null) || (lineCoordinates.Length != 4))
                {
                    lineCoordinates = new PdfCosArray();
                    lineCoordinates.Add(new PdfCosNumber(0));
                    lineCoordinates.Add(new PdfCosNumber(0));
                    lineCoordinates.Add(new PdfCosNumber(1));
                    lineCoordinates.Add(new PdfCosNumber(1));
                    this.AnnotationDictionary[PdfNames.L] = lineCoordinates;
                }

                // The incoming point is in visual coordinates and is converted to page space
                // before it is stored in L, the reverse of the getter.
                value = PdfPageHelper.VisualToPage(value, this.Page);

                lineCoordinates[0] = new PdfCosNumber(value.X);
                lineCoordinates[1] = new PdfCosNumber(value.Y);

                double x2 = lineCoordinates.GetElementAsNumber(2);
                double y2 = lineCoordinates.GetElementAsNumber(3);
                double lineWidth = this.LineWidth;

                // Rect is rebuilt from the new start and the stored end with the same five-width
                // padding LineWidth uses. Example: start (10, 20), end (110, 70), width 1 give
                // Rect (5, 15, 115, 75).
                this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(value.X, x2) - 5*lineWidth, Math.Min(value.Y, y2) - 5*lineWidth, Math.Max(value.X, x2) + 5*lineWidth, Math.Max(value.Y, y2) + 5*lineWidth });

                this.RebuildAppearance();
            }
        }

        /// <summary>
        /// Gets or sets the end point of a line.
        /// </summary>
        public PdfPoint EndPoint
        {
            get
            {
                PdfPoint point = null;

                PdfCosArray lineCoordinates = this.AnnotationDictionary[PdfNames.L] as PdfCosArray;

                if (lineCoordinates != null)
                {
                    if (lineCoordinates.Length == 4)
                    {
                        point = new PdfPoint();
                        point.X = lineCoordinates.GetElementAsNumber(2);
                        point.Y = lineCoordinates.GetElementAsNumber(3);

                        if (this.Page != null)
                        {
                            point = PdfPageHelper.PageToVisual(point, this.Page);
                        }
                    }
                }

                return point;
            }
            set
            {
                // Mirrors StartPoint, but writes L entries 2 and 3 and keeps entries 0 and 1 as
                // the fixed start.
                if (this.Page == null)
                {
                    throw new ArgumentException("The annotation must be added to a page before setting the EndPoint property.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("EndPoint");
                }

                PdfCosArray lineCoordinates = this.AnnotationDictionary[PdfNames.L] as PdfCosArray;

                if ((lineCoordinates == null) || (lineCoordinates.Length != 4))
                {
                    lineCoordinates = new PdfCosArray();
                    lineCoordinates.Add(new PdfCosNumber(0));
                    lineCoordinates.Add(new PdfCosNumber(0));
                    lineCoordinates.Add(new PdfCosNumber(1));
                    lineCoordinates.Add(new PdfCosNumber(1));
                    this.AnnotationDictionary[PdfNames.L] = lineCoordinates;
                }

                value = PdfPageHelper.VisualToPage(value, this.Page);

                lineCoordinates[2] = new PdfCosNumber(value.X);
                lineCoordinates[3] = new PdfCosNumber(value.Y);

                double x1 = lineCoordinates.GetElementAsNumber(0);
                double y1 = lineCoordinates.GetElementAsNumber(1);
                double lineWidth = this.LineWidth;

                // Min and Max make Rect independent of which point lies further left or lower.
                this.AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { Math.Min(value.X, x1) - 5 * lineWidth, Math.Min(value.Y, y1) - 5 * lineWidth, Math.Max(value.X, x1) + 5 * lineWidth, Math.Max(value.Y, y1) + 5 * lineWidth });

                this.RebuildAppearance();
            }
        }

        /// <summary>
        /// Builds a fresh appearance on each call and replaces the whole AP dictionary with one
        /// holding only N, so any other appearance entries stored there before are dropped.
        /// </summary>
        internal override void RebuildAppearance()
        {
            // Create 1st AP (Appearance) stream for PDF line annotation.
            PdfCosStream lineAppearanceStream = new PdfCosStream();

            // Set stream type to XObject, subtype to form and form type to 1.
            lineAppearanceStream[PdfNames.Type] = PdfNames.XObject;
            lineAppearanceStream[PdfNames.Subtype] = PdfNames.Form;
            lineAppearanceStream[PdfNames.FormType] = new PdfCosNumber(1);

            // Add resources to stream and specify the procedure set.
            PdfCosArray procedureSetArray = new PdfCosArray();
            procedureSetArray.Add(PdfNames.PDF);
            PdfCosDictionary resources = new PdfCosDictionary();

            resources[PdfNames.ProcSet] = procedureSetArray;

            string graphicsState = "";

            // Opacity in [0, 1) adds an ExtGState named /Opacity that sets both stroking (CA) and
            // non-stroking (ca) alpha, and the stream begins with /Opacity gs; a value of 1, or
            // one outside that range, writes no graphics state.
            if ((this.Opacity < 1) && (this.Opacity >= 0))
            {
                PdfCosDictionaryContainer opacityState = new PdfCosDictionaryContainer();
                opacityState[PdfNames.Type] = PdfNames.ExtGState;
                opacityState[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                opacityState[PdfNames.ca] = new PdfCosNumber(this.Opacity);

                PdfCosDictionary resourcesList = new PdfCosDictionary();
                resourcesList["/Opacity"] = opacityState;

                resources[PdfNames.ExtGState] = resourcesList;
                graphicsState = "/Opacity gs\r\n";
            }

            lineAppearanceStream[PdfNames.Resources] = resources;

            // Create new line appearance stream.
            lineAppearanceStream.InternalStream = new PdfBlockStream();
            // graphicsState is empty when no opacity applies, so the stream then begins with the
            // rotation or colour operators.
            PdfTokenWriter.Write(lineAppearanceStream.InternalStream, graphicsState);

            // Rect, read through Rectangle, sets the form size; the line is later shifted by
            // Rect's lower-left corner into the form's own coordinates.
            PdfStandardRectangle clipRectangle = this.Rectangle;
            double width = clipRectangle.Width;
            double height = clipRectangle.Height;

            // Swap dimensions and scale according to rotation.
            int rotation = Rotation;
            // For quarter turns the BBox dimensions swap and a scaling cm is written. Example:
            // Rect 100 wide and 40 high gives width 40, height 100, scaleX = 100 / 40 = 2.5 and
            // scaleY = 40 / 100 = 0.4, so the stream gets 0.4 0 0 2.5 0 0 cm.
            if ((rotation == 90) || (rotation == -90) || (rotation == 270) || (rotation == -270))
            {
                width = clipRectangle.Height;
                height = clipRectangle.Width;
                double scaleX = clipRectangle.Width / width;
                double scaleY = clipRectangle.Height / height;
                PdfTokenWriter.WriteNumbers(lineAppearanceStream.InternalStream, new double[] { scaleY, 0, 0, scaleX });
                PdfTokenWriter.Write(lineAppearanceStream.InternalStream, "0 0 cm\n");
            }

            // Set clip rectangle.
            double[] bboxRectangle = new double[] { 0, 0, width, height };
            // BBox uses the possibly swapped size, and the form Matrix is derived from it and the
            // rotation by ContentStreamWriter.PageRotationMatrix.
            lineAppearanceStream[PdfNames.BBox] = new PdfCosArray(bboxRectangle);

            // Set transform matrix.

            double[] matrixLM = ContentStreamWriter.PageRotationMatrix(bboxRectangle, rotation);
            lineAppearanceStream[PdfNames.Matrix] = new PdfCosArray(matrixLM);

            // Set line color.
            double lineWidth = this.LineWidth;

            // The paint operator is chosen by two bits, 2 for a stroke colour and 1 for a fill
            // colour, giving index 0 (no operator), 1 f, 2 S or 3 B.
            string[] pathPaintOperators = new string[] { "", "f", "S", "B" };
            int pathPaintIndex = 0;

            // A stroke colour counts only when the width is positive, so a zero-width line with a
            // colour gets no stroke bit.
            if ((this.LineColor != null) && (lineWidth > 0))
            {
                // Components go through the shared doubleBuffer, and the returned count tells
                // WriteColor how many entries are valid; the flag is true here for the line colour
                // and false below for the interior colour.
                int lineColorArraySize = this.LineColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(lineAppearanceStream.InternalStream, doubleBuffer, 0, lineColorArraySize, true);
                pathPaintIndex = pathPaintIndex | 2;
            }

            // Set fill color.
            if (this.InteriorColor != null)
            {
                int interiorColorArraySize = this.InteriorColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(lineAppearanceStream.InternalStream, doubleBuffer, 0, interiorColorArraySize, false);
                pathPaintIndex = pathPaintIndex | 1;
            }

            // Set line width.
            if (lineWidth > 0)
            {
                // The w operator is written only for a positive width, so width zero leaves the
                // width unset in this stream.
                PdfTokenWriter.WriteNumbers(lineAppearanceStream.InternalStream, new double[] { lineWidth });
                PdfTokenWriter.Write(lineAppearanceStream.InternalStream, "w\n");
            }

            // Draw line path.
            PdfCosArray lineCoordinates = this.AnnotationDictionary[PdfNames.L] as PdfCosArray;

            if (lineCoordinates != null)
            {
                if (lineCoordinates.Length == 4)
                {
                    // L is in page space, so subtracting Rect's lower-left corner moves both
                    // points into form space, whose origin is that corner. Example: a start of
                    // (10, 20) with LLX 5 and LLY 15 becomes (5, 5).
                    PdfPoint startPoint = new PdfPoint(lineCoordinates.GetElementAsNumber(0) - clipRectangle.LLX, lineCoordinates.GetElementAsNumber(1) - clipRectangle.LLY);
                    PdfPoint endPoint = new PdfPoint(lineCoordinates.GetElementAsNumber(2) - clipRectangle.LLX, lineCoordinates.GetElementAsNumber(3) - clipRectangle.LLY);

                    // Draw start line ending.
                    PdfPoint lineStartPoint = DrawStartLineSymbol(lineAppearanceStream.InternalStream, startPoint, endPoint);
                    // Draw end line ending.
                    PdfPoint lineEndPoint = DrawEndLineSymbol(lineAppearanceStream.InternalStream, startPoint, endPoint);

                    // The main segment is a new subpath from the returned start to the returned
                    // end; the single paint operator after it paints the symbol subpaths and the
                    // segment together.
                    PdfTokenWriter.WriteNumbers(lineAppearanceStream.InternalStream, new double[] { lineStartPoint.X, lineStartPoint.Y });
                    PdfTokenWriter.Write(lineAppearanceStream.InternalStream, "m\n");

                    PdfTokenWriter.WriteNumbers(lineAppearanceStream.InternalStream, new double[] { lineEndPoint.X, lineEndPoint.Y });
                    PdfTokenWriter.Write(lineAppearanceStream.InternalStream, "l " + pathPaintOperators[pathPaintIndex] + "\n");
                }
            }

            // Compression happens after all drawing, and the Filter entry is set to match so
            // readers inflate the content.
            lineAppearanceStream.InternalStream = PdfStreamFilters.Compress(lineAppearanceStream.InternalStream);
            lineAppearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary appearances = new PdfCosDictionary();

            appearances[PdfNames.N] = lineAppearanceStream;
            // The same stream is stored in the dictionary under AP/N and wrapped in the appearance
            // field.
            this.AnnotationDictionary[PdfNames.AP] = appearances;

            this.appearance = new PdfAnnotationAppearance(lineAppearanceStream);
        }

        /// <summary>
        /// The symbol is placed at startPoint, and endPoint gives the direction it faces along the
        /// line. None returns startPoint unchanged, so the segment begins at the true endpoint.
        /// </summary>
        private PdfPoint DrawStartLineSymbol(Stream stream, PdfPoint startPoint, PdfPoint endPoint)
        {
            PdfLineEndSymbol lineEndSymbol = this.StartLineSymbol;

            PdfPoint result = null;

            switch (lineEndSymbol)
            {
                case (PdfLineEndSymbol.None):
                    {
                        result = startPoint;
                        break;
                    }
                case (PdfLineEndSymbol.Circle):
                    {
                        result = this.DrawCircle(stream, startPoint, endPoint);
                        break;
                    }
                case (PdfLineEndSymbol.ClosedArrow):
                    {
                        result = this.DrawArrow(stream, startPoint, endPoint, false);
                        break;
                    }
                case (PdfLineEndSymbol.OpenArrow):
                    {
                        result = this.DrawArrow(stream, startPoint, endPoint, true);
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Calls the same helpers with the points swapped, so the symbol sits at the end and its
        /// geometry is computed from the end back toward the start.
        /// </summary>
        private PdfPoint DrawEndLineSymbol(Stream stream, PdfPoint startPoint, PdfPoint endPoint)
        {
            PdfLineEndSymbol lineEndSymbol = this.EndLineSymbol;

            PdfPoint result = null;

            switch (lineEndSymbol)
            {
                case (PdfLineEndSymbol.None):
                    {
                        result = endPoint;
                        break;
                    }
                case (PdfLineEndSymbol.Circle):
                    {
                        result = this.DrawCircle(stream, endPoint, startPoint);
                        break;
                    }
                case (PdfLineEndSymbol.ClosedArrow):
                    {
                        result = this.DrawArrow(stream, endPoint, startPoint, false);
                        break;
                    }
                case (PdfLineEndSymbol.OpenArrow):
                    {
                        result = this.DrawArrow(stream, endPoint, startPoint, true);
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// The arrow's tip is at startPoint and its body extends toward endPoint; its length along
        /// the line is the smaller of a third of the segment length and five line widths, so short
        /// lines get proportionally small arrows.
        /// </summary>
        private PdfPoint DrawArrow(Stream stream, PdfPoint startPoint, PdfPoint endPoint, bool open)
        {
            // Drawing an arrow based on the given starting and ending points.
            double lineWidth = this.LineWidth;

            double height = Math.Min(Math.Sqrt((startPoint.X - endPoint.X) * (startPoint.X - endPoint.X) + (startPoint.Y - endPoint.Y) * (startPoint.Y - endPoint.Y)) / 3, lineWidth * 5);

            // alpha measures the direction with y negated, which is why the following lines
            // subtract the sine term for y.
            double alpha = Math.Atan2(startPoint.Y - endPoint.Y, endPoint.X - startPoint.X);

            // The centreline endpoint.
            double x1 = startPoint.X + height * Math.Cos(alpha);
            // (x1, y1) is the centre of the arrow's base, height units from the tip along the
            // line. Example: start (0, 0), end (30, 0), width 1 give height min(10, 5) = 5, alpha
            // 0 and base centre (5, 0).
            double y1 = startPoint.Y - height * Math.Sin(alpha);

            // The below calculations are on the centreline of Arrow (Origin lineEndPoint).
            double x2 = x1 - height / 2 * Math.Sin(alpha);
            // The two wing points sit height / 2 on either side of the base centre, perpendicular
            // to the line; in the example they are (5, -2.5) and (5, 2.5).
            double y2 = y1 - height / 2 * Math.Cos(alpha);
            double x3 = x1 + height / 2 * Math.Sin(alpha);
            double y3 = y1 + height / 2 * Math.Cos(alpha);

            // The arrow is traced wing, tip, wing, beginning a new subpath with m.
            PdfTokenWriter.WriteNumbers(stream, new double[] { x2, y2 });
            PdfTokenWriter.Write(stream, "m ");

            PdfTokenWriter.WriteNumbers(stream, new double[] { startPoint.X, startPoint.Y });
            PdfTokenWriter.Write(stream, "l ");

            PdfTokenWriter.WriteNumbers(stream, new double[] { x3, y3 });
            PdfTokenWriter.Write(stream, "l "); // Draw arrow.

            if (!open)
            {
                // Only a closed arrow gets h, which joins the second wing back to the first and
                // forms a triangle that f or B can fill.
                PdfTokenWriter.Write(stream, "h "); // Closepath.
            }

            // A closed arrow returns its base centre so the main segment stops at the triangle; an
            // open arrow returns the tip so the segment runs through to it.
            return (!open) ? new PdfPoint(x1, y1) : startPoint;
        }

        /// <summary>
        /// Draws a circle centred on startPoint whose radius is the smaller of a third of the
        /// segment length and three line widths, and returns the point on the circle facing
        /// endPoint.
        /// </summary>
        private PdfPoint DrawCircle(Stream stream, PdfPoint startPoint, PdfPoint endPoint)
        {
            double lineWidth = this.LineWidth;
            double height = Math.Min(Math.Sqrt((startPoint.X - endPoint.X) * (startPoint.X - endPoint.X) + (startPoint.Y - endPoint.Y) * (startPoint.Y - endPoint.Y)) / 3, lineWidth * 3);
            double alpha = Math.Atan2(startPoint.Y - endPoint.Y, endPoint.X - startPoint.X);

            // The centreline endpoint.
            double x1 = startPoint.X + height * Math.Cos(alpha);
            // Example: start (0, 0), end (30, 0), width 1 give radius min(10, 3) = 3, alpha 0 and
            // a returned point (3, 0) on the circle's edge.
            double y1 = startPoint.Y - height * Math.Sin(alpha);

            // The below calculations are on the centreline of circle (Origin lineStartPoint).
            double c = 0.5522999763488770f;
            // The path starts at the rightmost point and runs counter-clockwise through four
            // quarter arcs, ending where it began; no h is written.
            PdfTokenWriter.WriteNumbers(stream, new double[] { startPoint.X + height, startPoint.Y });// right most point.
            PdfTokenWriter.Write(stream, "m\n");
            PdfTokenWriter.WriteNumbers(stream, new double[] { startPoint.X + height, startPoint.Y + height * c, startPoint.X + height * c, startPoint.Y + height, startPoint.X, startPoint.Y + height }); // Top-Right Corner of circle.
            PdfTokenWriter.Write(stream, "c\n");
            PdfTokenWriter.WriteNumbers(stream, new double[] { startPoint.X - height * c, startPoint.Y + height, startPoint.X - height, startPoint.Y + height * c, startPoint.X - height, startPoint.Y }); // Top-Left Corner of circle.
            PdfTokenWriter.Write(stream, "c\n");
            PdfTokenWriter.WriteNumbers(stream, new double[] { startPoint.X - height, startPoint.Y - height * c, startPoint.X - height * c, startPoint.Y - height, startPoint.X, startPoint.Y - height }); // Bottom-Left Corner of circle.
            PdfTokenWriter.Write(stream, "c\n");
            PdfTokenWriter.WriteNumbers(stream, new double[] { startPoint.X + height * c, startPoint.Y - height, startPoint.X + height, startPoint.Y - height * c, startPoint.X + height, startPoint.Y }); // Bottom-Right Corner of circle.
            PdfTokenWriter.Write(stream, "c\n");

            // Returning the edge point rather than the centre makes the main segment start at the
            // circle's outline instead of crossing its interior.
            return new PdfPoint(x1, y1);
        }
    }
}
