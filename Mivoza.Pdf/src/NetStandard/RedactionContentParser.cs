/*
 * Rewrites a PDF content stream while parsing it, so that glyphs and image pixels that fall inside
 * redaction areas do not survive in the output. HandleOperator receives each parsed operator and
 * writes to SplitOptions either the operator's original bytes or a replacement. Text-showing
 * operators become TJ arrays in which runs of matched glyphs are replaced by negative spacing
 * numbers. Image XObjects are decoded, changed and re-encoded in their own stream object, and form
 * XObjects are re-parsed by a nested parser whose output replaces the form's stream.
 * RedactionContext carries the redaction areas, their type flags and their partial-match flags as
 * three lists read by the same index.
 */
namespace Mivoza.Pdf.NetStandard {
    using System.Collections.Generic;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Content;
    using System;
    using Mivoza.Pdf.Graphics.Operators;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Imaging;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Filters;
    using Mivoza.Pdf.Core.Encodings;
    using Mivoza.Pdf.Redaction;

    /// <summary>
    /// Extends the text parser so that glyph decoding and layout can be reused, while every
    /// operator is also echoed into SplitOptions, either unchanged or rewritten.
    /// </summary>
    internal class RedactionContentParser : TextContentParser
    {
        internal RedactionContentParser()
        {            
            // Each parser starts with an empty output stream, so output from one parse is never
            // mixed with another's.
            SplitOptions = new PdfBlockStream();
            // Original operator bytes are copied through this buffer in chunks of at most 16384
            // bytes, so an operator of any length can be copied.
            buffer = new byte[16384];
        }

        /// <summary>
        /// RedactForm uses this constructor so that a nested form is parsed under the graphics
        /// state that was current at its Do operator.
        /// </summary>
        internal RedactionContentParser(PdfGraphicsState state) : base(state)
        {            
            SplitOptions = new PdfBlockStream();
            buffer = new byte[16384];
        }
                
        /// <summary>
        /// Collects the rewritten content. RedactForm rewinds it and compresses it into the form's
        /// stream once parsing ends.
        /// </summary>
        internal PdfBlockStream SplitOptions { get; set; }
               
        private byte[] buffer;
        private PdfContentStreamOperatorType lastOperator;

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // The byte range of the current operator in the input is read before the base class
            // runs.
            var length = operatorEndIndex - operatorStartIndex;
            // These single-string operators are passed to the base parser, and no raw bytes are
            // copied here, unlike in the final branch.
            if (op == PdfContentStreamOperatorType.ShowText ||
                op == PdfContentStreamOperatorType.ShowText3 ||
                op == PdfContentStreamOperatorType.ShowText4)
            {
                base.HandleOperator(op, doubleOperands, objectOperands);
            }
            else if (op == PdfContentStreamOperatorType.ShowText2)
            {
                // The TJ array is always rebuilt from its operand, using the state on top of the
                // stack.
                RedactTextArray(graphicsState.Peek(), context as TextExtractionContext, objectOperands[0] as PdfCosArray);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                var resources = (context as TextExtractionContext).Resources;
                var objectName = objectOperands[0] as PdfCosName;
                PdfCosStream xobject = FindXObjectInResources(resources, objectName);
                if (xobject != null)
                {
                    var typeName = xobject.GetKeyValueAsString("/Subtype", "");
                    if (typeName == "/Image")
                    {
                        // The image is changed inside its own stream object, so the original name
                        // is written back with Do and the content still refers to the same
                        // XObject.
                        RedactImage(graphicsState.Peek(), context as RedactionContext, xobject);
                        PdfTokenWriter.Write(SplitOptions, objectName.Value + " Do\n");
                    }
                    else if (typeName == "/Form")
                    {
                        // The form's stream is replaced by its own redacted content, and the Do is
                        // re-emitted unchanged by name.
                        RedactForm(graphicsState.Peek(), context as RedactionContext, xobject);
                        PdfTokenWriter.Write(SplitOptions, objectName.Value + " Do\n");
                    }
                }
            }
            else
            {
                // The base class runs first so that the graphics state follows this operator. The
                // input is then rewound to the operator's start and its bytes are copied verbatim.
                // When the copy succeeds, the read position ends back at operatorEndIndex.
                base.HandleOperator(op, doubleOperands, objectOperands);
                streamParser.InputStream.Position = operatorStartIndex;
                while (length > 0)
                {
                    var toRead = (int)Math.Min(length, buffer.Length);
                    toRead = streamParser.InputStream.Read(buffer, 0, toRead);
                    SplitOptions.Write(buffer, 0, toRead);
                    length -= toRead;
                }
            }
            lastOperator = op;
        }

