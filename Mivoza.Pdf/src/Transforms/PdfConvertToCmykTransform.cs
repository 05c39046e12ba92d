/*
 * Rewrites a page's content-stream operators so that colors are set in DeviceCMYK.
 * TransformOperator is called once per operator. It keeps the current stroke and fill color spaces
 * on two stacks that follow save and restore nesting, and replaces color-space and color operators
 * with CMYK equivalents. On its first call it also prepends CMYK black for stroke and fill. Named
 * color spaces are resolved from the Resources /ColorSpace dictionary of the current Context's
 * container and cached per container. Images go through ConvertImageToCmyk, which either rewrites
 * an indexed palette or rebuilds the pixels via CreateCmykImage, and which converts a soft mask's
 * Matte with ConvertMatteToCmyk; pixelBuffer is shared scratch for all of these.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Converts a page content to use CMYK color space.
    /// </summary>
    public class PdfConvertToCmykTransform : PdfPageTransform
    {
        /// <summary>
        /// Stack for currently applied stroke colors.
        /// </summary>
        private List<PdfColorSpace> strokeColorSpaceStack;

        /// <summary>
        /// Stack for currently applied fill colors.
        /// </summary>
        private List<PdfColorSpace> fillColorSpaceStack;

        /// <summary>
        /// Buffer for pixel conversion.
        /// </summary>
        private double[] pixelBuffer;

        /// <summary>
        /// Cache for colorspaces.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> colorSpaceCache;

        /// <summary>
        /// Indicates whether the initial CMYK color operators still have to be written.
        /// </summary>
        private bool generatorAvailable;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public PdfConvertToCmykTransform() : base()
        {
            // Each stack starts with one gray entry, so a top element always exists to read, and
            // restore never pops below it.
            strokeColorSpaceStack = new List<PdfColorSpace>();
            strokeColorSpaceStack.Add(new PdfGrayColorSpace());
            fillColorSpaceStack = new List<PdfColorSpace>();
            fillColorSpaceStack.Add(new PdfGrayColorSpace());
            colorSpaceCache = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();
            // Shared scratch for every ResolveMemory call in this class. Callers read slots 0 to 2
            // for RGB, 0 to 3 for CMYK or slot 0 for gray right after the call, before the next
            // conversion reuses the buffer.
            pixelBuffer = new double[8];
            // Set so that the first TransformOperator call emits the CMYK black preamble.
            generatorAvailable = true;
        }

        /// <summary>
        /// Makes the transformation of the input token.
        /// </summary>
        /// <param name="input">The input token.</param>
        /// <param name="output">The output array of tokens.</param>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            // Runs once per instance, before the first operator is added. It switches stroke and
            // fill to DeviceCMYK with 0 0 0 1, so rewritten four-component color operators find a
            // CMYK space in effect even before any color-space operator appears. The flag is never
            // set back to true, so a second stream processed by the same instance gets no
            // preamble.
            if (generatorAvailable)
            {
                PdfSetStrokeColorSpaceOperator csCmyk = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
                output.Add(csCmyk);
                PdfSetStrokeColorOperator sKeyA = new PdfSetStrokeColorOperator(new Double[] { 0, 0, 0, 1 });
                output.Add(sKeyA);
                PdfSetFillColorSpaceOperator csCmyk2 = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
                output.Add(csCmyk2);
                PdfSetFillColorOperator fKeyB = new PdfSetFillColorOperator(new Double[] { 0, 0, 0, 1 });
                output.Add(fKeyB);
                generatorAvailable = false;
            }
            // Save duplicates the current top of both stacks, so a color-space change made inside
            // the saved state is undone by the matching restore.
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                strokeColorSpaceStack.Add(strokeColorSpaceStack[strokeColorSpaceStack.Count - 1]);
                fillColorSpaceStack.Add(fillColorSpaceStack[fillColorSpaceStack.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // Unbalanced restores stop at the bottom entry: with only the initial gray left,
                // the stack is kept as it is.
                if (strokeColorSpaceStack.Count > 1)
                {
                    strokeColorSpaceStack.RemoveAt(strokeColorSpaceStack.Count - 1);
                }
                if (fillColorSpaceStack.Count > 1)
                {
                    fillColorSpaceStack.RemoveAt(fillColorSpaceStack.Count - 1);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                PdfColorSpace colorSpace = null;
                PdfCosName cosName;
                PdfSetStrokeColorSpaceOperator strokeCsOperator = input as PdfSetStrokeColorSpaceOperator;
                if (strokeCsOperator != null)
                {
                    cosName = strokeCsOperator.ColorSpaceID;
                }
                else
                {
                    cosName = (input as PdfSetFillColorSpaceOperator).ColorSpaceID;
                }
                // The cache is keyed by container because different containers can bind the same
                // name to different resources. Each container gets its own name-to-space map on
                // first use.
                if (!colorSpaceCache.ContainsKey(Context))
                {
                    colorSpaceCache[Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }
                Dictionary<PdfCosName, PdfColorSpace> cache = colorSpaceCache[Context];
                if (cache.ContainsKey(cosName))
                {
                    colorSpace = cache[cosName];
                }
                else if (cosName.Value == "/DeviceRGB" || cosName.Value == "/DeviceCMYK" || cosName.Value == "/DeviceGray")
                {
                    colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosName);
                }
                else
                {
                    // Other names are looked up in the container's Resources /ColorSpace
                    // dictionary. If any level is missing, colorSpace stays null, both stacks are
                    // untouched and the operator passes through unchanged.
                    PdfCosDictionary resourceDict = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resourceDict != null)
                    {
                        PdfCosDictionary colorDict = resourceDict[PdfNames.ColorSpace] as PdfCosDictionary;
                        if (colorDict != null)
                        {
                            PdfCosObject obj = colorDict[cosName];
                            if (obj != null)
                            {
                                colorSpace = PdfColorSpace.CreateFromCosColorSpace(obj);
                            }
                        }
                    }
                }
                if (colorSpace != null)
                {
                    // Init runs on cache hits as well, since a cached space also passes through
                    // this check.
                    if(colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        colorSpace.Init();
                    }
                    // The top of the matching stack is replaced rather than pushed, so the change
                    // lasts until the enclosing restore. Pattern spaces keep the original operator
                    // so the pattern name still resolves. Every other space is rewritten to
                    // DeviceCMYK, because the color operators that follow are converted to four
                    // CMYK components.
                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        strokeColorSpaceStack[strokeColorSpaceStack.Count - 1] = colorSpace;
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceCMYK);
                        }
                    }
                    else
                    {
                        fillColorSpaceStack[fillColorSpaceStack.Count - 1] = colorSpace;
                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceCMYK);
                        }
                    }
                    // Stored on every resolution, so later uses of the same name in this container
                    // skip the resource lookup.
                    cache[cosName] = colorSpace;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                // ResolveMemory on the current stroke space turns the operator's components into
                // pixelBuffer, and RemoveConfig then picks how that buffer maps to CMYK. For
                // example, a gray value of 0.25 gives 0, 0, 0, 0.75. If RemoveConfig is none of
                // the three cases, all four components stay 0.
                double[] components = new double[4];
                PdfSetStrokeColorOperator color = input as PdfSetStrokeColorOperator;
                strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].ResolveMemory(color.ColorComponents, 0, pixelBuffer, 0);
                if (strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Rgb)
                {
                    // The first three buffer values go to ToggleToolbox, whose four outputs become
                    // the C, M, Y and K components.
                    PdfColorUtility.ToggleToolbox(pixelBuffer[0], pixelBuffer[1], pixelBuffer[2], out components[0], out components[1], out components[2], out components[3]);
                }
                else if (strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Cmyk)
                {
                    for (int i = 0; i < components.Length; i++)
                    {
                        components[i] = pixelBuffer[i];
                    }
                }
                else if (strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Gray)
                {
                    // C, M and Y keep the 0 that the new array holds, so the gray level becomes
                    // black ink only.
                    components[3] = 1 - pixelBuffer[0];
                }
                input = new PdfSetStrokeColorOperator(components);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                // Same conversion as the stroke case, driven by the top of the fill stack.
                double[] components = new double[4];
                PdfSetFillColorOperator color = input as PdfSetFillColorOperator;
                fillColorSpaceStack[fillColorSpaceStack.Count - 1].ResolveMemory(color.ColorComponents, 0, pixelBuffer, 0);
                if (fillColorSpaceStack[fillColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Rgb)
                {
                    PdfColorUtility.ToggleToolbox(pixelBuffer[0], pixelBuffer[1], pixelBuffer[2], out components[0], out components[1], out components[2], out components[3]);
                }
                else if (fillColorSpaceStack[fillColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Cmyk)
                {
                    for (int i = 0; i < components.Length; i++)
                    {
                        components[i] = pixelBuffer[i];
                    }
                }
                else if (fillColorSpaceStack[fillColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Gray)
                {
                    components[3] = 1 - pixelBuffer[0];
                }
                input = new PdfSetFillColorOperator(components);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // With a Pattern space on top, the operator is left as it is, because its operands
                // name a pattern. Otherwise it is converted as in the plain stroke case and
                // emitted as a plain stroke color operator, which the CMYK space set earlier
                // accepts.
                double[] components = new double[4];
                PdfSetStrokeColorNOperator color = input as PdfSetStrokeColorNOperator;
                if (strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Pattern)
                {
                    strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].ResolveMemory(color.ColorComponents, 0, pixelBuffer, 0);
                    if (strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.ToggleToolbox(pixelBuffer[0], pixelBuffer[1], pixelBuffer[2], out components[0], out components[1], out components[2], out components[3]);
                    }
                    else if (strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Cmyk)
                    {
                        for (int i = 0; i < components.Length; i++)
                        {
                            components[i] = pixelBuffer[i];
                        }
                    }
                    else if (strokeColorSpaceStack[strokeColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Gray)
                    {
                        components[3] = 1 - pixelBuffer[0];
                    }
                    input = new PdfSetStrokeColorOperator(components);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                // Fill counterpart of the stroke case above: Pattern spaces pass through, and
                // everything else becomes a four-component fill color operator.
                double[] components = new double[4];
                PdfSetFillColorNOperator color = input as PdfSetFillColorNOperator;
                if (fillColorSpaceStack[fillColorSpaceStack.Count - 1].Type != PdfColorSpaceType.Pattern)
                {
                    fillColorSpaceStack[fillColorSpaceStack.Count - 1].ResolveMemory(color.ColorComponents, 0, pixelBuffer, 0);
                    if (fillColorSpaceStack[fillColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.ToggleToolbox(pixelBuffer[0], pixelBuffer[1], pixelBuffer[2], out components[0], out components[1], out components[2], out components[3]);
                    }
                    else if (fillColorSpaceStack[fillColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Cmyk)
                    {
                        for (int i = 0; i < components.Length; i++)
                        {
                            components[i] = pixelBuffer[i];
                        }
                    }
                    else if (fillColorSpaceStack[fillColorSpaceStack.Count - 1].RemoveConfig == PdfColorSpaceType.Gray)
                    {
                        components[3] = 1 - pixelBuffer[0];
                    }
                    input = new PdfSetFillColorOperator(components);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetGrayStroke)
            {
                // Gray maps to black ink only; for example, G = 0.2 gives 0 0 0 0.8. These direct
                // operators do not change either stack.
                PdfSetGrayStrokeOperator set = input as PdfSetGrayStrokeOperator;
                input = new PdfSetCmykStrokeOperator(0, 0, 0, 1 - set.G);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetGrayFill)
            {
                PdfSetGrayFillOperator set = input as PdfSetGrayFillOperator;
                input = new PdfSetCmykFillOperator(0, 0, 0, 1 - set.G);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                // RGB operands go straight through ToggleToolbox without consulting the stacks.
                PdfSetRgbStrokeOperator set = input as PdfSetRgbStrokeOperator;
                double[] rgb = new double[] { set.R, set.G, set.B };
                double[] cmyk = new double[4];
                PdfColorUtility.ToggleToolbox(rgb[0], rgb[1], rgb[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                input = new PdfSetCmykStrokeOperator(cmyk[0], cmyk[1], cmyk[2], cmyk[3]);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                PdfSetRgbFillOperator set = input as PdfSetRgbFillOperator;
                double[] rgb = new double[] { set.R, set.G, set.B };
                double[] cmyk = new double[4];
                PdfColorUtility.ToggleToolbox(rgb[0], rgb[1], rgb[2], out cmyk[0], out cmyk[1], out cmyk[2], out cmyk[3]);
                input = new PdfSetCmykFillOperator(cmyk[0], cmyk[1], cmyk[2], cmyk[3]);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                // An inline image whose space is anything but Gray and that carries data is
                // wrapped in a temporary stream built from the inline dictionary's items. It is
                // converted without compression, and the resulting bytes, ColorSpace and
                // BitsPerComponent are copied back. Unlike image XObjects, CMYK inline images are
                // converted here too.
                PdfBeginImageDataOperator imgBegin = input as PdfBeginImageDataOperator;
                PdfColorSpace cs = PdfColorSpace.CreateFromCosColorSpace(imgBegin.ImageDictionary[PdfNames.ColorSpace]);
                if (cs != null)
                {
                    if (cs.Type != PdfColorSpaceType.Gray && imgBegin.ImageData != null)
                    {
                        PdfCosStream stream = new PdfCosStream(imgBegin.ImageDictionary.Items);
                        stream.InternalStream = new PdfBlockStream();
                        stream.InternalStream.Write(imgBegin.ImageData, 0, imgBegin.ImageData.Length);
                        // Rewound after the write so that reading starts at the first byte.
                        stream.InternalStream.Position = 0;
                        PdfCosStream cleanImage = ConvertImageToCmyk(stream, cs, false);
                        imgBegin.ImageData = (cleanImage.DecodedStream as PdfBlockStream).ToArray();
                        imgBegin.ImageDictionary[PdfNames.ColorSpace] = cleanImage[PdfNames.ColorSpace];
                        imgBegin.ImageDictionary[PdfNames.BitsPerComponent] = cleanImage[PdfNames.BitsPerComponent];
                        // ImageData holds decoded bytes, also for an indexed picture whose table
                        // alone was rewritten, so no filter is left.
                        imgBegin.ImageDictionary[PdfNames.Filter] = null;
                    }
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // Operators that are not PdfDisplayImageXObjectOperator fail the cast and pass
                // through unchanged.
                PdfDisplayImageXObjectOperator dispOper = input as PdfDisplayImageXObjectOperator;
                if (dispOper != null)
                {
                    PdfCosDictionary resourceDict = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resourceDict != null)
                    {
                        PdfCosDictionary xObjectDict = resourceDict[PdfNames.XObject] as PdfCosDictionary;
                        if (xObjectDict != null)
                        {
                            PdfCosStream image = xObjectDict[dispOper.ImageID] as PdfCosStream;
                            if (image != null)
                            {
                                PdfColorSpace cs = PdfColorSpace.CreateFromCosColorSpace(image[PdfNames.ColorSpace]);
                                if (cs != null)
                                {
                                    // Gray and CMYK images are left alone. Any other image is
                                    // replaced under the same name in the XObject dictionary by a
                                    // Flate-compressed CMYK stream, so the operator itself is
                                    // emitted unchanged.
                                    if (cs.Type != PdfColorSpaceType.Gray && cs.Type != PdfColorSpaceType.Cmyk)
                                    {
                                        PdfCosStream cleanImage = ConvertImageToCmyk(image, cs, true);
                                        xObjectDict[dispOper.ImageID] = cleanImage;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every input yields exactly one operator here, either the original or its
            // replacement.
            output.Add(input);
        }

        protected override void CleanUp()
        {
            var resourceDict = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        /// <summary>
        /// Converts an image to CMYK color space and converts the matte color of its soft mask.
        /// </summary>
        /// <param name="image">Image to convert.</param>
        /// <param name="cs">Colorspace object of the image.</param>
        /// <param name="compress">Indicates whether the converted image data is compressed.</param>
        /// <returns>Stream representing modified image.</returns>
        private PdfCosStream ConvertImageToCmyk(PdfCosStream image, PdfColorSpace cs, bool compress)
        {
            // The soft mask is read before any rebuilding, because the decode path creates a new
            // stream without it and copies it back afterwards.
            PdfCosDictionary mask = image[PdfNames.SMask] as PdfCosDictionary;
            // For an indexed image only the palette changes. Pixel indices stay valid because the
            // new table keeps the same entry count. Gray and CMYK bases are left untouched.
            if (cs.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace indexedCs = cs as PdfIndexedColorSpace;
                if (indexedCs.BaseColorSpace.RemoveConfig != PdfColorSpaceType.Gray && indexedCs.BaseColorSpace.RemoveConfig != PdfColorSpaceType.Cmyk)
                {
                    indexedCs.Init();
                    double[] components = indexedCs.ComponentsColorTable;
                    // The table is read in groups of three components, and each group becomes four
                    // bytes. For example, a converted channel value of 0.5 becomes (byte)(0.5 ×
                    // 255 + 0.5) = 128.
                    int count = components.Length / 3;
                    double[] converted = new double[4];
                    byte[] table = new byte[count * 4];
                    for (int i = 0; i < count; i++)
                    {
                        PdfColorUtility.ToggleToolbox(components[3 * i], components[3 * i + 1], components[3 * i + 2], out converted[0], out converted[1], out converted[2], out converted[3]);
                        table[4 * i] = (byte)(converted[0] * 255 + 0.5);
                        table[4 * i + 1] = (byte)(converted[1] * 255 + 0.5);
                        table[4 * i + 2] = (byte)(converted[2] * 255 + 0.5);
                        table[4 * i + 3] = (byte)(converted[3] * 255 + 0.5);
                    }
                    // The color-space object is changed in place, and the image stream is returned
                    // as it was given.
                    indexedCs.BaseColorSpace = new PdfCmykColorSpace();
                    indexedCs.ColorTable = table;
                }
            }
            else
            {
                // Any other space is fully decoded and rebuilt as an 8-bit DeviceCMYK stream.
                PdfVisualImage visualImage = PdfImageDecoder.Decode(image);
                image = CreateCmykImage(visualImage, compress);
                image[PdfNames.SMask] = mask;
            }
            // On both paths the Matte is converted with the original space cs, since its values
            // are expressed in that space.
            if (mask != null)
            {
                PdfCosArray matteArray = mask[PdfNames.Matte] as PdfCosArray;
                if (matteArray != null)
                {
                    mask[PdfNames.Matte] = ConvertMatteToCmyk(matteArray, cs);
                }
            }
            return image;
        }

        /// <summary>
        /// Builds a new image XObject stream from decoded pixels, sample by sample, emitting four
        /// bytes per pixel through the same three-way mapping used by the color operators.
        /// </summary>
        private PdfCosStream CreateCmykImage(PdfVisualImage image, bool compress)
        {
            // pixel is the shared workBuffer; the converted CMYK bytes are written into its first
            // four slots.
            byte[] pixel = workBuffer;
            PdfBlockStream stream = new PdfBlockStream();
            int componentCount = image.ColorSpace.ColorComponentCount;
            int bpc = image.BitsPerComponent;
            // Pictures with 1, 2, 4, 8 or 16 bits per component are converted. With any other
            // depth the loop is skipped and the result has the dictionary entries but no pixel data.
            if (bpc == 1 || bpc == 2 || bpc == 4 || bpc == 8 || bpc == 16)
            {
                // Example row sizes: width 10 with three 8-bit components gives (240 + 7) / 8 = 30
                // bytes; width 10 with one 1-bit component gives 2 bytes, the last six bits being
                // padding.
                double[] components = new double[componentCount];
                double[] converted = new double[4];
                // One row holds Width × componentCount samples, packed into whole bytes. Reading
                // stops at the first short row, so a trailing partial row is dropped.
                byte[] rowData = new byte[(image.Width * componentCount * bpc + 7) / 8];
                for (int p = 0; p < image.Width * image.Height; p++)
                {
                    // A new row is read at each pixel whose index is a multiple of Width, and
                    // samples within the row are addressed by column. For example, pixel 13 of a
                    // width-10, three-component image reads samples 9, 10 and 11 of the second
                    // row.
                    if (p % image.Width == 0 && image.ImageStream.Read(rowData, 0, rowData.Length) < rowData.Length)
                        break;
                    for (int i = 0; i < componentCount; i++)
                    {
                        components[i] = PdfConvertToGrayTransform.ReadSample(rowData, p % image.Width * componentCount + i, bpc);
                    }
                    // If RemoveConfig matches none of the three cases, converted keeps the values
                    // from the previous pixel.
                    image.ColorSpace.ResolveMemory(components, 0, pixelBuffer, 0);
                    if (image.ColorSpace.RemoveConfig == PdfColorSpaceType.Rgb)
                    {
                        PdfColorUtility.ToggleToolbox(pixelBuffer[0], pixelBuffer[1], pixelBuffer[2], out converted[0], out converted[1], out converted[2], out converted[3]);
                    }
                    else if (image.ColorSpace.RemoveConfig == PdfColorSpaceType.Cmyk)
                    {
                        for (int i = 0; i < converted.Length; i++)
                        {
                            converted[i] = pixelBuffer[i];
                        }
                    }
                    else if (image.ColorSpace.RemoveConfig == PdfColorSpaceType.Gray)
                    {
                        converted[0] = converted[1] = converted[2] = 0;
                        converted[3] = 1 - pixelBuffer[0];
                    }
                    // Each channel is scaled to 0 to 255 and rounded by adding 0.5 before
                    // truncation, giving 4 bytes per pixel whatever the source depth.
                    pixel[0] = (byte)(converted[0] * 255 + 0.5);
                    pixel[1] = (byte)(converted[1] * 255 + 0.5);
                    pixel[2] = (byte)(converted[2] * 255 + 0.5);
                    pixel[3] = (byte)(converted[3] * 255 + 0.5);
                    stream.Write(pixel, 0, 4);
                }
            }
            // Rewound so that the data is read from its start, whether it is stored directly or
            // compressed.
            stream.Position = 0;
            PdfCosStream imageStream = new PdfCosStream();
            imageStream[PdfNames.Type] = PdfNames.XObject;
            imageStream[PdfNames.Subtype] = PdfNames.Image;
            imageStream[PdfNames.Width] = new PdfCosNumber(image.Width);
            imageStream[PdfNames.Height] = new PdfCosNumber(image.Height);
            imageStream[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
            // The output is always 8 bits per CMYK component, matching the bytes written above.
            imageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            // Inline images pass false, because their bytes are copied back raw into the operator.
            if (compress)
            {
                imageStream[PdfNames.Filter] = PdfNames.FlateDecode;
                imageStream.InternalStream = PdfStreamFilters.Compress(stream);
            }
            else
            {
                imageStream.InternalStream = stream;
            }
            return imageStream;
        }

        /// <summary>
        /// Converts a Matte array from the image's space to a four-element CMYK array using the
        /// same mapping as CreateCmykImage. A RemoveConfig other than RGB, CMYK or gray gives 0 0 0
        /// 0.
        /// </summary>
        private PdfCosArray ConvertMatteToCmyk(PdfCosArray matteArray, PdfColorSpace cs)
        {
            double[] converted = new double[4];
            double[] colorComponents = matteArray.ToDoubleArray();
            cs.ResolveMemory(colorComponents, 0, pixelBuffer, 0);
            if (cs.RemoveConfig == PdfColorSpaceType.Rgb)
            {
                PdfColorUtility.ToggleToolbox(pixelBuffer[0], pixelBuffer[1], pixelBuffer[2], out converted[0], out converted[1], out converted[2], out converted[3]);
            }
            else if (cs.RemoveConfig == PdfColorSpaceType.Cmyk)
            {
                for (int i = 0; i < converted.Length; i++)
                {
                    converted[i] = pixelBuffer[i];
                }
            }
            else if (cs.RemoveConfig == PdfColorSpaceType.Gray)
            {
                converted[0] = converted[1] = converted[2] = 0;
                converted[3] = 1 - pixelBuffer[0];
            }
            return new PdfCosArray(converted);
        }
    }
}
