/*
 * Models a PDF square annotation whose appearance stream is regenerated from its own entries. The
 * border colour (C), interior colour (IC), border width (BS/W), opacity, rotation and rectangle
 * all feed RebuildAppearance, which writes a Form XObject drawing one rectangle under AP/N. The
 * colour, width and Rectangle setters store their entry first and then rebuild, because the
 * rebuild reads the values back through the getters. The dictionary constructor does not rebuild,
 * so a parsed appearance stays until one of those setters runs.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    public class PdfSquareAnnotation : PdfMarkupAnnotation
    {
        public PdfSquareAnnotation() {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Square;
            // Default 1 by 1 rectangle with a red border; the entries must be in place before the
            // rebuild reads them.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            annotationType = PdfAnnotationType.Square;
            RebuildAppearance();
        }

        internal PdfSquareAnnotation(PdfCosDictionary variableToken)
            : base(variableToken) {
            annotationType = PdfAnnotationType.Square;
        }

        public PdfColor InteriorColor {
            get {
                PdfColor color = null;
                // Fill colour comes from IC, while the border colour uses C.
                PdfCosArray array = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (array != null) {
                    double[] componentAry = array.ToDoubleArray();
                    switch (componentAry.Length) {
                        case 1:
                            color = new PdfGrayColor(componentAry[0]);
                            break;
                        case 3:
                            // Adding 0.5 before the byte cast rounds to nearest, e.g. 0.2 gives
                            // 51.
                            color = new PdfRgbColor((byte)((255 * componentAry[0]) + 0.5),
                                                    (byte)((255 * componentAry[1]) + 0.5),
                                                    (byte)((255 * componentAry[2]) + 0.5));
                            break;
                        case 4:
                            color = new PdfCmykColor(componentAry[0], componentAry[1], componentAry[2], componentAry[3]);
                            break;
                        default:
                            break;
                    }
                }

                return color;
            }

            set {
                if (InteriorColor != value) {
                    if (value != null) {
                        if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                            value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                            value.ColorSpace.Type != PdfColorSpaceType.Cmyk) {
                            throw new System.ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                        }

                        double[] doubleAry = value.Components;
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(doubleAry);
                    } else {
                        // Clearing IC leaves the rebuilt rectangle unfilled.
                        AnnotationDictionary[PdfNames.IC] = null;
                    }

                    RebuildAppearance();
                }
            }
        }

        public PdfColor BorderColor {
            get {
                PdfColor color = null;
                PdfCosArray array = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (array != null) {
                    double[] componentAry = array.ToDoubleArray();
                    switch (componentAry.Length) {
                        case 1:
                            color = new PdfGrayColor(componentAry[0]);
                            break;
                        case 3:
                            color = new PdfRgbColor((byte)((255 * componentAry[0]) + 0.5),
                                                    (byte)((255 * componentAry[1]) + 0.5),
                                                    (byte)((255 * componentAry[2]) + 0.5));
                            break;
                        case 4:
                            color = new PdfCmykColor(componentAry[0], componentAry[1], componentAry[2], componentAry[3]);
                            break;
                        default:
                            break;
                    }
                }

                return color;
            }

            set {
                if (value != null) {
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk) {
                        throw new System.ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
                    }

                    double[] doubleAry = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(doubleAry);
                } else {
                    AnnotationDictionary[PdfNames.C] = null;
                }

                // Rebuilds even when the colour is unchanged.
                RebuildAppearance();
            }
        }

        public double BorderWidth {
            get {
                // Defaults to 1 when BS is missing or has no W.
                double width = 1;
                PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (borderStyle != null) {
                    width = borderStyle.GetKeyValueAsNumber("/W", 1);
                }

                return width;
            }

            set {
                // Zero is allowed and suppresses stroking in RebuildAppearance.
                if (value < 0) {
                    throw new System.ArgumentOutOfRangeException("BorderWidth");
                }

                if (value != BorderWidth) {
                    PdfCosDictionary borderStyle = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (borderStyle == null) {
                        borderStyle = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = borderStyle;
                        borderStyle[PdfNames.S] = PdfNames.S;
                    }

                    // Only W is written, so other entries of an existing BS are kept.
                    borderStyle[PdfNames.W] = new PdfCosNumber(value);
                    RebuildAppearance();
                }
            }
        }

        internal override PdfStandardRectangle Rectangle {
            get {
                return base.Rectangle;
            }

            set {
                // Rebuilding after the base setter keeps the BBox sized to the new rectangle.
                base.Rectangle = value;
                RebuildAppearance();
            }
        }

        internal override void RebuildAppearance() {
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Type] = PdfNames.XObject;
            stream[PdfNames.Subtype] = PdfNames.Form;
            stream[PdfNames.FormType] = new PdfCosNumber(1);
            PdfCosArray procset = new PdfCosArray();
            procset.Add(PdfNames.PDF);
            PdfCosDictionary resources = new PdfCosDictionary();
            resources[PdfNames.ProcSet] = procset;
            string extGState = "";
            // Only opacity in the range [0, 1) adds an ExtGState named Opacity that sets both
            // stroke (CA) and fill (ca) alpha; 1 or above, and negative values, write no gs.
            if (Opacity < 1) {
                if (Opacity >= 0) {
                    PdfCosDictionaryContainer gstateDict = new PdfCosDictionaryContainer();
                    gstateDict[PdfNames.Type] = PdfNames.ExtGState;
                    gstateDict[PdfNames.CA] = new PdfCosNumber(Opacity);
                    gstateDict[PdfNames.ca] = new PdfCosNumber(Opacity);
                    PdfCosDictionary tmpDict = new PdfCosDictionary();
                    tmpDict["/Opacity"] = gstateDict;
                    resources[PdfNames.ExtGState] = tmpDict;
                    extGState = "/Opacity gs\r\n";
                }
            }

            stream[PdfNames.Resources] = resources;
            PdfStandardRectangle rect = Rectangle;
            double width = rect.Width;
            double height = rect.Height;
            int rotate = Rotation;
            // For quarter turns the BBox swaps its sides, e.g. a 100 by 50 rectangle rotated 90
            // gets BBox 0 0 50 100.
            if ((rotate == 90) || (rotate == -90) || (rotate == 270) || (rotate == -270)) {
                width = rect.Height;
                height = rect.Width;
            }

            double[] boxo = { 0, 0, width, height };
            stream[PdfNames.BBox] = new PdfCosArray(boxo);
            double[] matrix = ContentStreamWriter.PageRotationMatrix(boxo, rotate);
            stream[PdfNames.Matrix] = new PdfCosArray(matrix);
            stream.InternalStream = new PdfBlockStream();
            // The gs operator is written first, so it applies to every paint operation that
            // follows.
            PdfTokenWriter.Write(stream.InternalStream, extGState);
            double borderWidth = BorderWidth;
            // The index selects the paint operator: 0 writes nothing, 1 fills, 2 strokes, and 3
            // fills and strokes (B).
            string[] ops = { "", "f", "S", "B" };
            int opid = 0;
            int spid;
            // Stroking needs both a colour and a positive width; the colour's component count goes
            // to WriteColor, with true selecting the stroke colour.
            if (BorderColor != null && borderWidth > 0) {
                spid = BorderColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(stream.InternalStream, doubleBuffer, 0, spid, true);
                opid = 2;
            }

            int spid1;
            if (InteriorColor != null) {
                spid1 = InteriorColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(stream.InternalStream, doubleBuffer, 0, spid1, false);
                // Interior colour adds 1, so border plus fill gives 3 (B), fill alone gives 1 (f),
                // and a border with width 0 and no fill gives 0.
                opid++;
            }

            if (borderWidth > 0) {
                PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[] { borderWidth });
                PdfTokenWriter.Write(stream.InternalStream, "w\n");
            }

            // Insets by half the border so the stroke stays inside the BBox, e.g. width 10 on 100
            // by 50 writes 5 5 90 40 re.
            PdfTokenWriter.WriteNumbers(stream.InternalStream, new double[] { borderWidth / 2.0, borderWidth / 2.0, width - borderWidth, height - borderWidth });
            PdfTokenWriter.Write(stream.InternalStream, "re\n");

            // With index 0 only a newline follows, so the rectangle path is never painted.
            PdfTokenWriter.Write(stream.InternalStream, ops[opid] + "\n");
            // Compression and the FlateDecode filter entry must change together.
            stream.InternalStream = PdfStreamFilters.Compress(stream.InternalStream);
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            PdfCosDictionary dict = new PdfCosDictionary();
            dict[PdfNames.N] = stream;
            // Replaces AP wholesale and keeps the appearance field pointing at the same new
            // stream.
            AnnotationDictionary[PdfNames.AP] = dict;
            appearance = new PdfAnnotationAppearance(stream);
        }
    }
}