        /// <summary>
        /// A single shown string with matches is written as a TJ array, after the spacing and the
        /// line move that ' and " imply. With no matches, the original operator bytes are copied
        /// instead.
        /// </summary>
        protected internal override void ShowTextString(PdfGraphicsState state, TextExtractionContext contentStream, PdfCosString text, PdfContentStreamOperatorType textOperator)
        {
            var redacted = RedactText(state, contentStream, text, 0);
            if (redacted != null)
            {
                if (textOperator == PdfContentStreamOperatorType.ShowText4)
                {
                    // The state's current word and character spacing are written as Tw and Tc,
                    // because the replacement TJ does not set them.
                    PdfTokenWriter.Write(SplitOptions, "\n" + PdfTokenWriter.FormatNumber(state.WordSpacing) + " Tw " + PdfTokenWriter.FormatNumber(state.CharacterSpacing) + " Tc");
                }
                // Both ShowText3 and ShowText4 get a T*, because a TJ array alone does not move to
                // the next line.
                if (textOperator != PdfContentStreamOperatorType.ShowText)
                {
                    PdfTokenWriter.Write(SplitOptions, "\nT*\n");
                }
                // Saving through a null security handler writes the array's strings unencrypted
                // into the content stream.
                var writer = new PdfSaveContext(0, SplitOptions, new PdfNullSecurityHandler(), false);
                redacted.Save(writer, 0);
                PdfTokenWriter.Write(SplitOptions, "TJ\n");
            }
            else
            {
                // With no matched glyphs, the operator's original bytes are copied unchanged, so
                // unaffected text keeps its exact encoding.
                streamParser.InputStream.Position = operatorStartIndex;
                var length = operatorEndIndex - operatorStartIndex;
                while (length > 0)
                {
                    var toRead = (int)Math.Min(length, buffer.Length);
                    toRead = streamParser.InputStream.Read(buffer, 0, toRead);
                    SplitOptions.Write(buffer, 0, toRead);
                    length -= toRead;
                }
            }            
        }        

        /// <summary>
        /// Unlike ShowTextString, this always writes a new array followed by TJ, even when no
        /// string in it matched. Numbers are copied as they are.
        /// </summary>
        private void RedactTextArray(PdfGraphicsState state, TextExtractionContext contentStream, PdfCosArray textArray)
        {
            PdfTokenWriter.Write(SplitOptions, "\n");

            var newArray = new PdfCosArray();
            // Holds only the most recent number seen before a string, not a running total. For
            // [(A) -50 (B) 20 (C)], the offsets are 0 for A, -50 for B and 20 for C.
            double offset = 0;

            for (var index = 0; index < textArray.Length; index++)
            {
                var value = textArray[index];
                if (value is PdfCosString newText)
                {
                    var dataArr = RedactText(state, contentStream, newText, offset);
                    if (dataArr != null)
                    {
                        for (var j = 0; j < dataArr.Length; j++)
                        {
                            newArray.Add(dataArr[j]);
                        }
                    }
                    else
                    {
                        newArray.Add(newText);
                    }
                }
                else
                {
                    newArray.Add(textArray[index]);
                    if (textArray[index] is PdfCosNumber num)
                    {
                        offset = num.Value;
                    }
                }
            }

            var writer1 = new PdfSaveContext(0, SplitOptions, new PdfNullSecurityHandler(), false);
            newArray.Save(writer1, 0);
            PdfTokenWriter.Write(SplitOptions, "TJ\n");
        }

