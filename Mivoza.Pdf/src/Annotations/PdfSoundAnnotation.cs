/*
 * Models a PDF sound annotation on top of its annotation dictionary and a child stream stored
 * under the Sound key. Both constructors make sure that child stream exists and carries Type
 * Sound, so the sampling-rate, channel, bit-depth, encoding and payload properties can read and
 * write it without null checks. The colour setters and, for recognised names, the icon setter
 * write dictionary entries and then call RebuildAppearance. The NormalAppearance setter instead
 * installs a caller-supplied appearance and resizes Rect to match it.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations {
    public class PdfSoundAnnotation : PdfMarkupAnnotation {
        /// <summary>
        /// Must stay the same object as the Sound entry of AnnotationDictionary, because every
        /// sound-format property writes here and relies on the change showing up in that entry.
        /// </summary>
        private PdfCosStream childUri;

        public PdfSoundAnnotation() {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Sound;
            AnnotationDictionary[PdfNames.Name] = PdfNames.Note;
            // Default 20 by 20 rectangle at the origin, with C set to black.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 0, 0, 0 });
            // The stream is attached before its Type is set; because the entry holds this same
            // object, the later Type write still appears in the dictionary.
            childUri = new PdfCosStream();
            AnnotationDictionary[PdfNames.Sound] = childUri;
            childUri[PdfNames.Type] = PdfNames.Sound;
            annotationType = PdfAnnotationType.Sound;
            // The flags are set before RebuildAppearance so that the rebuild sees them.
            NoZoom = true;
            NoRotate = true;
            Print = true;
            RebuildAppearance();
        }

        internal PdfSoundAnnotation(PdfCosDictionary variableToken)
            : base(variableToken) {
            annotationType = PdfAnnotationType.Sound;
            // The as-cast yields null both when Sound is missing and when it holds something other
            // than a stream; in either case a new empty stream replaces it.
            childUri = AnnotationDictionary[PdfNames.Sound] as PdfCosStream;
            if (childUri == null) {
                childUri = new PdfCosStream();
                AnnotationDictionary[PdfNames.Sound] = childUri;
            }

            // Set unconditionally, so an existing Type on a parsed stream is overwritten.
            childUri[PdfNames.Type] = PdfNames.Sound;
        }

        public string IconName {
            get {
                // Reads Name with "/" as the fallback and strips the leading slash, so a missing
                // Name gives an empty string before unescaping.
                return PdfSyntaxHelper.UnescapeName(AnnotationDictionary.GetKeyValueAsString("/Name", "/").Substring(1));
            }

            set {
                // Both null and empty are rejected with ArgumentNullException.
                if (value == null || value == "") {
                    throw new System.ArgumentNullException("Name");
                }

                // Compares against the unescaped current name, so setting the same name again
                // writes nothing and rebuilds nothing.
                if (value != IconName) {
                    // Recognised icon names are stored verbatim and trigger an appearance rebuild;
                    // any other name goes through PdfSyntaxHelper.EscapeName and leaves the appearance as
                    // it is.
                    if (PdfSoundAnnotationName.ToggleToolbox(value)) {
                        // Stored unescaped because both recognised names consist only of letters.
                        AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + value);
                        RebuildAppearance();
                        return;
                    }

                    AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(value));
                }
            }
        }

        public PdfColor InteriorColor {
            get {
                PdfColor color = null;
                // Reads the C entry and chooses the colour type from the component count; any
                // other count, such as 0 or 2, gives null.
                PdfCosArray array = AnnotationDictionary[PdfNames.C] as PdfCosArray;
                if (array != null) {
                    double[] componentAry = array.ToDoubleArray();
                    switch (componentAry.Length) {
                        case 1:
                            color = new PdfGrayColor(componentAry[0]);
                            break;
                        case 3:
                            // Adding 0.5 before the byte cast rounds to nearest, e.g. components
                            // 0.5, 0, 1 become 128, 0, 255.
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
                        throw new System.ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
                    }

                    // The colour's own components are written as they are, so their count matches
                    // the Gray, RGB or CMYK case the getter expects.
                    double[] doubleAry = value.Components;
                    AnnotationDictionary[PdfNames.C] = new PdfCosArray(doubleAry);
                } else {
                    // Null clears C; the setter always ends with a rebuild, even when the value is
                    // unchanged.
                    AnnotationDictionary[PdfNames.C] = null;
                }

                RebuildAppearance();
            }
        }

        public PdfColor OutlineColor {
            get {
                // Falls back to black RGB when the custom entry is missing or has an unsupported
                // component count, so this getter never returns null.
                PdfColor color = new PdfRgbColor(0, 0, 0);
                PdfCosArray array = AnnotationDictionary["/XFPDF:OC"] as PdfCosArray;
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
                if (value == null) {
                    // Unlike InteriorColor, null is rejected because the getter has no absent
                    // state to restore.
                    throw new System.ArgumentNullException("OutlineColor");
                }

                if (value.ColorSpace.Type != PdfColorSpaceType.Gray &&
                    value.ColorSpace.Type != PdfColorSpaceType.Rgb &&
                    value.ColorSpace.Type != PdfColorSpaceType.Cmyk) {
                    throw new System.ArgumentOutOfRangeException("OutlineColor", "OutlineColor must be Gray, RGB or CMYK.");
                }

                double[] doubleAry = value.Components;
                AnnotationDictionary["/XFPDF:OC"] = new PdfCosArray(doubleAry);
                RebuildAppearance();
            }
        }

        public override PdfAnnotationAppearance NormalAppearance {
            get {
                return appearance;
            }

            set {
                // Assigning the current appearance object again does nothing.
                if (appearance != value) {
                    appearance = value;
                    if (appearance != null) {
                        // A fresh AP dictionary holding only N replaces any existing one, dropping
                        // other appearance states.
                        PdfCosDictionary dict = new PdfCosDictionary();
                        dict[PdfNames.N] = appearance.ContentStreamContainer;
                        AnnotationDictionary[PdfNames.AP] = dict;
                        // Marks the appearance as caller-supplied.
                        isStandardAppearance = false;
                        PdfVisualRectangle vRect = VisualRectangle;
                        if (vRect != null) {
                            // Rect follows the appearance size, but is converted and written only
                            // while the annotation is attached to a page; otherwise Rect keeps its
                            // old value.
                            vRect.Width = appearance.Width;
                            vRect.Height = appearance.Height;
                            if (page != null) {
                                PdfStandardRectangle rect = PdfPageHelper.VisualToPageRectangle(vRect, page);
                                AnnotationDictionary[PdfNames.Rect] = rect.MediaBoxArray;
                            }
                        }
                    } else {
                        // Clearing removes AP but leaves isStandardAppearance unchanged.
                        AnnotationDictionary[PdfNames.AP] = null;
                    }
                }
            }
        }

        public double SamplingRate {
            get {
                // R on the sound stream; 0 when absent, which the setter also accepts.
                return childUri.GetKeyValueAsNumber("/R", 0);
            }

            set {
                if (value < 0) {
                    throw new System.ArgumentOutOfRangeException("SamplingRate", "SamplingRate cannot be less than zero.");
                }

                childUri[PdfNames.R] = new PdfCosNumber(value);
            }
        }

        public int SoundChannels {
            get {
                // C here is the sound stream's channel count, not the annotation's colour entry; 0
                // from the getter can only mean the entry is unset, since the setter requires at
                // least 1.
                return childUri.GetKeyValueAsInt("/C", 0);
            }

            set {
                if (value < 1) {
                    throw new System.ArgumentOutOfRangeException("SoundChannels", "SoundChannels cannot be less than 1.");
                }

                childUri[PdfNames.C] = new PdfCosNumber((double)value);
            }
        }

        public int BitsPerSample {
            get {
                // Like SoundChannels, 0 means unset because the setter rejects values below 1.
                return childUri.GetKeyValueAsInt("/B", 0);
            }

            set {
                if (value < 1) {
                    throw new System.ArgumentOutOfRangeException("BitsPerSample", "BitsPerSample cannot be less than 1.");
                }

                childUri[PdfNames.B] = new PdfCosNumber((double)value);
            }
        }

        public PdfSoundAnnotationDataEncoding SoundEncoding {
            get {
                PdfSoundAnnotationDataEncoding encoding = PdfSoundAnnotationDataEncoding.Raw;
                // Matching is exact and case-sensitive ("/muLaw"); a missing or unrecognised E
                // falls back to Raw.
                string str = childUri.GetKeyValueAsString("/E", "");
                switch (str) {
                    case "/Raw":
                        encoding = PdfSoundAnnotationDataEncoding.Raw;
                        break;
                    case "/Signed":
                        encoding = PdfSoundAnnotationDataEncoding.Signed;
                        break;
                    case "/muLaw":
                        encoding = PdfSoundAnnotationDataEncoding.MuLaw;
                        break;
                    case "/ALaw":
                        encoding = PdfSoundAnnotationDataEncoding.ALaw;
                        break;
                    default:
                        break;
                }

                return encoding;
            }

            set {
                // Raw and any unlisted value write "/Raw", so E is always written explicitly.
                string str = "/Raw";
                switch (value) {
                    case PdfSoundAnnotationDataEncoding.ALaw:
                        str = "/ALaw";
                        break;
                    case PdfSoundAnnotationDataEncoding.Signed:
                        str = "/Signed";
                        break;
                    case PdfSoundAnnotationDataEncoding.MuLaw:
                        str = "/muLaw";
                        break;
                    default:
                        break;
                }

                childUri[PdfNames.E] = new PdfCosName(str);
            }
        }

        public byte[] SoundPayload {
            get {
                // Returns the bytes of the stream's decoded content rather than the stored,
                // compressed bytes.
                return (childUri.DecodedStream as PdfBlockStream).ToArray();
            }

            set {
                if (value == null) {
                    throw new System.ArgumentNullException("SoundPayload", "SoundPayload cannot be null.");
                }

                // The payload is Flate-compressed into the stream, and Filter is set to
                // FlateDecode so readers decode it; the two must stay paired.
                System.IO.MemoryStream destination = new System.IO.MemoryStream(value);
                childUri.InternalStream = PdfStreamFilters.Compress(destination);
                childUri[PdfNames.Filter] = PdfNames.FlateDecode;
                // Disposed only after Compress has returned the new stream.
                destination.Dispose();
                destination = null;
            }
        }
    }

    /// <summary>
    /// Icon names that IconName stores verbatim and that trigger an appearance rebuild.
    /// </summary>
    public class PdfSoundAnnotationName {
        public const string Speaker = "Speaker";
        public const string Microphone = "Microphone";

        public PdfSoundAnnotationName() {
        }

        /// <summary>
        /// Ordinal, case-sensitive match, so "speaker" returns false and takes the escaped path.
        /// </summary>
        internal static bool ToggleToolbox(string variableToken) {
            return variableToken == Speaker ||
                   variableToken == Microphone;
        }
    }
}
