/*
 * Filters a page content stream down to the operators that lie inside optional-content marked
 * sections whose /OC property list has a /Name equal to GroupName, copying them into a block
 * stream and gathering the resources they use. The inherited parser calls HandleOperator once per
 * operator, and it updates a stack of graphics states for every operator, whether or not it is
 * inside such a section. When a matching BDC is entered from outside, the saved and current states
 * are first re-emitted with q operators, and the closing EMC writes the matching number of Q
 * operators. A nesting counter keeps copying on until that outermost section closes. GroupName
 * must be set before parsing; Content and Resources are read once parsing is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Relies on the inherited graphicsState stack, streamParser, workBuffer, the context resource
    /// dictionary and the Find...InResources lookups.
    /// </summary>
    internal class OcgContentParser : PdfContentParser
    {
        /// <summary>
        /// Group name compared with the /Name entry of each /OC property list; it is backed by
        /// GroupName.
        /// </summary>
        private string generatorLength;
        /// <summary>
        /// Marked-content nesting depth inside a matching group; zero means nothing is copied, and
        /// any positive value means operators are written to nextVersion.
        /// </summary>
        private int filterList;
        /// <summary>
        /// True between BT and ET, so a group entered or left mid-text can reopen or close the text
        /// object in the output.
        /// </summary>
        private bool firstUri;
        /// <summary>
        /// Save context built over nextVersion, used to serialize COS operands and inline image
        /// dictionaries into the output stream.
        /// </summary>
        private PdfSaveContext sessionCollection;
        /// <summary>
        /// Output stream that receives the copied content; exposed as Content.
        /// </summary>
        private PdfBlockStream nextVersion;

        /// <summary>
        /// Root resource dictionary exposed as Resources; each category dictionary below is linked
        /// into it under its resource key.
        /// </summary>
        private PdfCosDictionary captionInstance;
        /// <summary>
        /// XObjects drawn while inside a matching group, keyed by resource name.
        /// </summary>
        private PdfCosDictionary activeAddress;
        /// <summary>
        /// Fonts selected by Tf, recorded whether or not inside a group.
        /// </summary>
        private PdfCosDictionary reasonHeader;
        /// <summary>
        /// Non-device colour spaces set by CS or cs, recorded whether or not inside a group.
        /// </summary>
        private PdfCosDictionary generator;
        /// <summary>
        /// ExtGState dictionaries used by gs, recorded whether or not inside a group.
        /// </summary>
        private PdfCosDictionary parentValues;
        /// <summary>
        /// Shadings painted by sh while inside a matching group.
        /// </summary>
        private PdfCosDictionary lastWrapper;
        /// <summary>
        /// Patterns named by SCN or scn, recorded whether or not inside a group.
        /// </summary>
        private PdfCosDictionary colorDisposed;
        /// <summary>
        /// Property lists of BDC operators met while the depth counter is positive.
        /// </summary>
        private PdfCosDictionary colorSet;

        /// <summary>
        /// Starts from a fresh default graphics state.
        /// </summary>
        internal OcgContentParser()
            : this(new PdfGraphicsState())
        {
        }

        /// <summary>
        /// Uses the given graphics state as the starting state of the inherited stack.
        /// </summary>
        internal OcgContentParser(PdfGraphicsState variableToken)
            : base(variableToken)
        {
            this.nextVersion = new PdfBlockStream();
            // The save context writes into the stream created just above, with a null security
            // handler, so serialized objects are not encrypted.
            this.sessionCollection = new PdfSaveContext(0, this.nextVersion, new PdfNullSecurityHandler(), false);
            // Depth zero: nothing is copied until a matching BDC is found.
            this.filterList = 0;
            firstUri = false;
            activeAddress = new PdfCosDictionary();
            reasonHeader = new PdfCosDictionary();
            generator = new PdfCosDictionary();
            parentValues = new PdfCosDictionary();
            lastWrapper = new PdfCosDictionary();
            colorDisposed = new PdfCosDictionary();
            colorSet = new PdfCosDictionary();
            captionInstance = new PdfCosDictionary();

            // Linking the category dictionaries into the root means that entries added to them
            // later appear under Resources with no further copying.
            this.captionInstance[PdfNames.XObject] = this.activeAddress;
            this.captionInstance[PdfNames.Font] = this.reasonHeader;
            this.captionInstance[PdfNames.ColorSpace] = this.generator;
            this.captionInstance[PdfNames.ExtGState] = this.parentValues;
            this.captionInstance[PdfNames.Shading] = this.lastWrapper;
            this.captionInstance[PdfNames.Pattern] = this.colorDisposed;
            this.captionInstance[PdfNames.Properties] = this.colorSet;
        }

        /// <summary>
        /// Must be set before parsing, because each /OC BDC compares its /Name with this value.
        /// </summary>
        internal string GroupName
        {
            get { return generatorLength; }
            set { generatorLength = value; }
        }

        internal PdfBlockStream Content
        {
            get { return this.nextVersion; }
            set { this.nextVersion = value; }
        }

        internal PdfCosDictionary Resources
        {
            get { return this.captionInstance; }
            set { this.captionInstance = value; }
        }

        /// <summary>
        /// Updates the graphics state for op and records any resource it names; then, if the depth
        /// counter is still positive, re-serializes the operator into nextVersion.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Get current graphics state.
            PdfGraphicsState currentGraphicsState = this.graphicsState.Peek();

            // Pushes a copy, so changes made after q leave the saved level unchanged.
            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                this.graphicsState.Push(new PdfGraphicsState(currentGraphicsState));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                // The peeked currentGraphicsState is stale after this pop, but nothing below uses
                // it for Q.
                this.graphicsState.Pop();
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                this.HandleConcatenateMatrix(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                this.HandleSetLineWidth(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                this.HandleSetLineCap(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                this.HandleSetLineJoin(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                // XObjects are recorded only while copying, since only then does the output refer
                // to them.
                if (filterList > 0)
                {
                    PdfCosName xObjectId = objectOperands[0] as PdfCosName;
                    PdfCosStream xObjectStream = this.FindXObjectInResources(this.context as PdfCosDictionary, xObjectId);

                    if (xObjectStream != null)
                    {
                        this.activeAddress[xObjectId] = xObjectStream;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                // The text matrix starts as a copy of the CTM; the flag lets BDC and EMC reopen or
                // close the text object in the output.
                this.firstUri = true;
                currentGraphicsState.Tm = new PdfMatrix(currentGraphicsState.CTM);
            }
            else if (op == PdfContentStreamOperatorType.EndText)
            {
                this.firstUri = false;
            }
            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                this.HandleSetTextRendering(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                this.HandleSetTextMatrix(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                this.HandleMoveStartNextTextLine(currentGraphicsState);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                this.HandleMoveTextPosition(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                this.HandleMoveTextPositionSetLeading(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                // Tf operands: the font resource name comes first among the object operands.
                PdfCosName fontDictName = objectOperands[0] as PdfCosName;
                PdfCosDictionary textFontDictionary = this.FindFontInResources(this.context as PdfCosDictionary, fontDictName);

                if (textFontDictionary != null)
                {
                    // Recorded whatever the depth, so that a font chosen before the group starts
                    // and re-emitted at entry still resolves.
                    this.reasonHeader[fontDictName] = textFontDictionary;
                }

                // Index 0 of doubleOperands holds the count of numbers, so the size is at index 1.
                currentGraphicsState.FontSize = doubleOperands[1];
                // Kept so that the text state can be rewritten with Tf when a group is entered.
                currentGraphicsState.FontDictionaryID = fontDictName.Value;
            }
            else if (op == PdfContentStreamOperatorType.SetGraphicsState)
            {
                PdfCosName extGStateDictName = objectOperands[0] as PdfCosName;
                PdfCosDictionary extGStateDictionary = this.FindExtGStateInResources(this.context as PdfCosDictionary, extGStateDictName);

                if (extGStateDictionary != null)
                {
                    this.parentValues[extGStateDictName] = extGStateDictionary;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                this.HandleSetStrokeColorSpace(currentGraphicsState, this.context as PdfCosDictionary, objectOperands[0] as PdfCosName);
                PdfCosName csName = objectOperands[0] as PdfCosName;
                currentGraphicsState.StrokeColorSpaceID = csName.Value;

                // The device colour spaces are not resource names, so only other names are looked
                // up.
                if (csName.Value != "/DeviceRGB" && csName.Value != "/DeviceCMYK" && csName.Value != "/DeviceGray")
                {
                    PdfCosObject cs = this.FindColorSpaceInResources(this.context as PdfCosDictionary, csName);

                    if (cs != null)
                    {
                        this.generator[csName] = cs;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                this.HandleSetFillColorSpace(currentGraphicsState, this.context as PdfCosDictionary, objectOperands[0] as PdfCosName);
                PdfCosName csName = objectOperands[0] as PdfCosName;
                currentGraphicsState.FillColorSpaceID = csName.Value;

                if (csName.Value != "/DeviceRGB" && csName.Value != "/DeviceCMYK" && csName.Value != "/DeviceGray")
                {
                    PdfCosObject cs = this.FindColorSpaceInResources(this.context as PdfCosDictionary, csName);

                    if (cs != null)
                    {
                        this.generator[csName] = cs;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetShading)
            {
                if (filterList > 0)
                {
                    PdfCosName shadingId = objectOperands[0] as PdfCosName;
                    PdfCosDictionary shadingDictionary = this.FindShadingInResources(this.context as PdfCosDictionary, shadingId);

                    if (shadingDictionary != null)
                    {
                        this.lastWrapper[shadingId] = shadingDictionary;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // The inline image dictionary is parsed from the tokens gathered between BI and
                // ID.
                PdfCosDictionary dict = this.streamParser.ParseDictionary(this.workBuffer, 0L, 0);

                // The inline image is written as raw bytes here, which is why the generic operator
                // writing at the end skips BeginImage.
                if (filterList > 0)
                {
                    // write inline image
                    PdfTokenWriter.Write(this.nextVersion, "\nBI\n");
                    dict.WriteEntries(this.sessionCollection, 0L);
                    PdfTokenWriter.Write(this.nextVersion, "\nID");
                }

                // next byte must be whitespace
                int b = this.streamParser.InputStream.ReadByte();

                // The separator byte after ID is copied verbatim.
                if (filterList > 0)
                {
                    this.nextVersion.WriteByte((byte)b);
                }

                // A CR LF pair after ID counts as a single separator, so the LF is consumed and
                // copied as well.
                if (b == '\r')
                {
                    if (this.streamParser.InputStream.Peek() == '\n')
                    {
                        b = this.streamParser.InputStream.ReadByte();

                        if (filterList > 0)
                        {
                            this.nextVersion.WriteByte((byte)b);
                        }
                    }
                }

                // Stays zero for filtered images or unrecognized layouts; the end of the data is
                // then found by scanning for EI.
                long totalBytes = 0;
                int w = dict.GetKeyValueAsInt(PdfNames.W, 0);
                int h = dict.GetKeyValueAsInt(PdfNames.H, 0);
                int bpc = dict.GetKeyValueAsInt("/BPC", 0);
                string cs = dict.GetKeyValueAsString("/CS", "/Mask");

                // A byte count is worked out only for unfiltered images with positive width and
                // height and a non-zero bits-per-component.
                if (w > 0 && h > 0 && bpc != 0 && dict["/F"] == null && dict["/Filter"] == null)
                {
                    if (bpc == 8)
                    {
                        // With 8 bits per component, each pixel takes one byte per channel, e.g.
                        // /W 4 /H 2 /CS /RGB gives 4*2*3 = 24 bytes.
                        switch (cs)
                        {
                            case "/RGB":

                                totalBytes = (long)w * h * 3;
                                break;

                            case "/CMYK":

                                totalBytes = (long)w * h * 4;
                                break;

                            case "/Gray":

                                totalBytes = (long)w * h;
                                break;
                        }
                    }

                    // With 1 bit per component, rows are padded to whole bytes; cs defaults to
                    // /Mask when /CS is absent.
                    if (bpc == 1)
                    {
                        if (cs == "/Gray" || cs == "/Mask")
                        {
                            // E.g. /W 10 /H 3 gives ((10+7)/8)*3 = 2*3 = 6 bytes.
                            totalBytes = (((long)w + 7) / 8) * h;
                        }
                    }
                }

                if (totalBytes > 0)
                {
                    // The read buffer holds at most 4096 bytes, so large images are copied in
                    // chunks.
                    byte[] data = new byte[(int)Math.Min(totalBytes, 4096L)];
                    long remaining = totalBytes;

                    while (remaining > 0)
                    {
                        int read = this.streamParser.InputStream.Read(data, 0, (int)Math.Min(remaining, (long)data.Length));

                        // The loop stops early if the stream ends before the expected byte count.
                        if (read <= 0)
                        {
                            break;
                        }

                        // The image bytes are copied only while inside a group; otherwise they are
                        // just consumed.
                        if (filterList > 0)
                        {
                            this.nextVersion.Write(data, 0, read);
                        }

                        remaining -= read;
                    }
                }
                else
                {
                    // skip to next EI
                    b = this.streamParser.InputStream.ReadByte();

                    // Without a known length, one more byte is taken to start the EI scan.
                    if (filterList > 0)
                    {
                        this.nextVersion.WriteByte((byte)b);
                    }
                }

                // Holds the byte before the current one and is checked when an E-I pair is found;
                // it starts at 0 for the first byte.
                int lastByte = 0;

                while (b != -1)
                {
                    // On E, the next byte is read and copied at once, so that the check below can
                    // see whether it is I.
                    if (b == 'E')
                    {
                        b = this.streamParser.InputStream.ReadByte();

                        if (filterList > 0)
                        {
                            this.nextVersion.WriteByte((byte)b);
                        }

                        if (b == 'I')
                        {
                            // EI ends the image only when whitespace follows it and whitespace,
                            // '>' or '~' comes before the E, so a bare E-I pair inside image data
                            // does not end it.
                            if (PdfSyntaxHelper.IsWhiteSpace(this.streamParser.InputStream.Peek()))
                            {
                                if (PdfSyntaxHelper.IsWhiteSpace(lastByte) || (lastByte == '>') || (lastByte == '~'))
                                {
                                    if (filterList > 0)
                                    {
                                        // The whitespace after EI is left unread, so a newline is
                                        // written instead to separate EI from the next copied
                                        // operator.
                                        this.nextVersion.WriteByte((byte)'\n');
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    // Every byte read during the scan, including any -1 at the end of the stream,
                    // is copied while inside a group.
                    lastByte = b;
                    b = this.streamParser.InputStream.ReadByte();

                    if (filterList > 0)
                    {
                        this.nextVersion.WriteByte((byte)b);
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColor)
            {
                this.HandleSetStrokeColor(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                this.HandleSetStrokeColor(currentGraphicsState, doubleOperands);

                // A name operand on SCN selects a pattern; it is recorded, and the state keeps its
                // name for CloseWindow.
                if (objectOperands.Count > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosDictionary pattern = this.FindPatternInResources(this.context as PdfCosDictionary, name);

                    if (pattern != null)
                    {
                        this.colorDisposed[name] = pattern;
                    }

                    // Used by CloseWindow to re-emit the pattern when a group is entered.
                    currentGraphicsState.StrokePatternColorID = name.Value;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetFillColor)
            {
                this.HandleSetFillColor(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorN)
            {
                this.HandleSetFillColor(currentGraphicsState, doubleOperands);

                if (objectOperands.Count > 0)
                {
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    // Fill patterns go into the same Pattern dictionary as stroke patterns.
                    PdfCosDictionary pattern = this.FindPatternInResources(this.context as PdfCosDictionary, name);

                    if (pattern != null)
                    {
                        this.colorDisposed[name] = pattern;
                    }

                    currentGraphicsState.FillPatternColorID = name.Value;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                this.HandleSetRgbStroke(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                this.HandleSetRgbFill(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                this.HandleSetCmykStroke(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                this.HandleSetCmykFill(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                this.HandleSetGrayStroke(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                this.HandleSetGrayFill(currentGraphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // A BDC nested inside a group that is already being copied always deepens the
                // counter, whatever its tag.
                bool addMarkedContentToStream = this.filterList > 0;
                PdfCosDictionary propsDict = null;
                PdfCosName mcNameWork = objectOperands[0] as PdfCosName;
                PdfCosName propsNameWork = objectOperands[1] as PdfCosName;

                if (propsNameWork != null)
                {
                    // The property list is resolved only when the second operand is a name; an
                    // inline dictionary operand leaves propsDict null.
                    propsDict = this.FindPropertyInResources(this.context as PdfCosDictionary, propsNameWork);
                }

                // Only an /OC tag whose resolved property list has the wanted /Name starts or
                // continues copying.
                if (mcNameWork.Value == "/OC" && propsDict != null)
                {
                    string ocgName = propsDict.GetKeyValueAsString("/Name", string.Empty);

                    if (ocgName == this.generatorLength)
                    {
                        addMarkedContentToStream = true;

                        // Entering from depth zero: the output so far holds nothing, so the full
                        // graphics state must be rebuilt before the group's own operators.
                        if (this.filterList == 0)
                        {
                            // first level OCG start,
                            // need to reset graphics state to beginning
                            PdfTokenWriter.Write(this.nextVersion, "\n");
                            // Taken before popping, because the pop loop empties the stack.
                            int graphicsStateStepCounter = this.graphicsState.Count;
                            List<PdfGraphicsState> tempGState = new List<PdfGraphicsState>();

                            // Insert(0, ...) turns the popped order around, so tempGState[0] is
                            // the bottom level and the last entry is the current state.
                            while (this.graphicsState.Count > 0)
                            {
                                tempGState.Insert(0, this.graphicsState.Pop());
                            }

                            // Each level below the current one is written and then saved with q;
                            // e.g. a depth of 3 writes two states, each followed by q, and the
                            // current state is written after.
                            for (int i = 0; i < graphicsStateStepCounter - 1; i++)
                            {
                                this.CloseWindow(this.nextVersion, tempGState[i]);
                                PdfTokenWriter.Write(this.nextVersion, "q\n");
                            }

                            // The same objects are pushed back in bottom-to-top order, so the
                            // stack is exactly as it was.
                            for (int i = 0; i < tempGState.Count; i++)
                            {
                                this.graphicsState.Push(tempGState[i]);
                            }

                            // write current graphics state

                            CloseWindow(this.nextVersion, currentGraphicsState);

                            // If the group starts inside BT/ET, a text object is reopened with the
                            // current font, rendering mode and text matrix, so the copied text
                            // operators stay valid.
                            if (this.firstUri)
                            {
                                PdfTokenWriter.Write(this.nextVersion, "BT\n");

                                if (!string.IsNullOrEmpty(currentGraphicsState.FontDictionaryID))
                                {
                                    PdfTokenWriter.Write(this.nextVersion, currentGraphicsState.FontDictionaryID + " ");
                                    PdfTokenWriter.WriteNumbers((Stream)this.nextVersion, new double[] { currentGraphicsState.FontSize });
                                    PdfTokenWriter.Write(this.nextVersion, "Tf\n");
                                }

                                PdfTokenWriter.WriteIntegers(this.nextVersion, new long[] { (int)currentGraphicsState.TextRenderingMode });
                                PdfTokenWriter.Write(this.nextVersion, "Tr\n");

                                PdfTokenWriter.WriteNumbers((Stream)this.nextVersion, new double[] {
                                    currentGraphicsState.Tm.M11,
                                    currentGraphicsState.Tm.M12,
                                    currentGraphicsState.Tm.M21,
                                    currentGraphicsState.Tm.M22,
                                    currentGraphicsState.Tm.TX,
                                    currentGraphicsState.Tm.TY });

                                PdfTokenWriter.Write(this.nextVersion, "Tm\n");
                            }
                        }
                    }
                }

                // Incremented after any state rebuilding, so the BDC itself is written by the
                // generic code below, after the rebuilt state.
                if (addMarkedContentToStream)
                {
                    this.filterList++;
                }

                // The property list is recorded only when the BDC lies inside copied content,
                // including the BDC that starts the group.
                if (this.filterList > 0 && propsDict != null)
                {
                    this.colorSet[propsNameWork] = propsDict;
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                // A BMC is counted only while copying, so that its EMC brings the counter back to
                // the same level.
                if (this.filterList > 0)
                {
                    this.filterList++;
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                // Depth 1 means this EMC closes the outermost matching group.
                if (this.filterList == 1)
                {
                    if (this.firstUri)
                    {
                        // end potentially opened text
                        PdfTokenWriter.Write(this.nextVersion, "ET\n");
                    }

                    // Written here because the counter drops to zero just below, so the generic
                    // writing would leave this EMC out.
                    PdfTokenWriter.Write(this.nextVersion, "\nEMC\n");

                    // Writes Count-1 Q operators, matching the q operators written at entry when
                    // the stack depth is the same as it was then.
                    for (int i = 0; i < this.graphicsState.Count - 1; i++)
                    {
                        PdfTokenWriter.Write(this.nextVersion, "Q\n");
                    }
                }

                // Outside any group the counter stays at zero.
                if (this.filterList > 0)
                {
                    this.filterList--;
                }
            }

            // write operator if inside OCG
            if (this.filterList > 0 && op != PdfContentStreamOperatorType.BeginImage)
            {
                // For SCN and scn the colour components come before the pattern name, as in "0.5
                // /P0 scn".
                if (op == PdfContentStreamOperatorType.SetStrokeColorN || op == PdfContentStreamOperatorType.SetFillColorN)
                {
                    if (doubleOperands[0] > 0)
                    {
                        // doubleOperands[0] holds how many numbers follow, starting at index 1.
                        PdfTokenWriter.WriteNumbers((Stream)this.nextVersion, doubleOperands, 1, (int)doubleOperands[0]);
                    }

                    for (int i = 0; i < objectOperands.Count; i++)
                    {
                        objectOperands[i].Save(this.sessionCollection, 0L);
                        this.nextVersion.WriteByte((byte)' ');
                    }
                }
                else
                {
                    // For other operators the name operands come first, as in "/F1 12 Tf" or "/GS0
                    // gs".
                    for (int i = 0; i < objectOperands.Count; i++)
                    {
                        objectOperands[i].Save(this.sessionCollection, 0L);
                        this.nextVersion.WriteByte((byte)' ');
                    }

                    if (doubleOperands[0] > 0)
                    {
                        PdfTokenWriter.WriteNumbers((Stream)this.nextVersion, doubleOperands, 1, (int)doubleOperands[0]);
                    }
                }

                // The string GenerateBitmap returns for op is written as the operator keyword,
                // followed by a newline.
                string operatorKeyword = PdfContentStreamOperator.GenerateBitmap(op);
                PdfTokenWriter.Write(this.nextVersion, operatorKeyword + "\n");
            }
        }

        /// <summary>
        /// Writes one graphics state as explicit operators: cm with the recorded CTM, the line
        /// settings, the stroke and fill colour spaces and colours, the dash pattern, then the text
        /// state inside a BT/ET pair.
        /// </summary>
        private void CloseWindow(Stream stream, PdfGraphicsState rootSession)
        {
            // restore CTM
            ContentStreamWriter.ConcatenateMatrix(stream, rootSession.CTM.M11, rootSession.CTM.M12, rootSession.CTM.M21, rootSession.CTM.M22,
                rootSession.CTM.TX, rootSession.CTM.TY);

            ContentStreamWriter.SetLineCap(stream, (int)rootSession.LineCap);
            ContentStreamWriter.SetLineJoin(stream, (int)rootSession.LineJoin);
            ContentStreamWriter.SetLineWidth(stream, rootSession.LineWidth);
            ContentStreamWriter.SetMiterLimit(stream, rootSession.MiterLimit);

            // restore stroke colorspace and color
            ContentStreamWriter.SetStrokeColorSpace(stream, rootSession.StrokeColorSpaceID);

            // A pattern colour space, recognized by its name or by its resolved type, needs the
            // stored pattern name written along with the components.
            if (rootSession.StrokeColorSpaceID == "/Pattern" ||
                (rootSession.StrokeColorSpace != null && rootSession.StrokeColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                ContentStreamWriter.SetStrokeColorWithPattern(stream, rootSession.StrokeColorSpace, rootSession.StrokePatternColorID,
                    rootSession.StrokeColor, 0, rootSession.StrokeColor.Length);
            }
            else
            {
                ContentStreamWriter.SetStrokeColor(stream, rootSession.StrokeColorSpace, rootSession.StrokeColor, 0, rootSession.StrokeColor.Length);
            }

            // restore fill colorspace and color
            ContentStreamWriter.SetFillColorSpace(stream, rootSession.FillColorSpaceID);
            // The fill colour follows the same pattern-or-plain choice as the stroke colour.
            if (rootSession.FillColorSpaceID == "/Pattern" ||
                    (rootSession.FillColorSpace != null && rootSession.FillColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                ContentStreamWriter.SetFillColorWithPattern(stream, rootSession.FillColorSpace, rootSession.FillPatternColorID, rootSession.FillColor, 0, rootSession.FillColor.Length);
            }
            else
            {
                ContentStreamWriter.SetFillColor(stream, rootSession.FillColorSpace, rootSession.FillColor, 0, rootSession.FillColor.Length);
            }

            // restore line dash settings
            ContentStreamWriter.SetDashPattern(stream, rootSession.DashPattern, rootSession.DashPhase);

            // restore text settings

            PdfTokenWriter.Write(stream, "BT\n");

            // Tf is written only when a font has been selected; an empty ID leaves it out.
            if (!string.IsNullOrEmpty(rootSession.FontDictionaryID))
            {
                PdfTokenWriter.Write(stream, rootSession.FontDictionaryID + " ");
                PdfTokenWriter.WriteNumbers(stream, new double[] { rootSession.FontSize });
                PdfTokenWriter.Write(stream, "Tf\n");
            }

            // The text rendering mode is written as an integer operand of Tr.
            PdfTokenWriter.WriteIntegers(stream, new long[] { (int)rootSession.TextRenderingMode });
            PdfTokenWriter.Write(stream, "Tr\n");

            PdfTokenWriter.WriteNumbers(stream, new double[] {
                rootSession.Tm.M11,
                rootSession.Tm.M12,
                rootSession.Tm.M21,
                rootSession.Tm.M22,
                rootSession.Tm.TX,
                rootSession.Tm.TY });

            // The text matrix is written inside this BT, and the ET that follows closes the text
            // object again.
            PdfTokenWriter.Write(stream, "Tm\n");

            PdfTokenWriter.Write(stream, "ET\n");
        }
    }
}