        /// <summary>
        /// Returns null when there is no font dictionary, no decoder or metrics for that font, or
        /// no glyph that matches. Otherwise it returns TJ elements in which the matched glyph runs
        /// are replaced by spacing numbers.
        /// </summary>
        private PdfCosArray RedactText(PdfGraphicsState state, TextExtractionContext contentStream, PdfCosString text, double offset)
        {
            PdfCosArray newArray = null;
            var dat = text.BinaryValue;

            var rss = contentStream as RedactionContext;
            if (state.FontDictionary != null)
            {
                if (contentStream.FontDecoders.ContainsKey(state.FontDictionary))
                {
                    var newGlyphs = contentStream.FontDecoders[state.FontDictionary].DecodeGlyphs(dat);

                    for (int i = 0; i < newGlyphs.Count; i++)
                    {
                        // The offset is placed in the X of each glyph's first corner before
                        // ComputeGlyphLayout runs.
                        newGlyphs[i].GlyphCorners[0].X = offset;
                    }

                    // The scale of CTM times Tm turns the font size into device size. For example,
                    // a vertical scale of 2 with size 12 gives a TransformedFontSize of 24.
                    var mat = new PdfMatrix(state.CTM);
                    mat.Multiply(state.Tm);
                    var trnfsSize = mat.GetScale();
                    var tr = new PdfTextFragment
                    {
                        FontSize = state.FontSize,

                        TransformedFontSize = state.FontSize * trnfsSize.Y,
                        Glyphs = new PdfTextGlyphCollection(newGlyphs)
                    };
                    
                    if (contentStream.FontMetrics.ContainsKey(state.FontDictionary))
                    {
                        var fontInfo = contentStream.FontMetrics[state.FontDictionary];
                        ComputeGlyphLayout(tr, state, fontInfo, null);

                        // Walks backwards so that removing an entry does not shift the indices
                        // still to be visited. Space glyphs whose CharCode is zero are
                        // dropped from tr.Glyphs only; newGlyphs is unchanged.
                        for (int index = tr.Glyphs.Count - 1; index >= 0; index--)
                        {
                            if (tr.Glyphs[index].CharCode == 0)
                            {
                                if (tr.Glyphs[index].Text == " ")
                                {
                                    tr.Glyphs.RemoveItem(index);
                                }
                            }
                        }

                        // Stores matches as (start, count) pairs of consecutive glyph indices. If
                        // glyphs 2, 3, 4 and 7 match, the list is [2, 3, 7, 1].
                        var indices = new List<int>();
                        for (int s = 0; s < newGlyphs.Count; s++)
                        {
                            for (int k = 0; k < rss.RedactionAreas.Count; k++)
                            {
                                // Only areas flagged for text take part. A partial area needs the
                                // glyph's corners to intersect it, while any other area needs
                                // every corner inside it.
                                if ((rss.RedactTypes[k] & PdfContentRedactType.Text) != 0)
                                {
                                    if ((rss.PartialFlags[k] && ContentStreamWriter.IntersectsPolygon(rss.RedactionAreas[k], newGlyphs[s].GlyphCorners)) ||
                                        (!rss.PartialFlags[k] && ContentStreamWriter.ContainsAllPoints(rss.RedactionAreas[k], newGlyphs[s].GlyphCorners)))
                                    {
                                        if (indices.Count == 0)
                                        {
                                            indices.Add(s);
                                            indices.Add(1);
                                            // Each break stops checking further areas, so a glyph
                                            // is counted at most once, however many areas hit it.
                                            break;
                                        }

                                        var indLen = indices.Count;
                                        // The last run covers start through start+count-1, so a
                                        // glyph at exactly start+count extends that run. For
                                        // example, with [2, 3], glyph 5 makes it [2, 4].
                                        if (indices[indLen - 2] + indices[indLen - 1] == s)
                                        {
                                            indices[indLen - 1]++;
                                            break;
                                        }

                                        indices.Add(s);
                                        indices.Add(1);
                                        break;
                                    }
                                }
                            }
                        }

                        if (indices.Count > 0)
                        {
                            newArray = new PdfCosArray();
                            PdfCosString actLit = null;
                            var outs = new List<byte>();
                            double width = 0;
                            var indexRight = 0;

                            // For each run, the untouched glyphs before it are written as one
                            // string, and then a single number is written that stands in for the
                            // run's width.
                            for (var j = 0; j < indices.Count; j += 2)
                            {
                                var ind = indices[j];
                                var cnt = indices[j + 1];

                                outs.Clear();
                                // Glyphs from the end of the previous run up to this run's start
                                // are kept as bytes.
                                for (int m = indexRight; m < ind; m++)
                                {
                                    // Rebuilds the glyph's original code bytes from
                                    // CharCode, most significant byte first, using
                                    // CharCodeSize bytes. For a two-byte code 0x1234, shft starts
                                    // at 8 and yields 0x12, then 0x34.
                                    var shft = (newGlyphs[m].CharCodeSize - 1) * 8;
                                    for (int n = 0; n < newGlyphs[m].CharCodeSize; n++)
                                    {
                                        outs.Add((byte)((newGlyphs[m].CharCode >> shft) & 0xFF));
                                        shft -= 8;
                                    }
                                }

                                if (outs.Count > 0)
                                {
                                    actLit = new PdfCosString();
                                    actLit.BinaryValue = outs.ToArray();

                                    newArray.Add(actLit);
                                }

                                width = 0;

                                for (int m = ind; m < ind + cnt; m++)
                                {                                    
                                    width += newGlyphs[m].Width;
                                }

                                if (width > 0)
                                {
                                    // A negative TJ number moves the text position forward, so
                                    // later glyphs keep their places. For example, a width of 12
                                    // with a TransformedFontSize of 24 gives -500.
                                    var numToWrite = new PdfCosNumber(-width * 1000 / tr.TransformedFontSize);
                                    newArray.Add(numToWrite);
                                }

                                // The next kept segment starts right after this run.
                                indexRight = ind + cnt;                                
                            }

                            width = 0;
                            outs.Clear();
                            // Writes the glyphs after the last run. When the last run reaches the
                            // end of the string, nothing is added.
                            for (int m = indexRight; m < newGlyphs.Count; m++)
                            {
                                var shft = (newGlyphs[m].CharCodeSize - 1) * 8;
                                for (int n = 0; n < newGlyphs[m].CharCodeSize; n++)
                                {
                                    outs.Add((byte)((newGlyphs[m].CharCode >> shft) & 0xFF));
                                    shft -= 8;
                                }
                            }

                            if (outs.Count > 0)
                            {
                                actLit = new PdfCosString();
                                actLit.BinaryValue = outs.ToArray();

                                newArray.Add(actLit);
                            }                            
                        }                        
                    }
                }
            }
            return newArray;
        }

