/*
 * Rewrites a page's content stream operator by operator so that its colors come out as gray.
 * TransformOperator is called for each operator with the current container in Context. It keeps a
 * stroke and a fill color space stack in step with q/Q, and it records the space that each cs/CS
 * name resolves to in a per-container cache. It then uses the top of the matching stack to turn
 * later color values into one gray level with the weights 0.21, 0.72 and 0.07. Direct RGB and CMYK
 * operators become gray operators, and inline images and image XObjects are re-encoded through
 * ConvertImageToGray and CreateGrayImage. TransformShading handles shadings outside the gray
 * spaces.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Transforms
{
    /// <summary class="en">
    /// Transforms page content into gray scale.
    /// </summary>    
    public class PdfConvertToGrayTransform : PdfPageTransform
    {
        /// <summary>
        /// Stroke color space per graphics state level. The last element is the space in force, and
        /// SetStrokeColor and SetStrokeColorN resolve their operands against it.
        /// </summary>
        private List<PdfColorSpace> strokeColorSpaceStack;
        /// <summary>
        /// Fill counterpart of strokeColorSpaceStack, used by SetFillColor and SetFillColorN.
        /// </summary>
        private List<PdfColorSpace> fillColorSpaceStack;
        /// <summary>
        /// Scratch buffer shared by every color conversion in this class, including
        /// CreateGrayImage. Its contents only mean something right after the ResolveMemory call
        /// that filled it.
        /// </summary>
        private double[] rgb;
        /// <summary>
        /// Color spaces already resolved from a cs or CS name, kept separately for each content
        /// stream container. The lookup below reads the Resources of the current container, so the
        /// same name can resolve differently in different containers.
        /// </summary>
        private Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>> colorSpaceResourcesMap;

        /// <summary class="en">
        /// Creates instance of transform which converts page content into gray scale.
        /// </summary>
        public PdfConvertToGrayTransform()
        {
            // Each stack starts with one DeviceGray entry, so a top element exists before the
            // first save or color space operator.
            strokeColorSpaceStack = new List<PdfColorSpace>();
            strokeColorSpaceStack.Add(new PdfGrayColorSpace());

            fillColorSpaceStack = new List<PdfColorSpace>();
            fillColorSpaceStack.Add(new PdfGrayColorSpace());

            colorSpaceResourcesMap = new Dictionary<PdfContentStreamContainer, Dictionary<PdfCosName, PdfColorSpace>>();


            // Allocated once and reused by every conversion, so no buffer is created per operator.
            rgb = new double[8];
        }

        /// <summary class="en">
        /// Current operator transformation logic.
        /// </summary>
        /// <param name="input" class="en">Input operator.</param>
        /// <param name="output" class="en">List of output operators.</param>

        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {

            // Each branch may replace input with a new operator. Whatever input holds at the end
            // is appended to output, so operators with no branch pass through unchanged.
            if (input.Type == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // A save duplicates the current top of both stacks, so a color space set inside
                // the saved level is dropped again by the matching restore.
                strokeColorSpaceStack.Add(strokeColorSpaceStack[strokeColorSpaceStack.Count - 1]);
                fillColorSpaceStack.Add(fillColorSpaceStack[fillColorSpaceStack.Count - 1]);
            }
            else if (input.Type == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // A restore pops both stacks, which brings back the spaces that were in force at
                // the matching save.
                strokeColorSpaceStack.RemoveAt(strokeColorSpaceStack.Count - 1);
                fillColorSpaceStack.RemoveAt(fillColorSpaceStack.Count - 1);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace || input.Type == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                // The name operand is resolved in this order: the per-container cache, the three
                // device names, Pattern, and finally the ColorSpace dictionary of the container's
                // Resources. If none yields a space, colorSpace stays null and both the operator
                // and the stacks are left unchanged.
                PdfColorSpace colorSpace = null;
                PdfCosName colorSpaceId = null;
                // Type already says which operator this is. The cast only picks the class that
                // holds ColorSpaceID, and anything that is not a stroke operator is taken as a
                // fill one.
                PdfSetStrokeColorSpaceOperator strokeOp = input as PdfSetStrokeColorSpaceOperator;
                if (strokeOp != null)
                {
                    colorSpaceId = strokeOp.ColorSpaceID;
                }
                else
                {
                    colorSpaceId = (input as PdfSetFillColorSpaceOperator).ColorSpaceID;

                }

                // The inner map for the current container is created on first use.
                if (!colorSpaceResourcesMap.ContainsKey(Context))
                {
                    colorSpaceResourcesMap[Context] = new Dictionary<PdfCosName, PdfColorSpace>();
                }

                Dictionary<PdfCosName, PdfColorSpace> colorSpaceMap = colorSpaceResourcesMap[Context];


                if (colorSpaceMap.ContainsKey(colorSpaceId))
                {
                    colorSpace = colorSpaceMap[colorSpaceId];
                }
                else if (colorSpaceId.Value == "/DeviceRGB" ||
                         colorSpaceId.Value == "/DeviceCMYK" ||
                         colorSpaceId.Value == "/DeviceGray")
                {
                    colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceId);
                }
                else if (colorSpaceId.Value == "/Pattern")
                {
                    // Pattern gets a pattern space built from a null array. Its Pattern type is
                    // what the branches below check, both here and for later SCN/scn.
                    colorSpace = new PdfPatternColorSpace((PdfCosArray)null);
                }
                else
                {
                    // Other names are looked up in the ColorSpace dictionary of the current
                    // container's Resources. A missing Resources dictionary, ColorSpace dictionary
                    // or entry leaves colorSpace null.
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;
                        if (colorSpaces != null)
                        {
                            PdfCosObject pdfCosColorSpace = colorSpaces[colorSpaceId];

                            if (pdfCosColorSpace != null)
                            {
                                colorSpace = PdfColorSpace.CreateFromCosColorSpace(pdfCosColorSpace);
                            }
                        }
                    }
                }

                if (colorSpace != null)
                {
                    // Indexed spaces have Init called before they are put on a stack and cached.
                    if (colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        colorSpace.Init();
                    }

                    // The real space goes on the stack so that later color values can be resolved
                    // in it, while the emitted operator names DeviceGray. A Pattern space keeps
                    // its original operator, so pattern painting still refers to the pattern's own
                    // space.
                    if (input.Type == PdfContentStreamOperatorType.SetStrokeColorSpace)
                    {
                        strokeColorSpaceStack[strokeColorSpaceStack.Count - 1] = colorSpace;

                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetStrokeColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }
                    else
                    {
                        fillColorSpaceStack[fillColorSpaceStack.Count - 1] = colorSpace;

                        if (colorSpace.Type != PdfColorSpaceType.Pattern)
                        {
                            input = new PdfSetFillColorSpaceOperator(PdfNames.DeviceGray);
                        }
                    }

                    // The space is cached under the name for this container, so a repeated cs with
                    // the same name skips the resource lookup. A cache hit still runs the code
                    // above again, including Init for Indexed.
                    colorSpaceMap[colorSpaceId] = colorSpace;
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColor)
            {
                // SC/sc operands are resolved in the space on top of the stroke stack. The cs
                // operator has already been rewritten to DeviceGray, so the replacement carries a
                // single component. For example, RGB 1, 0.5, 0 gives 0.21 + 0.36 + 0 = 0.57.
                PdfSetStrokeColorOperator op = input as PdfSetStrokeColorOperator;
                PdfColorSpace colorSpace = strokeColorSpaceStack[strokeColorSpaceStack.Count - 1];

                // ResolveMemory reads the components and leaves values in rgb. Which of them are
                // used depends on RemoveConfig: three for Rgb, the buffer passed to
                // ConvertCmykToRgb for Cmyk, and one for Gray.
                colorSpace.ResolveMemory(op.ColorComponents, 0, rgb, 0);

                // If RemoveConfig is none of Rgb, Cmyk or Gray, the gray level stays 0.
                double[] input_val = new double[1];

                if (colorSpace.RemoveConfig == PdfColorSpaceType.Rgb)
                {
                    // The weights sum to 1, so the 0 to 1 range is kept: white 1, 1, 1 gives 1,
                    // and pure green gives 0.72.
                    input_val[0] = 0.21 * rgb[0] + 0.72 * rgb[1] + 0.07 * rgb[2];
                }
                else if (colorSpace.RemoveConfig == PdfColorSpaceType.Cmyk)
                {
                    double r = 0;
                    double g = 0;
                    double b = 0;

                    PdfColorUtility.ConvertCmykToRgb(rgb, 0, ref r, ref g, ref b);

                    input_val[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                }
                else if (colorSpace.RemoveConfig == PdfColorSpaceType.Gray)
                {
                    input_val[0] = rgb[0];
                }

                input = new PdfSetStrokeColorOperator(input_val);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColor)
            {
                // Same conversion as the stroke branch, but against the fill stack.
                PdfSetFillColorOperator op = input as PdfSetFillColorOperator;
                PdfColorSpace colorSpace = fillColorSpaceStack[fillColorSpaceStack.Count - 1];

                colorSpace.ResolveMemory(op.ColorComponents, 0, rgb, 0);

                double[] input_val = new double[1];

                if (colorSpace.RemoveConfig == PdfColorSpaceType.Rgb)
                {
                    input_val[0] = 0.21 * rgb[0] + 0.72 * rgb[1] + 0.07 * rgb[2];
                }
                else if (colorSpace.RemoveConfig == PdfColorSpaceType.Cmyk)
                {
                    double r = 0;
                    double g = 0;
                    double b = 0;

                    PdfColorUtility.ConvertCmykToRgb(rgb, 0, ref r, ref g, ref b);

                    input_val[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                }
                else if (colorSpace.RemoveConfig == PdfColorSpaceType.Gray)
                {
                    input_val[0] = rgb[0];
                }

                input = new PdfSetFillColorOperator(input_val);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // Under a Pattern space the SCN/scn operands name a pattern, so the operator
                // passes through unchanged. Otherwise it is converted like SC/sc and replaced by a
                // plain SC operator with one gray component.
                PdfSetStrokeColorNOperator op = input as PdfSetStrokeColorNOperator;
                PdfColorSpace colorSpace = strokeColorSpaceStack[strokeColorSpaceStack.Count - 1];

                if (colorSpace.Type != PdfColorSpaceType.Pattern)
                {
                    colorSpace.ResolveMemory(op.ColorComponents, 0, rgb, 0);

                    double[] input_val = new double[1];

                    if (colorSpace.RemoveConfig == PdfColorSpaceType.Rgb)
                    {
                        input_val[0] = 0.21 * rgb[0] + 0.72 * rgb[1] + 0.07 * rgb[2];
                    }
                    else if (colorSpace.RemoveConfig == PdfColorSpaceType.Cmyk)
                    {
                        double r = 0;
                        double g = 0;
                        double b = 0;

                        PdfColorUtility.ConvertCmykToRgb(rgb, 0, ref r, ref g, ref b);

                        input_val[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                    }
                    else if (colorSpace.RemoveConfig == PdfColorSpaceType.Gray)
                    {
                        input_val[0] = rgb[0];
                    }

                    input = new PdfSetStrokeColorOperator(input_val);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetFillColorN)
            {
                // Fill counterpart: a non-pattern scn becomes sc with a single gray value.
                PdfSetFillColorNOperator op = input as PdfSetFillColorNOperator;
                PdfColorSpace colorSpace = fillColorSpaceStack[fillColorSpaceStack.Count - 1];

                if (colorSpace.Type != PdfColorSpaceType.Pattern)
                {
                    colorSpace.ResolveMemory(op.ColorComponents, 0, rgb, 0);

                    double[] input_val = new double[1];

                    if (colorSpace.RemoveConfig == PdfColorSpaceType.Rgb)
                    {
                        input_val[0] = 0.21 * rgb[0] + 0.72 * rgb[1] + 0.07 * rgb[2];
                    }
                    else if (colorSpace.RemoveConfig == PdfColorSpaceType.Cmyk)
                    {
                        double r = 0;
                        double g = 0;
                        double b = 0;

                        PdfColorUtility.ConvertCmykToRgb(rgb, 0, ref r, ref g, ref b);

                        input_val[0] = 0.21 * r + 0.72 * g + 0.07 * b;
                    }
                    else if (colorSpace.RemoveConfig == PdfColorSpaceType.Gray)
                    {
                        input_val[0] = rgb[0];
                    }

                    input = new PdfSetFillColorOperator(input_val);
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykStroke)
            {
                PdfSetCmykStrokeOperator op = input as PdfSetCmykStrokeOperator;
                // The four operands are packed into an array because ConvertCmykToRgb reads from
                // an array at an offset.
                double[] cmyk = new double[] { op.C, op.M, op.Y, op.K };

                double r = 0;
                double g = 0;
                double b = 0;

                PdfColorUtility.ConvertCmykToRgb(cmyk, 0, ref r, ref g, ref b);

                // The result is emitted as G, using the same luminance weights as every other
                // branch.
                input = new PdfSetGrayStrokeOperator(0.21 * r + 0.72 * g + 0.07 * b);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetCmykFill)
            {
                PdfSetCmykFillOperator op = input as PdfSetCmykFillOperator;
                double[] cmyk = new double[] { op.C, op.M, op.Y, op.K };

                double r = 0;
                double g = 0;
                double b = 0;

                PdfColorUtility.ConvertCmykToRgb(cmyk, 0, ref r, ref g, ref b);

                input = new PdfSetGrayFillOperator(0.21 * r + 0.72 * g + 0.07 * b);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbStroke)
            {
                PdfSetRgbStrokeOperator op = input as PdfSetRgbStrokeOperator;
                // RGB operands are weighted directly, with no resolve step. For example, 0.2, 0.4,
                // 0.6 gives 0.042 + 0.288 + 0.042 = 0.372.
                input = new PdfSetGrayStrokeOperator(0.21 * op.R + 0.72 * op.G + 0.07 * op.B);
            }
            else if (input.Type == PdfContentStreamOperatorType.SetRgbFill)
            {
                PdfSetRgbFillOperator op = input as PdfSetRgbFillOperator;
                input = new PdfSetGrayFillOperator(0.21 * op.R + 0.72 * op.G + 0.07 * op.B);
            }
            else if (input.Type == PdfContentStreamOperatorType.BeginImageData)
            {
                // For an inline image, the dictionary items and data are wrapped in a temporary
                // stream so that the XObject conversion can be reused. With updateResource false,
                // the gray bytes come back uncompressed and are written into the inline image
                // operator in place.
                PdfBeginImageDataOperator op = input as PdfBeginImageDataOperator;
                PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(op.ImageDictionary[PdfNames.ColorSpace]);
                // If CreateFromCosColorSpace returns null, the image is untouched, and so is a
                // gray image or one with no data.
                if (colorSpace != null)
                {
                    if (colorSpace.Type != PdfColorSpaceType.Gray && op.ImageData != null)
                    {
                        PdfCosStream imageXObject = new PdfCosStream(op.ImageDictionary.Items);
                        imageXObject.InternalStream = new PdfBlockStream();
                        imageXObject.InternalStream.Write(op.ImageData, 0, op.ImageData.Length);
                        PdfCosStream grey = ConvertImageToGray(imageXObject, colorSpace, false);

                        // BitsPerComponent and ColorSpace are copied from the result because both
                        // can change: CreateGrayImage always writes 8 and DeviceGray.
                        op.ImageData = (grey.DecodedStream as PdfBlockStream).ToArray();
                        op.ImageDictionary[PdfNames.BitsPerComponent] = grey[PdfNames.BitsPerComponent];
                        // ImageData holds decoded bytes, also for an indexed image whose palette
                        // alone was rewritten, so no filter is left.
                        op.ImageDictionary[PdfNames.Filter] = null;
                        op.ImageDictionary[PdfNames.ColorSpace] = grey[PdfNames.ColorSpace];
                    }
                }
            }
            else if (input.Type == PdfContentStreamOperatorType.DisplayXObject)
            {
                // Only operators of the image XObject class are handled. Any other DisplayXObject
                // operator fails the cast and passes through as it is.
                PdfDisplayImageXObjectOperator op = input as PdfDisplayImageXObjectOperator;
                if (op != null)
                {
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if (resources != null)
                    {
                        PdfCosDictionary xobjects = resources[PdfNames.XObject] as PdfCosDictionary;
                        if (xobjects != null)
                        {
                            // The name is resolved in the XObject resources of the current
                            // container. A missing entry, or one that is not a stream, is left
                            // alone.
                            PdfCosStream imageXobject = xobjects[op.ImageID] as PdfCosStream;

                            if (imageXobject != null)
                            {
                                PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(imageXobject[PdfNames.ColorSpace]);
                                if (colorSpace != null)
                                {
                                    if (colorSpace.Type != PdfColorSpaceType.Gray)
                                    {
                                        // updateResource true makes CreateGrayImage Flate-compress
                                        // the new data. The resource entry is then replaced, so
                                        // every later use of this name in the same resources draws
                                        // the converted stream.
                                        PdfCosStream grey = ConvertImageToGray(imageXobject, colorSpace, true);

                                        xobjects[op.ImageID] = grey;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            output.Add(input);
        }

        /// <summary class="en">
        /// Performs necessary modifications of shading prior to disposing it.
        /// </summary>
        /// <param name="shading" class="en">
        /// Shading to process.
        /// </param>
        protected override void TransformShading(PdfShading shading)
        {
            // Shadings with no color space, or already in Gray or CalGray, are left as they are.
            // Any other shading has DisposeSymbol called on it.
            if (shading.ColorSpace != null)
            {
                if (shading.ColorSpace.Type != PdfColorSpaceType.Gray && shading.ColorSpace.Type != PdfColorSpaceType.CalGray)
                {
                    shading.DisposeSymbol();
                }
            }
        }

        /// <summary class="en">
        /// Performs necessary operations after all operators in a container have been processed.
        /// </summary>
        protected override void CleanUp()
        {
            _ = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
        }

        /// <summary>
        /// Indexed images keep their index samples, and only the palette is rewritten into gray
        /// through the indexed color space object; the same stream is returned. Any other space is
        /// decoded and re-encoded by CreateGrayImage as a new 8-bit DeviceGray stream.
        /// </summary>
        private PdfCosStream ConvertImageToGray(PdfCosStream imageXobject, PdfColorSpace cs, bool updateResource)
        {
            if (cs.Type == PdfColorSpaceType.Indexed)
            {
                PdfIndexedColorSpace indexed = cs as PdfIndexedColorSpace;
                if (indexed.BaseColorSpace.RemoveConfig != PdfColorSpaceType.Gray)
                {
                    indexed.Init();

                    byte[] oldColorTable = indexed.RgbColorTable;
                    // RgbColorTable is read as three bytes per entry, so colorCount is its length
                    // divided by three, and the new table has one byte per entry.
                    int colorCount = oldColorTable.Length / 3;

                    byte[] colorTable = new byte[colorCount];

                    for (int i = 0; i < colorCount; i++)
                    {
                        // The weights are applied to byte values and 0.5 is added so the cast
                        // rounds. For example, entry 0, 0, 255 gives 17.85 + 0.5, which is stored
                        // as 18.
                        colorTable[i] = (byte)(0.21 * oldColorTable[3 * i] + 0.72 * oldColorTable[3 * i + 1] + 0.07 * oldColorTable[3 * i + 2] + 0.5);
                    }

                    // A gray base space matches the new table, which holds one component per
                    // entry.
                    indexed.BaseColorSpace = new PdfGrayColorSpace();
                    indexed.ColorTable = colorTable;
                }

            }
            else
            {
                PdfVisualImage pdfImage = PdfImageDecoder.Decode(imageXobject) as PdfVisualImage;

                imageXobject = CreateGrayImage(pdfImage, updateResource);
            }
            return imageXobject;
        }

        /// <summary>
        /// Returns sample index as a value from 0 to 1, from a row packed most significant bit
        /// first. A sixteen-bit sample is two big-endian bytes divided by 65535. For 1, 2, 4 or 8
        /// bits, the bit offset picks the byte and shift moves the sample to the low bits. For
        /// example, with 4 bits and index 3, bitOffset is 12, byte 1 is read, shift is 8 - 4 - 4 =
        /// 0, and the low nibble divided by 15 is returned.
        /// </summary>
        internal static double ReadSample(byte[] data, int index, int bitsPerComponent)
        {
            if (bitsPerComponent == 16)
            {
                return ((data[2 * index] << 8) | data[2 * index + 1]) / 65535.0;
            }
            int bitOffset = index * bitsPerComponent;
            int max = (1 << bitsPerComponent) - 1;
            int shift = 8 - bitsPerComponent - (bitOffset & 7);
            return ((data[bitOffset >> 3] >> shift) & max) / (double)max;
        }

        /// <summary>
        /// Reads the decoded samples row by row and writes one byte per pixel, so the result has 8
        /// bits per component whatever the input depth. init decides whether the data is
        /// Flate-compressed with a matching Filter entry or stored raw.
        /// </summary>
        private PdfCosStream CreateGrayImage(PdfVisualImage pdfImage, bool init)
        {
            PdfBlockStream compressedStream = new PdfBlockStream();

            int componentCount = pdfImage.ColorSpace.ColorComponentCount;
            int width = pdfImage.Width;
            int height = pdfImage.Height;
            // 8-bit RGB pixels take a direct path on raw bytes, with no resolve through the color space.
            bool isRgb = pdfImage.ColorSpace.Type == PdfColorSpaceType.Rgb && pdfImage.BitsPerComponent == 8;
            int bpc = pdfImage.BitsPerComponent;

            // Only the depths that ReadSample handles are converted.
            if (bpc == 1 || bpc == 2 || bpc == 4 || bpc == 8 || bpc == 16)
            {
                double[] val = new double[componentCount];
                double r = 0;
                double g = 0;
                double b = 0;
                double a = 0;


                // One row holds Width × componentCount samples, packed into whole bytes. The code
                // assumes that rows have no padding beyond the last partial byte.
                byte[] rowData = new byte[(pdfImage.Width * componentCount * bpc + 7) / 8];

                // One row is read per iteration, so the stream position stays aligned with rows.
                // For example, a 10 pixel RGB row at 4 bits takes (120 + 7) / 8 = 15 bytes.
                for (int i = 0; i < height; i++)
                {
                    int bytesRead = pdfImage.ImageStream.Read(rowData, 0, rowData.Length);
                    for (int j = 0; j < width; j++)
                    {
                        if (isRgb)
                        {
                            // Raw bytes are already on a 0 to 255 scale, so only 0.5 is added for
                            // rounding. For example, 255, 128, 0 gives 53.55 + 92.16 = 145.71,
                            // which is written as 146.
                            a = 0.21 * rowData[j * 3] + 0.72 * rowData[j * 3 + 1] + 0.07 * rowData[j * 3 + 2];
                            compressedStream.WriteByte((byte)(a + 0.5f));
                        }
                        else
                        {

                            for (int k = 0; k < componentCount; k++)
                            {
                                // Each sample is normalised to the range 0 to 1 before the color
                                // space resolves it.
                                val[k] = ReadSample(rowData, j * componentCount + k, bpc);
                            }

                            // The same RemoveConfig branches as in the operator path turn the
                            // resolved values into one gray level.
                            pdfImage.ColorSpace.ResolveMemory(val, 0, rgb, 0);

                            if (pdfImage.ColorSpace.RemoveConfig == PdfColorSpaceType.Rgb)
                            {
                                a = 0.21 * rgb[0] + 0.72 * rgb[1] + 0.07 * rgb[2];
                            }
                            else if (pdfImage.ColorSpace.RemoveConfig == PdfColorSpaceType.Cmyk)
                            {
                                PdfColorUtility.ConvertCmykToRgb(rgb, 0, ref r, ref g, ref b);
                                a = 0.21 * r + 0.72 * g + 0.07 * b;
                            }
                            else if (pdfImage.ColorSpace.RemoveConfig == PdfColorSpaceType.Gray)
                            {
                                a = rgb[0];
                            }

                            // The gray level is scaled from 0 to 1 back to a byte, with rounding.
                            // For example, 0.57 gives 145.35 + 0.5, which is written as 145.
                            compressedStream.WriteByte((byte)(a * 255.0f + 0.5f));
                        }
                    }
                }
            }

            // The stream is rewound so that Compress, or a later reader of the raw stream, starts
            // at the first byte.
            compressedStream.Position = 0;

            // The dictionary is built fresh, so entries of the source image other than its width
            // and height are not carried over.
            PdfCosStream cosStream = new PdfCosStream();
            cosStream[PdfNames.Type] = PdfNames.XObject;
            cosStream[PdfNames.Subtype] = PdfNames.Image;
            cosStream[PdfNames.Width] = new PdfCosNumber(pdfImage.Width);
            cosStream[PdfNames.Height] = new PdfCosNumber(pdfImage.Height);
            cosStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
            cosStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
            if (init)
            {
                cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
                cosStream.InternalStream = PdfStreamFilters.Compress(compressedStream);
            }
            else
            {
                cosStream.InternalStream = compressedStream;
            }

            return cosStream;
        }
    }
}
