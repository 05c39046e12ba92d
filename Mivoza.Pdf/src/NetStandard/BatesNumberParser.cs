/*
 * Parses content streams for the Bates-number marked content written by PdfBatesNumber. RemoveMode
 * decides what happens to each operator. In collect mode, the /Contents of each property list with
 * Subtype /BatesN is added to BatesNumbers, form XObjects are parsed by nested parsers, and inline
 * image data is skipped. In remove mode, the raw bytes of each operator are copied to
 * OutputStream, except for the Bates block and everything nested in it. Callers set Context,
 * RemoveMode and, for removal, OutputStream before ParseContent, and can reuse one parser across
 * several streams.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.NetStandard
{
    internal class BatesNumberParser : PdfContentParser
    {
        internal BatesNumberParser()
        {
            _batesNumbers = new List<string>();
            _outputStream=new PdfBlockStream();
            _copyBuffer=new byte[16384];
            _markedContentDepth=0;
            _batesStartIndex=-1;
        }

        #region Private Fields
        /// <summary>
        /// False selects collect mode, true selects remove mode; HandleOperator checks it for every
        /// operator.
        /// </summary>
        private bool _removeMode;

        /// <summary>
        /// Operator bytes are copied through this buffer in chunks of at most 16384 bytes.
        /// </summary>
        private byte[] _copyBuffer;

        private PdfBlockStream _outputStream;

        /// <summary>
        /// Counts open marked-content levels inside a Bates block. It is zero outside any Bates
        /// block.
        /// </summary>
        private int _markedContentDepth;

        /// <summary>
        /// Holds -1 when no Bates block is open, and the start offset of the block's opening
        /// operator while one is. Only its sign is checked.
        /// </summary>
        private long _batesStartIndex;

        private List<string> _batesNumbers;
        #endregion

        #region Internal Propertys

        internal bool RemoveMode
        {
            get
            {
                return _removeMode;
            }

            set
            {
                _removeMode = value;
            }
        }

        internal PdfBlockStream OutputStream
        {
            get
            {
                return _outputStream;
            }
            set
            {
                _outputStream = value;
            }
        }
        internal List<string> BatesNumbers
        {
            get
            {
                return _batesNumbers;
            }
        }
        #endregion

        #region PdfContentParser
        /// <summary>
        /// Every operator the base parser reports is routed to filtering or collecting, depending
        /// on RemoveMode.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if(RemoveMode)
            {
                FilterBatesNumbers(op, doubleOperands, objectOperands);
            }
            else
            {
                CollectBatesNumbers(op, doubleOperands, objectOperands);
            }
        }
        #endregion

        #region Private Methods
        internal void CollectBatesNumbers(PdfContentStreamOperatorType operatorType, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (operatorType == PdfContentStreamOperatorType.DisplayXObject)
            {

                // The first operand is taken as the XObject's name, which is looked up in the
                // resources of the current context.
                PdfCosName xObjectName = objectOperands[0] as PdfCosName;
                PdfCosStream xObject = FindXObjectInResources(context as PdfCosDictionary, xObjectName);
                if (xObject != null)
                {
                    if (xObject.GetKeyValueAsString("/Subtype", "") == "/Form")
                    {
                        BatesNumberParser formParser = new BatesNumberParser();
                        // /Parent is set to the current context only while the nested parser runs,
                        // and is cleared afterwards. The numbers found in the form are appended
                        // after those already collected.
                        xObject[PdfNames.Parent] = context as PdfCosDictionary;
                        formParser.Context = xObject;
                        formParser.RemoveMode = RemoveMode;
                        formParser.ParseContent(xObject.DecodedStream, false, true);
                        xObject[PdfNames.Parent] = null;
                        for (int i = 0; i < formParser.BatesNumbers.Count; i++)
                        {
                            _batesNumbers.Add(formParser.BatesNumbers[i]);
                        }
                    }
                }
            }
            else if (operatorType == PdfContentStreamOperatorType.BeginImage)
            {

                // Skips the inline image's data so its bytes are not parsed as operators. A fixed
                // two-byte pair right after the dictionary is consumed as one separator. Bytes are
                // then read until a two-byte end marker is found that is followed by whitespace
                // and preceded by whitespace or one of two delimiter bytes. The stream ends up
                // just after the marker, or at the end if none is found.
                PdfCosDictionary inlineImageDictionary = streamParser.ParseDictionary(workBuffer, 0, 0);
                int currentByte = streamParser.InputStream.ReadByte();
                if (currentByte == 13 && streamParser.InputStream.Peek() == 10)
                {
                    currentByte = streamParser.InputStream.ReadByte();
                }

                int previousByte = 0;
                while (currentByte != -1)
                {
                    if (currentByte == 69)
                    {
                        currentByte = streamParser.InputStream.ReadByte();
                        if (currentByte == 73)
                        {
                            if (PdfSyntaxHelper.IsWhiteSpace(streamParser.InputStream.Peek()))
                            {
                                if (PdfSyntaxHelper.IsWhiteSpace(previousByte) || previousByte == 62 || previousByte == 126)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    previousByte = currentByte;
                    currentByte = streamParser.InputStream.ReadByte();
                }
            }
            else if (operatorType == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // The property list is the second operand, after the tag. A property list given by
                // name is not a dictionary, so it is ignored.
                if (objectOperands.Count > 1)
                {
                    PdfCosDictionary properties = objectOperands[1] as PdfCosDictionary;
                    if (properties != null && properties.GetKeyValueAsString("/Subtype", "") == "/BatesN")
                    {
                        string batesNumber = properties.GetKeyValueAsString("/Contents", "");
                        // A /BatesN block with empty or missing /Contents adds nothing to the
                        // list.
                        if (batesNumber != "")
                        {
                            _batesNumbers.Add(batesNumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Operators are copied one at a time as raw bytes taken from the input, so everything
        /// outside Bates blocks is kept byte for byte.
        /// </summary>
        internal void FilterBatesNumbers(PdfContentStreamOperatorType operatorType, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {

            // The length is taken before the base handler runs and the input is repositioned, so
            // the copy covers exactly this operator's bytes.
            long operatorLength = operatorEndIndex - operatorStartIndex;
            if (operatorType == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // Any begin operator inside an open Bates block deepens the nesting, so its
                // matching end does not close the Bates block early.
                if (_markedContentDepth > 0)
                {
                    _markedContentDepth++;
                }
                else if (objectOperands.Count > 1)
                {
                    PdfCosDictionary properties = objectOperands[1] as PdfCosDictionary;
                    if (properties != null)
                    {
                        if (properties.GetKeyValueAsString("/Subtype", "") == "/BatesN")
                        {
                            _markedContentDepth++;
                            // The Bates block's own opening operator is not copied, because the
                            // depth is already 1 when the copy check below runs.
                            _batesStartIndex = operatorStartIndex;
                        }
                    }
                }
            }
            else if (operatorType == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                if (_markedContentDepth > 0)
                {
                    _markedContentDepth++;
                }
            }
            else if (operatorType == PdfContentStreamOperatorType.EndMarkedContent)
            {
                // An end operator outside any Bates block leaves the depth at zero and is copied
                // unchanged.
                if (_markedContentDepth > 0)
                {
                    _markedContentDepth--;
                }
            }

            // Example: in "q BDC(/BatesN) BT … ET EMC Q", q and Q are copied. The depth goes 1 at
            // BDC and 0 at EMC, and that EMC is dropped because _batesStartIndex is still set, so
            // nothing from BDC through EMC reaches the output.
            if (_markedContentDepth == 0)
            {
                if (operatorType != PdfContentStreamOperatorType.EndMarkedContent || (operatorType == PdfContentStreamOperatorType.EndMarkedContent && _batesStartIndex < 0))
                {
                    base.HandleOperator(operatorType, doubleOperands, objectOperands);
                    // The input is moved back to the operator's start, and its bytes are read
                    // again into the output.
                    streamParser.InputStream.Position = operatorStartIndex;
                    while (operatorLength > 0)
                    {
                        int bytesRead = (int)Math.Min(operatorLength, _copyBuffer.Length);
                        bytesRead = streamParser.InputStream.Read(_copyBuffer, 0, bytesRead);
                        _outputStream.Write(_copyBuffer, 0, bytesRead);
                        operatorLength -= bytesRead;
                    }
                }
                // Once the block's closing operator has been dropped, the flag is reset so that
                // later end operators are copied again.
                if (operatorType == PdfContentStreamOperatorType.EndMarkedContent && _batesStartIndex >= 0)
                {
                    _batesStartIndex = -1;
                }
            }
        }
        #endregion
    }
}