        private void RedactImage(PdfGraphicsState state, RedactionContext contentStream, PdfCosStream imageStream)
        {
            // The unit square in image space is mapped through the CTM to find where the image
            // lies on the page.
            PdfPoint[] imgBounds = {
                new PdfPoint(0,0),
                new PdfPoint(1, 0),
                new PdfPoint(1, 1),
                new PdfPoint(0, 1)
            };

            state.CTM.TransformPoints(imgBounds);
            PdfVisualImage img = null;

            for (int k = 0; k < contentStream.RedactionAreas.Count; k++)
            {
                if ((contentStream.RedactTypes[k] & PdfContentRedactType.Image) != 0)
                {
                    // Only image-flagged areas are used. A non-empty result from Imprint is mapped
                    // back to the unit square through the inverse CTM.
                    var vertices = contentStream.RedactionAreas[k].Imprint(imgBounds);
                    if (vertices != null && vertices.Length > 0)
                    {
                        state.CTM.InverseTransformPoints(vertices);

                        if (img == null)
                        {
                            // The image is decoded once, on the first overlapping area, and every
                            // later area changes the same decoded pixels.
                            img = PdfImageDecoder.Decode(imageStream);
                        }

                        // The bounds start inverted, so the first vertex sets them.
                        var minY = img.Height - 1;
                        var maxY = 0;

                        var minX = img.Width - 1;
                        var maxX = 0;

                        for (int i = 0; i < vertices.Length; i++)
                        {
                            // Unit X is scaled to a column and rounded, then clamped. With a width
                            // of 101, an X of 0.25 gives (int)25.5, which is 25.
                            vertices[i].X = (int)(vertices[i].X * (img.Width - 1) + 0.5);
                            vertices[i].X = (vertices[i].X < 0) ? 0 : (vertices[i].X > img.Width - 1) ? (img.Width - 1) : vertices[i].X;

                            // Y is flipped because pixel row 0 is the top of the image. With a
                            // height of 101, a Y of 0.25 gives (int)(75 + 0.5), which is 75.
                            vertices[i].Y = (int)((1.0 - vertices[i].Y) * (img.Height - 1) + 0.5);
                            vertices[i].Y = (vertices[i].Y < 0) ? 0 : (vertices[i].Y > img.Height - 1) ? (img.Height - 1) : vertices[i].Y;

                            if (vertices[i].X < minX)
                            {
                                minX = (int)vertices[i].X;
                            }

                            if (vertices[i].X > maxX)
                            {
                                maxX = (int)vertices[i].X;
                            }

                            if (vertices[i].Y < minY)
                            {
                                minY = (int)vertices[i].Y;
                            }

                            if (vertices[i].Y > maxY)
                            {
                                maxY = (int)vertices[i].Y;
                            }
                        }

                        // When the two diagonals of a four-vertex shape span the same width and
                        // height, the region is handled as its bounding box instead of being
                        // scanned row by row.
                        if (vertices.Length == 4 && Math.Abs(vertices[0].X - vertices[2].X) == Math.Abs(vertices[1].X - vertices[3].X) &&
                            Math.Abs(vertices[0].Y - vertices[2].Y) == Math.Abs(vertices[1].Y - vertices[3].Y))
                        {
                            // A box that covers every pixel calls AttachStub instead of
                            // HideServer.
                            if (minX == 0 && minY == 0 && maxX == img.Width - 1 && maxY == img.Height - 1)
                            {
                                img.AttachStub();
                                continue;
                            }

                            img.HideServer(minX, minY, maxX, maxY);
                            continue;
                        }

                        // Holds one slot per pixel row from minY to maxY. Each filled slot holds
                        // the first and the latest X recorded for that row by the edges.
                        var xs = new int[maxY - minY + 1][];
                        for (int i = 0; i < vertices.Length - 1; i++)
                        {
                            TraceEdge((int)vertices[i].X, (int)vertices[i].Y, (int)vertices[i + 1].X, (int)vertices[i + 1].Y, xs, minY);
                        }
                        // The closing edge, from the last vertex back to the first, completes the
                        // polygon outline.
                        TraceEdge((int)vertices[vertices.Length - 1].X, (int)vertices[vertices.Length - 1].Y, (int)vertices[0].X, (int)vertices[0].Y, xs, minY);

                        for (int i = 0; i < xs.Length; i++)
                        {
                            if (xs[i] != null)
                            {
                                // Rows that no edge touched are skipped.
                                img.ViewAssistant(xs[i][0], xs[i][1], i + minY);
                            }
                        }
                    }
                }
            }

            if (img != null)
            {
                // Masks and images with one bit per pixel are re-encoded in a way that depends on
                // their /Filter. All other images are Flate-compressed.
                if (img.IsImageMask || ((img.BitsPerComponent * img.ColorSpace.ColorComponentCount) == 1))
                {
                    var filterName = imageStream.GetKeyValueAsString("/Filter", "");
                    // A filter name containing CCITT or CCF is re-encoded with CCITT. BlackIs1 is
                    // set to true and any Predictor entry is set to null in DecodeParms, which is
                    // created if it is missing.
                    if (filterName.IndexOf("CCITT") != -1 || filterName.IndexOf("CCF") != -1)
                    {
                        CcittEncoder ccittEncoder = new CcittEncoder(img.Width, img.Height, img.ImageStream, true);
                        imageStream.InternalStream = ccittEncoder.Encode();
                        imageStream[PdfNames.Filter] = PdfNames.CCITTFaxDecode;
                        var decodeParms = imageStream[PdfNames.DecodeParms] as PdfCosDictionary;
                        if (decodeParms == null)
                        {
                            decodeParms = new PdfCosDictionary();
                            imageStream[PdfNames.DecodeParms] = decodeParms;
                        }
                        decodeParms[PdfNames.BlackIs1] = PdfCosBoolean.True;
                        decodeParms[PdfNames.Predictor] = null;
                    }
                    else
                    {
                        if (img.IsImageMask)
                        {
                            // For image masks, the bytes of the first strip are inverted before
                            // Flate compression.
                            var bytes = (img.ImageStream as PdfImageStream).Strips[0];

                            for (var i = 0; i < bytes.Length; i++)
                            {
                                bytes[i] = (byte)~bytes[i];
                            }
                        }

                        // The stream is switched to Flate and DecodeParms is set to null, so that
                        // it is not decoded with parameters from the previous filter.
                        imageStream.InternalStream = PdfStreamFilters.Compress(img.ImageStream);
                        imageStream[PdfNames.Filter] = PdfNames.FlateDecode;
                        imageStream[PdfNames.DecodeParms] = null;
                    }
                }
                else
                {
                    imageStream.InternalStream = PdfStreamFilters.Compress(img.ImageStream);
                    imageStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    imageStream[PdfNames.DecodeParms] = null;
                }
            }            
        }

