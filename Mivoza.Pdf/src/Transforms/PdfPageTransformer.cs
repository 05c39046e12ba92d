using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Applies a page transform: the page content is parsed into operators, each operator goes
    /// through the transform, and the operators it gives back become the new page content.
    /// </summary>
    public class PdfPageTransformer
    {
        private PdfPage page;

        /// <summary>
        /// Initializes a new instance of the PdfPageTransformer class for a page.
        /// </summary>
        public PdfPageTransformer(PdfPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// Runs the transform over the page content and its shadings.
        /// </summary>
        public void ApplyTransform(PdfPageTransform transform)
        {
            // Set before the transform sees any operator or shading.
            transform.ConnectRegistry = page;

            PdfBlockStream content = new PdfBlockStream();
            // /Contents is either one stream or an array of streams. Any other value counts as no
            // parts and gives empty content.
            PdfCosObject contents = page.ContentStreamContainer[PdfNames.Contents];
            PdfCosArray parts = contents as PdfCosArray;
            int count = parts != null ? parts.Length : (contents is PdfCosStream ? 1 : 0);
            for (int i = 0; i < count; i++)
            {
                PdfCosStream stream = (parts != null ? parts[i] : contents) as PdfCosStream;
                // Array entries that aren't streams, and streams with no data, are left out.
                if (stream != null && stream.InternalStream != null)
                {
                    // The raw stream's position is put back after decoding, so the page's stream
                    // object is left where it was found.
                    long position = stream.InternalStream.Position;
                    stream.DecodedStream.WriteTo(content);
                    stream.InternalStream.Position = position;
                    // The parts are read as one content stream. A newline after each keeps the
                    // last token of one part from running into the first token of the next.
                    content.WriteByte(10);
                }
            }
            // Rewind the joined content before parsing it.
            content.Position = 0;

            OperatorParser parser = new OperatorParser(page);
            parser.ParseContent(content, true, true);

            List<PdfContentStreamOperator> output = new List<PdfContentStreamOperator>();
            // Operators are handed over in content order. Whatever the transform appends to
            // output, in that order, becomes the new content.
            for (int i = 0; i < parser.Operators.Count; i++)
            {
                transform.DisconnectSelection(parser.Operators[i], output);
            }

            PdfCosDictionary resources = page.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            PdfCosDictionary shadings = resources != null ? resources[PdfNames.Shading] as PdfCosDictionary : null;
            // Shadings in the page's resources reach the transform after all operators. Entries
            // that aren't dictionaries are skipped.
            if (shadings != null)
            {
                foreach (string key in shadings.Keys)
                {
                    PdfCosDictionary shading = shadings[key] as PdfCosDictionary;
                    if (shading != null)
                    {
                        transform.UpdateActivator(PdfShading.CreateFromCosDictionary(shading));
                    }
                }
            }

            // One operator per line.
            PdfBlockStream newContent = new PdfBlockStream();
            for (int i = 0; i < output.Count; i++)
            {
                output[i].Write(newContent);
                newContent.WriteByte(10);
            }
            // The old parts are replaced by one Flate-compressed stream in a one-element /Contents
            // array.
            PdfCosStream newStream = new PdfCosStream();
            newStream[PdfNames.Filter] = PdfNames.FlateDecode;
            newStream.InternalStream = PdfStreamFilters.Compress(newContent);
            PdfCosArray newContents = new PdfCosArray();
            newContents.Add(newStream);
            page.ContentStreamContainer[PdfNames.Contents] = newContents;

            // Called last, after the page holds its new content.
            transform.SaveToolbar();
        }

        /// <summary>
        /// Turns the parsed operators and their operands into operator objects.
        /// </summary>
        private class OperatorParser : PdfContentParser
        {
            private PdfContentStreamContainer container;
            private List<PdfContentStreamOperator> operators = new List<PdfContentStreamOperator>();

            internal OperatorParser(PdfContentStreamContainer container)
            {
                this.container = container;
            }

            internal List<PdfContentStreamOperator> Operators
            {
                get { return operators; }
            }

            public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
            {
                // The base handler runs first. BI reads its inline image here, and an operator
                // that comes back null is left out of the new content.
                base.HandleOperator(op, doubleOperands, objectOperands);
                PdfContentStreamOperator result = op == PdfContentStreamOperatorType.BeginImage ? ReadInlineImage() : Create(op, doubleOperands, objectOperands);
                if (result != null)
                {
                    // Each operator is tied to the page it was parsed from.
                    result.Context = container;
                    operators.Add(result);
                }
            }

            /// <summary>
            /// Reads an inline image after its BI: the dictionary up to ID, then the bytes up to
            /// EI, without the one white-space byte that ends ID and the one before EI.
            /// </summary>
            private PdfContentStreamOperator ReadInlineImage()
            {
                PdfCosDictionary dictionary = streamParser.ParseDictionary(workBuffer, 0L, 0);
                PdfStream stream = streamParser.InputStream;
                long afterId = stream.Position;
                long start = afterId;
                int first = stream.ReadByte();
                // One white-space byte after ID is not image data. An LF right after it is skipped
                // as well, so CR LF counts as one end-of-line.
                if (first == 13 || first == 10 || first == 32)
                {
                    start++;
                    if (stream.Peek() == 10)
                    {
                        start++;
                    }
                }
                // HandleInlineImage gets the stream just past ID again, undoing the reads above.
                stream.Position = afterId;
                HandleInlineImage(container, dictionary, false, null);
                long afterEi = stream.Position;
                // This counts back over the two bytes of EI, and a white-space byte before EI is
                // dropped too. Example: a space after ID at 99 makes start 100; image bytes at
                // 100..199, LF at 200, EI at 201..202 give afterEi 203 and end 201; the LF lowers
                // end to 200, so the data is 100 bytes.
                long end = afterEi - 2;
                stream.Position = end - 1;
                int last = stream.ReadByte();
                if (last == 13 || last == 10 || last == 32)
                {
                    end--;
                }
                // Max keeps the length at zero when trimming leaves no bytes between start and
                // end.
                byte[] data = new byte[System.Math.Max(0, end - start)];
                stream.Position = start;
                stream.Read(data, 0, data.Length);
                // Parsing goes on after EI.
                stream.Position = afterEi;

                // The abbreviated keys of inline images get their full names, so the transforms
                // find /ColorSpace, /Filter and the rest as in an image XObject.
                PdfCosDictionary imageDictionary = new PdfCosDictionary();
                foreach (string key in dictionary.Keys)
                {
                    string name;
                    switch (key)
                    {
                        case "/BPC": name = "/BitsPerComponent"; break;
                        case "/CS": name = "/ColorSpace"; break;
                        case "/D": name = "/Decode"; break;
                        case "/DP": name = "/DecodeParms"; break;
                        case "/F": name = "/Filter"; break;
                        case "/H": name = "/Height"; break;
                        case "/IM": name = "/ImageMask"; break;
                        case "/I": name = "/Interpolate"; break;
                        case "/W": name = "/Width"; break;
                        // Other keys keep their names. Only keys change: abbreviated values, such
                        // as color space or filter names, stay as written.
                        default: name = key; break;
                    }
                    imageDictionary[name] = dictionary[key];
                }
                return new PdfBeginImageDataOperator(imageDictionary, data);
            }

            private static double[] Numbers(double[] operands)
            {
                // operands[0] holds the count of the numbers that follow it, so {2, 100, 50} gives
                // {100, 50}.
                int count = (int)operands[0];
                double[] result = new double[count];
                System.Array.Copy(operands, 1, result, 0, count);
                return result;
            }

            private static PdfContentStreamOperator Create(PdfContentStreamOperatorType op, double[] operands, List<PdfCosObject> objects)
            {
                double[] n = Numbers(operands);
                // name comes from the first object operand and text from the last; either is null
                // when that operand has another type.
                PdfCosName name = objects.Count > 0 ? objects[0] as PdfCosName : null;
                PdfCosString text = objects.Count > 0 ? objects[objects.Count - 1] as PdfCosString : null;
                switch (op)
                {
                    // BI is read by ReadInlineImage in HandleOperator, so these three add no
                    // operator here.
                    case PdfContentStreamOperatorType.BeginImage:
                    case PdfContentStreamOperatorType.BeginImageData:
                    case PdfContentStreamOperatorType.EndImage:
                        return null;
                    case PdfContentStreamOperatorType.BeginMarkedContent: return new PdfBeginMarkedContentOperator(name);
                    case PdfContentStreamOperatorType.BeginMarkedContentPropertyList: return new PdfBeginMarkedContentPropertyListOperator(name, objects.Count > 1 ? objects[1] : null);
                    case PdfContentStreamOperatorType.DefineMarkedContent: return new PdfDefineMarkedContentOperator(name);
                    case PdfContentStreamOperatorType.DefineMarkedContentPropertyList: return new PdfDefineMarkedContentPropertyListOperator(name, objects.Count > 1 ? objects[1] : null);
                    // An operator given fewer numbers than it takes returns null and so is dropped
                    // from the new content.
                    case PdfContentStreamOperatorType.CCurveTo: return n.Length >= 6 ? new PdfCCurveToOperator(n[0], n[1], n[2], n[3], n[4], n[5]) : null;
                    case PdfContentStreamOperatorType.VCurveTo: return n.Length >= 4 ? new PdfVCurveToOperator(n[0], n[1], n[2], n[3]) : null;
                    case PdfContentStreamOperatorType.YCurveTo: return n.Length >= 4 ? new PdfYCurveToOperator(n[0], n[1], n[2], n[3]) : null;
                    case PdfContentStreamOperatorType.ConcatenateMatrix: return n.Length >= 6 ? new PdfConcatenateMatrixOperator(n[0], n[1], n[2], n[3], n[4], n[5]) : null;
                    case PdfContentStreamOperatorType.SetTextMatrix: return n.Length >= 6 ? new PdfSetTextMatrixOperator(n[0], n[1], n[2], n[3], n[4], n[5]) : null;
                    case PdfContentStreamOperatorType.LineTo: return n.Length >= 2 ? new PdfLineToOperator(n[0], n[1]) : null;
                    case PdfContentStreamOperatorType.MoveTo: return n.Length >= 2 ? new PdfMoveToOperator(n[0], n[1]) : null;
                    case PdfContentStreamOperatorType.Rectangle: return n.Length >= 4 ? new PdfRectangleOperator(n[0], n[1], n[2], n[3]) : null;
                    case PdfContentStreamOperatorType.MoveTextPosition: return n.Length >= 2 ? new PdfMoveTextPositionOperator(n[0], n[1]) : null;
                    case PdfContentStreamOperatorType.MoveTextPositionSetLeading: return n.Length >= 2 ? new PdfMoveTextPositionSetLeadingOperator(n[0], n[1]) : null;
                    case PdfContentStreamOperatorType.SetCharacterSpacing: return n.Length >= 1 ? new PdfSetCharacterSpacingOperator(n[0]) : null;
                    case PdfContentStreamOperatorType.SetWordSpacing: return n.Length >= 1 ? new PdfSetWordSpacingOperator(n[0]) : null;
                    case PdfContentStreamOperatorType.SetTextLeading: return n.Length >= 1 ? new PdfSetTextLeadingOperator(n[0]) : null;
                    case PdfContentStreamOperatorType.SetTextRise: return n.Length >= 1 ? new PdfSetTextRiseOperator(n[0]) : null;
                    case PdfContentStreamOperatorType.SetTextHorizontalScaling: return n.Length >= 1 ? new PdfSetTextHorizontalScalingOperator(n[0]) : null;
                    // The mode is truncated to a whole number.
                    case PdfContentStreamOperatorType.SetTextRendering: return n.Length >= 1 ? new PdfSetTextRenderingOperator((int)n[0]) : null;
                    // The font resource name is the first object and the size the only number.
                    case PdfContentStreamOperatorType.SetTextFontAndSize: return n.Length >= 1 ? new PdfSetTextFontAndSizeOperator(name, n[0]) : null;
                    case PdfContentStreamOperatorType.ShowText: return new PdfShowTextOperator(text);
                    case PdfContentStreamOperatorType.ShowText3: return new PdfShowText3Operator(text);
                    // Word spacing and character spacing come as numbers, then the string.
                    case PdfContentStreamOperatorType.ShowText4: return n.Length >= 2 ? new PdfShowText4Operator(text, n[0], n[1]) : null;
                    case PdfContentStreamOperatorType.ShowText2: return new PdfShowText2Operator(objects.Count > 0 ? objects[0] as PdfCosArray : null);
                    case PdfContentStreamOperatorType.SetType3GlyphWidth: return n.Length >= 2 ? new PdfSetType3GlyphWidthOperator(n[0], n[1]) : null;
                    case PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox: return n.Length >= 6 ? new PdfSetType3GlyphWidthAndBoundingBoxOperator(n[0], n[1], n[2], n[3], n[4], n[5]) : null;
                    case PdfContentStreamOperatorType.SetGrayFill: return n.Length >= 1 ? new PdfSetGrayFillOperator(n[0]) : null;
                    case PdfContentStreamOperatorType.SetGrayStroke: return n.Length >= 1 ? new PdfSetGrayStrokeOperator(n[0]) : null;
                    case PdfContentStreamOperatorType.SetRgbFill: return n.Length >= 3 ? new PdfSetRgbFillOperator(n[0], n[1], n[2]) : null;
                    case PdfContentStreamOperatorType.SetRgbStroke: return n.Length >= 3 ? new PdfSetRgbStrokeOperator(n[0], n[1], n[2]) : null;
                    case PdfContentStreamOperatorType.SetCmykFill: return n.Length >= 4 ? new PdfSetCmykFillOperator(n[0], n[1], n[2], n[3]) : null;
                    case PdfContentStreamOperatorType.SetCmykStroke: return n.Length >= 4 ? new PdfSetCmykStrokeOperator(n[0], n[1], n[2], n[3]) : null;
                    // Color components pass through as given, in any count.
                    case PdfContentStreamOperatorType.SetFillColor: return new PdfSetFillColorOperator(n);
                    case PdfContentStreamOperatorType.SetStrokeColor: return new PdfSetStrokeColorOperator(n);
                    case PdfContentStreamOperatorType.SetFillColorN: return new PdfSetFillColorNOperator(n, name);
                    case PdfContentStreamOperatorType.SetStrokeColorN: return new PdfSetStrokeColorNOperator(n, name);
                    case PdfContentStreamOperatorType.SetFillColorSpace: return new PdfSetFillColorSpaceOperator(name);
                    case PdfContentStreamOperatorType.SetStrokeColorSpace: return new PdfSetStrokeColorSpaceOperator(name);
                    case PdfContentStreamOperatorType.SetGraphicsState: return new PdfSetGraphicsStateOperator(name);
                    case PdfContentStreamOperatorType.SetRenderingIntent: return new PdfSetRenderingIntentOperator(name);
                    case PdfContentStreamOperatorType.SetShading: return new PdfSetShadingOperator(name);
                    case PdfContentStreamOperatorType.DisplayXObject: return new PdfDisplayFormXObjectOperator(name);
                    case PdfContentStreamOperatorType.SetLineWidth: return n.Length >= 1 ? new PdfSetLineWidthOperator(n[0]) : null;
                    case PdfContentStreamOperatorType.SetMiterLimit: return n.Length >= 1 ? new PdfSetMiterLimitOperator(n[0]) : null;
                    case PdfContentStreamOperatorType.SetFlatnessTolerance: return n.Length >= 1 ? new PdfSetFlatnessToleranceOperator(n[0]) : null;
                    // Cap and join styles are truncated to whole numbers before the cast.
                    case PdfContentStreamOperatorType.SetLineCap: return n.Length >= 1 ? new PdfSetLineCapOperator((PdfLineCap)(int)n[0]) : null;
                    case PdfContentStreamOperatorType.SetLineJoin: return n.Length >= 1 ? new PdfSetLineJoinOperator((PdfLineJoin)(int)n[0]) : null;
                    case PdfContentStreamOperatorType.SetLineDashPattern:
                    {
                        // A missing or non-array dash gives an empty dash array, which PDF reads
                        // as a solid line. The phase defaults to 0.
                        PdfCosArray dash = objects.Count > 0 ? objects[0] as PdfCosArray : null;
                        double[] dashArray = new double[dash != null ? dash.Length : 0];
                        for (int i = 0; i < dashArray.Length; i++)
                        {
                            dashArray[i] = dash.GetElementAsNumber(i);
                        }
                        return new PdfSetLineDashPatternOperator(dashArray, n.Length >= 1 ? n[0] : 0);
                    }
                    default:
                        // Operators without operands (q, Q, BT, ET, painting, clipping, ...).
                        return new PdfContentStreamOperator(op);
                }
            }
        }
    }

    /// <summary>
    /// Transform that keeps the content as it is and collects its operators.
    /// </summary>
    internal class ViewSet : PdfPageTransform
    {
        private PdfContentStreamOperatorCollection operators = new PdfContentStreamOperatorCollection();

        internal PdfContentStreamOperatorCollection AttachStub
        {
            get { return operators; }
        }

        /// <summary>
        /// The same instance is both recorded and passed on; nothing is copied.
        /// </summary>
        protected override void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            operators.Add(input);
            output.Add(input);
        }
    }
}
