/*
 * Models a redaction markup annotation whose state lives in the annotation dictionary: border
 * color in /C, overlay fill in /IC, border style in /BS, and an optional overlay form in /RO.
 * Setters that change the drawing, and the rectangle override, end by calling RebuildAppearance,
 * which regenerates the whole /AP dictionary. The normal appearance is an outline of the
 * rectangle. The rollover and down appearances come from DisposeAddin, which either scales the /RO
 * form over the box or fills the box with the interior color.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    public class PdfRedactionAnnotation : PdfMarkupAnnotation
    {
        #region ctor

        /// <summary>
        /// Starts with a unit rectangle and three-component zero arrays for /C and /IC, so both
        /// colors read back as black RGB (255 * 0 + 0.5 truncates to 0). The appearance is then
        /// built at once, so /AP exists from the start.
        /// </summary>
        public PdfRedactionAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Redact;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[3]);
            AnnotationDictionary[PdfNames.IC] = new PdfCosArray(new double[3]);

            this.annotationType = PdfAnnotationType.Redaction;

            this.RebuildAppearance();
        }

        /// <summary>
        /// Wraps a loaded dictionary without rebuilding /AP. If /RO holds a stream, it becomes the
        /// overlay form that DisposeAddin draws.
        /// </summary>
        internal PdfRedactionAnnotation(PdfCosDictionary dict)
            : base(dict)
        {
            this.annotationType = PdfAnnotationType.Redaction;

            PdfCosStream ro = dict[PdfNames.RO] as PdfCosStream;
            if (ro != null)
            {
                this.previousPropStore = new PdfFormXObject(ro);
            }
        }

        #endregion

        #region private properties

        /// <summary>
        /// Overlay form for the rollover and down states, kept in step with /RO by the loading
        /// constructor and by OverlayAppearance.
        /// </summary>
        private PdfFormXObject previousPropStore;

        #endregion

        #region public properties

        public PdfRgbColor OverlayInteriorColor
        {
            get
            {
                PdfRgbColor result = null;

                PdfCosArray arr = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
                if (arr != null)
                {
                    double[] comp = arr.ToDoubleArray();

                    // Components in 0..1 become bytes by scaling to 255 and adding 0.5 before
                    // truncation, so 0.5 gives 128 (127.5 + 0.5). One component is copied to all
                    // three channels as gray. Four components use only the first three as RGB, not
                    // CMYK. Any other length yields null.
                    switch (comp.Length)
                    {
                        case 1:
                            result = new PdfRgbColor((byte)(255 * comp[0] + 0.5), (byte)(255 * comp[0] + 0.5), (byte)(255 * comp[0] + 0.5));
                            break;
                        case 3:
                        case 4:
                            result = new PdfRgbColor((byte)(255 * comp[0] + 0.5), (byte)(255 * comp[1] + 0.5), (byte)(255 * comp[2] + 0.5)); //RGB
                            break;
                    }
                }

                return result;
            }
            set
            {
                if (this.OverlayInteriorColor != value)
                {
                    // Null removes /IC. Either way the appearance is rebuilt so the overlay fill
                    // drawn by DisposeAddin follows the new color.
                    if (value != null)
                    {
                        AnnotationDictionary[PdfNames.IC] = new PdfCosArray(value.Components);
                    }
                    else
                    {
                        AnnotationDictionary[PdfNames.IC] = null;
                    }

                    this.RebuildAppearance();
                }
            }
        }


        public PdfColor BorderColor
        {
            get
            {
                PdfColor color = null;

                PdfCosArray colArr = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (colArr != null)
                {
                    double[] comp = colArr.ToDoubleArray();

                    // Here the component count picks the color type: 1 is gray, 3 is RGB with the
                    // same rounding as the interior color, 4 is CMYK, and other lengths give null.
                    switch (comp.Length)
                    {
                        case 1:
                            color = new PdfGrayColor(comp[0]);
                            break;

                        case 3:
                            color = new PdfRgbColor((byte)(255 * comp[0] + 0.5), (byte)(255 * comp[1] + 0.5), (byte)(255 * comp[2] + 0.5));
                            break;

                        case 4:
                            color = new PdfCmykColor(comp[0], comp[1], comp[2], comp[3]);
                            break;
                    }
                }

                return color;
            }
            set
            {
                if (value != null)
                {
                    // Limiting input to gray, RGB and CMYK keeps /C at 1, 3 or 4 components, which
                    // are the only lengths the getter maps back to a color.
                    if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                        value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                        value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
                        throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");

                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(value.Components);
                }
                else
                {
                    AnnotationDictionary[PdfNames.C] = null;
                }

                // Unlike the other setters, this one rebuilds even when the value is unchanged.
                this.RebuildAppearance();
            }
        }


        public double BorderWidth
        {
            get
            {
                double width = 1;
                PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                if (bs != null)
                {
                    width = bs.GetKeyValueAsNumber("/W", 1);
                }

                return width;
            }
            set
            {
                // Negative widths are rejected; a width of zero is allowed and suppresses stroking
                // in RebuildAppearance.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("BorderWidth");

                if (value != this.BorderWidth)
                {
                    // /BS is created on first use. An existing /BS keeps its other entries, and
                    // only /W is replaced.
                    PdfCosDictionary bs = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
                    if (bs == null)
                    {
                        bs = new PdfCosDictionary();
                        AnnotationDictionary[PdfNames.BS] = bs;
                        bs[PdfNames.S] = PdfNames.S;
                    }

                    bs[PdfNames.W] = new PdfCosNumber(value);

                    this.RebuildAppearance();
                }
            }
        }

        /// <summary>
        /// Setting this does not rebuild the appearance, so /AP /R and /D keep the previous overlay
        /// until RebuildAppearance runs again.
        /// </summary>
        public PdfFormXObject OverlayAppearance
        {
            get { return this.previousPropStore; }
            set
            {
                this.previousPropStore = value;
                if (this.previousPropStore != null)
                {
                    // The form's stream is stored under /RO so the overlay is saved with the
                    // annotation, and null removes the key.
                    AnnotationDictionary[PdfNames.RO] = this.previousPropStore.ContentStreamContainer;
                }
                else
                {
                    AnnotationDictionary[PdfNames.RO] = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Overridden so that moving or resizing the annotation regenerates the appearance at the
        /// new size.
        /// </summary>
        internal override PdfStandardRectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }
            set
            {
                base.Rectangle = value;

                this.RebuildAppearance();
            }
        }

        /// <summary>
        /// Builds the normal Form XObject for the current rectangle. It then stores that form as
        /// /N, and the DisposeAddin stream as /R and /D, in a new /AP that replaces the old one.
        /// Finally it points the cached appearance at the new normal stream.
        /// </summary>
        internal override void RebuildAppearance()
        {
            PdfCosStream apNStream = new PdfCosStream();
            apNStream[PdfNames.Type] = PdfNames.XObject;
            apNStream[PdfNames.Subtype] = PdfNames.Form;
            apNStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            PdfCosDictionary apResources = new PdfCosDictionary();
            apResources[PdfNames.ProcSet] = procSet;

            string gs = "";
            // An opacity below 1 adds an ExtGState named /Opacity that sets both stroke (CA) and
            // fill (ca) alpha, and the stream opens with gs to apply it. A negative opacity, or
            // one of 1 or more, writes no state and draws opaque.
            if (this.Opacity < 1)
            {
                if (this.Opacity >= 0)
                {
                    PdfCosDictionaryContainer cosDict = new PdfCosDictionaryContainer();
                    cosDict[PdfNames.Type] = PdfNames.ExtGState;
                    cosDict[PdfNames.CA] = new PdfCosNumber(this.Opacity);
                    cosDict[PdfNames.ca] = new PdfCosNumber(this.Opacity);

                    PdfCosDictionary extGS = new PdfCosDictionary();
                    extGS["/Opacity"] = cosDict;

                    apResources[PdfNames.ExtGState] = extGS;
                    gs = "/Opacity gs\r\n";
                }
            }

            apNStream[PdfNames.Resources] = apResources;

            PdfStandardRectangle box = this.Rectangle;
            double width = box.Width;
            double height = box.Height;

            int rotation = this.Rotation;

            // For quarter-turn rotations the sides are swapped: a 200 x 50 rectangle at 90 degrees
            // gives a BBox of 0 0 50 200. /Matrix is then derived from that BBox and the rotation.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = box.Height;
                height = box.Width;
            }

            double[] BBox = new double[4] { 0, 0, width, height };
            apNStream[PdfNames.BBox] = new PdfCosArray(BBox);
            double[] matrix = ContentStreamWriter.PageRotationMatrix(BBox, rotation);
            apNStream[PdfNames.Matrix] = new PdfCosArray(matrix);

            apNStream.InternalStream = new PdfBlockStream();
            PdfTokenWriter.Write(apNStream.InternalStream, gs);

            double borderWidth = this.BorderWidth;
            // The index selects the painting operator: 0 none, 1 fill, 2 stroke, 3 fill and
            // stroke. Here it only reaches 0 or 2, so the normal appearance never fills the
            // interior.
            string[] apStates = new string[4] { "", "f", "S", "B" };
            int apStateIndex = 0;
            // border
            if (this.BorderColor != null && borderWidth > 0)
            {
                // The last argument is true here and false in DisposeAddin, where the color is
                // used for filling.
                int descriptor = this.BorderColor.GetComponents(doubleBuffer, 0);
                PdfTokenWriter.WriteColor(apNStream.InternalStream, doubleBuffer, 0, descriptor, true);

                apStateIndex = 2;
            }

            // The line width is written whenever it is positive, even without a border color, but
            // in that case no stroke operator follows.
            if (borderWidth > 0)
            {
                PdfTokenWriter.WriteNumbers(apNStream.InternalStream, new double[] { borderWidth });
                PdfTokenWriter.Write(apNStream.InternalStream, "w\n");
            }

            // The rectangle is inset by half the border width so the stroke stays inside the BBox.
            // For example, width 2 on a 100 x 40 box gives 1 1 98 38 re.
            PdfTokenWriter.WriteNumbers(apNStream.InternalStream, new double[] { borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth });
            PdfTokenWriter.Write(apNStream.InternalStream, "re\n");
            PdfTokenWriter.Write(apNStream.InternalStream, apStates[apStateIndex] + "\n");
            apNStream.InternalStream = PdfStreamFilters.Compress(apNStream.InternalStream);

            apNStream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary dict = new PdfCosDictionary();
            dict[PdfNames.N] = apNStream;
            // One stream object is shared by /R and /D, so both states show the same overlay.
            PdfCosStream downState = DisposeAddin();
            dict[PdfNames.R] = downState;
            dict[PdfNames.D] = downState;

            this.AnnotationDictionary[PdfNames.AP] = dict;

            appearance = new PdfAnnotationAppearance(apNStream as PdfCosStream);
        }

        /// <summary>
        /// Builds the rollover/down stream with the same ProcSet resources, rotated BBox and matrix
        /// as the normal appearance, but with no opacity state. With an overlay form it draws that
        /// form scaled to the box; otherwise it paints a full-box rectangle in the interior color.
        /// </summary>
        internal PdfCosStream DisposeAddin()
        {
            PdfCosStream apNStream = new PdfCosStream();
            apNStream[PdfNames.Type] = PdfNames.XObject;
            apNStream[PdfNames.Subtype] = PdfNames.Form;
            apNStream[PdfNames.FormType] = new PdfCosNumber(1);

            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(PdfNames.PDF);
            PdfCosDictionary apResources = new PdfCosDictionary();
            apResources[PdfNames.ProcSet] = procSet;

            apNStream[PdfNames.Resources] = apResources;

            PdfStandardRectangle box = this.Rectangle;
            double width = box.Width;
            double height = box.Height;

            int rotation = this.Rotation;

            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = box.Height;
                height = box.Width;
            }

            double[] BBox = new double[4] { 0, 0, width, height };
            apNStream[PdfNames.BBox] = new PdfCosArray(BBox);
            double[] matrix = ContentStreamWriter.PageRotationMatrix(BBox, rotation);
            apNStream[PdfNames.Matrix] = new PdfCosArray(matrix);

            apNStream.InternalStream = new PdfBlockStream();

            if (this.previousPropStore != null)
            {
                PdfCosDictionary XObjects = new PdfCosDictionary();
                apResources[PdfNames.XObject] = XObjects;
                XObjects["/OverlayAppearance"] = this.previousPropStore.ContentStreamContainer;

                // The form is scaled from its own size to the box. For example, a 50 x 20 form in
                // a 200 x 40 box gives 4 0 0 2 0 0 cm.
                PdfTokenWriter.WriteNumbers(apNStream.InternalStream, new double[6] { width / this.previousPropStore.Width, 0, 0, height / this.previousPropStore.Height, 0, 0 });
                PdfTokenWriter.Write(apNStream.InternalStream, " cm\n/OverlayAppearance Do");
            }
            else
            {
                // The overlay has no border, so the rectangle is the whole box, 0 0 width height.
                double borderWidth = 0d;

                string[] apStates = new string[4] { "", "f", "S", "B" };
                int apStateIndex = 0;
                // Without an interior color the index stays 0, and the rectangle path is written
                // with no painting operator.
                if (this.OverlayInteriorColor != null)
                {
                    int descriptor = this.OverlayInteriorColor.GetComponents(doubleBuffer, 0);
                    PdfTokenWriter.WriteColor(apNStream.InternalStream, doubleBuffer, 0, descriptor, false);
                    apStateIndex++;
                }

                PdfTokenWriter.WriteNumbers(apNStream.InternalStream, new double[] { borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth });
                PdfTokenWriter.Write(apNStream.InternalStream, "re\n");
                PdfTokenWriter.Write(apNStream.InternalStream, apStates[apStateIndex] + "\n");
            }

            apNStream.InternalStream = PdfStreamFilters.Compress(apNStream.InternalStream);
            apNStream[PdfNames.Filter] = PdfNames.FlateDecode;

            return apNStream;
        }
    }
}