        /// <summary>
        /// Walks the edge one pixel row at a time and records an X for each row at index y - minY.
        /// The first hit on a row stores [x, -1], and later hits overwrite the second slot.
        /// </summary>
        private void TraceEdge(int x0, int y0, int x1, int y1, int[][] edges, int minY)
        {
            // Swapping the endpoints makes y always increase, so rows y0 through y1-1 are visited.
            // Row y1 comes from the adjacent edge.
            if (y0 > y1)
            {
                var tmp = y0;
                y0 = y1;
                y1 = tmp;

                tmp = x0;
                x0 = x1;
                x1 = tmp;
            }

            int deltaX;            

            var incVal = ((deltaX = x1 - x0) > 0) ? 1 : -1;

            int deltaY;
            // After the swap, deltaY can only be zero here. A horizontal edge records only x0 on
            // its single row.
            if ((deltaY = y1 - y0) <= 0)
            {
                if (edges[y1 - minY] == null)
                {
                    edges[y1 - minY] = new int[2];
                    edges[y1 - minY][0] = x0;
                    edges[y1 - minY][1] = -1;
                }
                else
                {
                    edges[y1 - minY][1] = x0;
                }
                return;
            }

            int deltaXAbs, i;

            // A vertical edge records the same X on every row.
            if ((deltaXAbs = Math.Abs(deltaX)) == 0)
            {
                for (i = deltaY; i > 0; i--)
                {
                    if (edges[y0 - minY + deltaY - i] == null)
                    {
                        edges[y0 - minY + deltaY - i] = new int[2];
                        edges[y0 - minY + deltaY - i][0] = x0;
                        edges[y0 - minY + deltaY - i][1] = -1;
                    }
                    else
                    {
                        edges[y0 - minY + deltaY - i][1] = x0;
                    }
                }
                return;
            }

            // At 45 degrees, X moves by one pixel for each row.
            if (deltaXAbs == deltaY)
            {
                for (i = deltaY; i > 0; i--)
                {
                    if (edges[y0 - minY + deltaY - i] == null)
                    {
                        edges[y0 - minY + deltaY - i] = new int[2];
                        edges[y0 - minY + deltaY - i][0] = x0;
                        edges[y0 - minY + deltaY - i][1] = -1;
                    }
                    else
                    {
                        edges[y0 - minY + deltaY - i][1] = x0;
                    }
                    x0 += incVal;
                }
                return;
            }

            int errX;
            // Steep edges use a Bresenham error term. For (0,0) to (2,5), rows 0 to 4 get X values
            // of 0, 1, 1, 2 and 2.
            if (deltaY > deltaXAbs)
            {
                if (deltaX >= 0)
                {
                    errX = 0;
                }
                else
                {
                    // Going left starts the error at -deltaY+1, so rounding mirrors the rightward
                    // case.
                    errX = -deltaY + 1;
                }
                
                for (i = deltaY; i > 0; i--)
                {
                    if (edges[y0 - minY + deltaY - i] == null)
                    {
                        edges[y0 - minY + deltaY - i] = new int[2];
                        edges[y0 - minY + deltaY - i][0] = x0;
                        edges[y0 - minY + deltaY - i][1] = -1;
                    }
                    else
                    {
                        edges[y0 - minY + deltaY - i][1] = x0;
                    }

                    if ((errX += deltaXAbs) > 0)
                    {
                        x0 += incVal;
                        errX -= deltaY;
                    }
                }
                return;
            }

            // Shallow edges advance X by the whole quotient on each row, and the remainder is
            // added through the error term. For (0,0) to (7,2), the quotient is 3 and the
            // remainder 1, so rows 0 and 1 get X values of 0 and 4.
            var xIncTricky = (deltaXAbs / deltaY) * incVal;
            var rem = deltaXAbs % deltaY;
            if (deltaX >= 0)
            {
                errX = 0;
            }
            else
            {
                errX = -deltaY + 1;
            }

            for (i = deltaY; i > 0; i--)
            {
                if (edges[y0 - minY + deltaY - i] == null)
                {
                    edges[y0 - minY + deltaY - i] = new int[2];
                    edges[y0 - minY + deltaY - i][0] = x0;
                    edges[y0 - minY + deltaY - i][1] = -1;
                }
                else
                {
                    edges[y0 - minY + deltaY - i][1] = x0;
                }

                x0 += xIncTricky;
                
                if ((errX += rem) > 0)
                {
                    x0 += incVal;
                    errX -= deltaY;
                }
            }
        }

        private void RedactForm(PdfGraphicsState state, RedactionContext contentStream, PdfCosStream form)
        {
            // A form /Matrix is applied to a new PdfGraphicsState built from the current one, not
            // to the state passed in.
            var matrix = form[PdfNames.Matrix] as PdfCosArray;
            if (matrix != null)
            {
                PdfMatrix m = new PdfMatrix(matrix.ToDoubleArray());
                state = new PdfGraphicsState(state);
                state.CTM.Multiply(m);
            }

            // A separate parser with its own output stream handles the form. Nested forms and
            // images inside it reach RedactForm and RedactImage again through its HandleOperator.
            RedactionContentParser t = new RedactionContentParser(state);

            // The form's dictionary becomes the context, and it receives the same three parallel
            // lists in the same order, so index k still pairs an area with its type and partial
            // flag.
            RedactionContext ctx = new RedactionContext(form);
            ctx.RedactionAreas.AddRange(contentStream.RedactionAreas);
            ctx.RedactTypes.AddRange(contentStream.RedactTypes);
            ctx.PartialFlags.AddRange(contentStream.PartialFlags);

            t.Context = ctx;
            t.SplitOptions = new PdfBlockStream();
            t.ParseContent(form.DecodedStream, true, true);
            // The output is rewound before compression so that all of it is read. It then replaces
            // the form's stream with Flate and DecodeParms set to null.
            t.SplitOptions.Position = 0;

            form[PdfNames.Filter] = PdfNames.FlateDecode;
            form[PdfNames.DecodeParms] = null;
            form.InternalStream = PdfStreamFilters.Compress(t.SplitOptions);
        }
    }

    /// <summary>
    /// RedactionAreas, RedactTypes and PartialFlags are read together by index k, up to
    /// RedactionAreas.Count, so all three must have the same length and order.
    /// </summary>
    internal class RedactionContext : TextExtractionContext
    {
        internal RedactionContext(PdfCosDictionary dictionary) : base(dictionary)
        {
            redactionAreas = new List<PdfStandardRectangle>();
            Encodings = new PdfEncodingCollection();
            redactTypes = new List<PdfContentRedactType>();
            partialFlags = new List<bool>();
        }
        
        internal List<PdfStandardRectangle> RedactionAreas => redactionAreas;

        internal List<PdfContentRedactType> RedactTypes => redactTypes;

        internal List<bool> PartialFlags => partialFlags;

        private List<PdfStandardRectangle> redactionAreas;
        private List<PdfContentRedactType> redactTypes;
        private List<bool> partialFlags;
    }
}

namespace Mivoza.Pdf.Redaction
{
    using System;
    using Mivoza.Pdf.Graphics;

    /// <summary>
    /// Defaults include partial characters, leave RedactionColor null, and cover both text and
    /// images.
    /// </summary>
    public class PdfContentRedactionOptions
    {
        public PdfContentRedactionOptions()
        {
            includePartialCharacters = true;
            redactionColor = null;
            contentRedactType = PdfContentRedactType.Text | PdfContentRedactType.Image;
        }
        
        public bool IncludePartialCharacters
        {
            get => includePartialCharacters;
            set => includePartialCharacters = value;
        }

        public PdfColor RedactionColor
        {
            get => redactionColor;
            set => redactionColor = value;
        }

        public PdfContentRedactType ContentRedactType
        {
            get => contentRedactType;
            set => contentRedactType = value;
        }

        private bool includePartialCharacters;
        private PdfColor redactionColor;
        private PdfContentRedactType contentRedactType;
    }
}
