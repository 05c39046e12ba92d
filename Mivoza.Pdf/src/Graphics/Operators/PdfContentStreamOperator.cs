/*
 * Serves as the base for every content-stream operator. It stores the operator kind and the
 * container the operator belongs to, maps each kind to its token text through a static table, and
 * writes that token as the last part of an operator. Subclasses hold their operands and override
 * Write to emit them first, then call the base Write for the token. Static helpers turn a token
 * back into a kind by packing its characters or bytes into one integer, and look up the token text
 * for a kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfContentStreamOperator
    {
        #region Private fields

        /// <summary>
        /// Filled once by the static constructor and only read afterwards. Keys are kinds; values
        /// are the exact token text.
        /// </summary>
        static Dictionary<PdfContentStreamOperatorType, string> _opCodes;

        /// <summary>
        /// The container this operator belongs to. Only the library sets it; the form XObject
        /// operator reads it to find resources.
        /// </summary>
        PdfContentStreamContainer _context;
        PdfContentStreamOperatorType _type;

        #endregion 

        /// <summary>
        /// Any kind may be passed; the table is consulted only when the token is read or written.
        /// </summary>
        public PdfContentStreamOperator(PdfContentStreamOperatorType type)
        {
            _type = type;
        }

        static PdfContentStreamOperator()
        {
            _opCodes = new Dictionary<PdfContentStreamOperatorType,string>();

            // Every type used by a subclass or parser needs an entry here. A missing entry makes
            // OpCode, Write and GenerateBitmap throw KeyNotFoundException.
            _opCodes[PdfContentStreamOperatorType.CloseFillNonZeroStroke] = "b";
            _opCodes[PdfContentStreamOperatorType.FillNonZeroStroke] = "B";
            _opCodes[PdfContentStreamOperatorType.CloseFillEvenOddStroke] = "b*";
            _opCodes[PdfContentStreamOperatorType.FillEvenOddStroke] = "B*";
            _opCodes[PdfContentStreamOperatorType.BeginMarkedContentPropertyList] = "BDC";
            _opCodes[PdfContentStreamOperatorType.BeginImage] = "BI";
            _opCodes[PdfContentStreamOperatorType.BeginMarkedContent] = "BMC";
            _opCodes[PdfContentStreamOperatorType.BeginText] = "BT";
            _opCodes[PdfContentStreamOperatorType.BeginCompatibilitySection] = "BX";
            _opCodes[PdfContentStreamOperatorType.CCurveTo] = "c";
            _opCodes[PdfContentStreamOperatorType.ConcatenateMatrix] = "cm";
            _opCodes[PdfContentStreamOperatorType.SetFillColorSpace] = "cs";
            _opCodes[PdfContentStreamOperatorType.SetStrokeColorSpace] = "CS";
            _opCodes[PdfContentStreamOperatorType.SetLineDashPattern] = "d";
            _opCodes[PdfContentStreamOperatorType.SetType3GlyphWidth] = "d0";
            _opCodes[PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox] = "d1";
            _opCodes[PdfContentStreamOperatorType.DisplayXObject] = "Do";
            _opCodes[PdfContentStreamOperatorType.DefineMarkedContentPropertyList] = "DP";
            _opCodes[PdfContentStreamOperatorType.EndImage] = "EI";
            _opCodes[PdfContentStreamOperatorType.EndMarkedContent] = "EMC";
            _opCodes[PdfContentStreamOperatorType.EndText] = "ET";
            _opCodes[PdfContentStreamOperatorType.EndCompatibilitySection] = "EX";
            _opCodes[PdfContentStreamOperatorType.FillNonZero] = "f";
            // F and f are separate kinds, so each one writes back the token it was given.
            _opCodes[PdfContentStreamOperatorType.FillNonZero2] = "F";
            _opCodes[PdfContentStreamOperatorType.FillOddEven] = "f*";
            _opCodes[PdfContentStreamOperatorType.SetGrayFill] = "g";
            _opCodes[PdfContentStreamOperatorType.SetGrayStroke] = "G";
            _opCodes[PdfContentStreamOperatorType.SetGraphicsState] = "gs";
            _opCodes[PdfContentStreamOperatorType.CloseSubpath] = "h";
            _opCodes[PdfContentStreamOperatorType.SetFlatnessTolerance] = "i";
            _opCodes[PdfContentStreamOperatorType.BeginImageData] = "ID";
            _opCodes[PdfContentStreamOperatorType.SetLineJoin] = "j";
            _opCodes[PdfContentStreamOperatorType.SetLineCap] = "J";
            _opCodes[PdfContentStreamOperatorType.SetCmykFill] = "k";
            _opCodes[PdfContentStreamOperatorType.SetCmykStroke] = "K";
            _opCodes[PdfContentStreamOperatorType.LineTo] = "l";
            _opCodes[PdfContentStreamOperatorType.MoveTo] = "m";
            _opCodes[PdfContentStreamOperatorType.SetMiterLimit] = "M";
            _opCodes[PdfContentStreamOperatorType.DefineMarkedContent] = "MP";
            _opCodes[PdfContentStreamOperatorType.EndPath] = "n";
            _opCodes[PdfContentStreamOperatorType.SaveGraphicsState] = "q";
            _opCodes[PdfContentStreamOperatorType.RestoreGraphicsState] = "Q";
            _opCodes[PdfContentStreamOperatorType.Rectangle] = "re";
            _opCodes[PdfContentStreamOperatorType.SetRgbFill] = "rg";
            _opCodes[PdfContentStreamOperatorType.SetRgbStroke] = "RG";
            _opCodes[PdfContentStreamOperatorType.SetRenderingIntent] = "ri";
            _opCodes[PdfContentStreamOperatorType.CloseStroke] = "s";
            _opCodes[PdfContentStreamOperatorType.Stroke] = "S";
            _opCodes[PdfContentStreamOperatorType.SetFillColor] = "sc";
            _opCodes[PdfContentStreamOperatorType.SetStrokeColor] = "SC";
            _opCodes[PdfContentStreamOperatorType.SetFillColorN] = "scn";
            _opCodes[PdfContentStreamOperatorType.SetStrokeColorN] = "SCN";
            _opCodes[PdfContentStreamOperatorType.SetShading] = "sh";
            _opCodes[PdfContentStreamOperatorType.MoveStartNextTextLine] = "T*";
            _opCodes[PdfContentStreamOperatorType.SetCharacterSpacing] = "Tc";
            _opCodes[PdfContentStreamOperatorType.MoveTextPosition] = "Td";
            _opCodes[PdfContentStreamOperatorType.MoveTextPositionSetLeading] = "TD";
            _opCodes[PdfContentStreamOperatorType.SetTextFontAndSize] = "Tf";
            _opCodes[PdfContentStreamOperatorType.ShowText] = "Tj";
            _opCodes[PdfContentStreamOperatorType.ShowText2] = "TJ";
            _opCodes[PdfContentStreamOperatorType.SetTextLeading] = "TL";
            _opCodes[PdfContentStreamOperatorType.SetTextMatrix] = "Tm";
            _opCodes[PdfContentStreamOperatorType.SetTextRendering] = "Tr";
            _opCodes[PdfContentStreamOperatorType.SetTextRise] = "Ts";
            _opCodes[PdfContentStreamOperatorType.SetWordSpacing] = "Tw";
            _opCodes[PdfContentStreamOperatorType.SetTextHorizontalScaling] = "Tz";
            _opCodes[PdfContentStreamOperatorType.VCurveTo] = "v";
            _opCodes[PdfContentStreamOperatorType.SetLineWidth] = "w";
            _opCodes[PdfContentStreamOperatorType.SetClipNonZero] = "W";
            _opCodes[PdfContentStreamOperatorType.SetClipEvenOdd] = "W*";
            _opCodes[PdfContentStreamOperatorType.YCurveTo] = "y";
            // These are the single-quote and double-quote text operators; the double quote is
            // escaped inside the C# literal.
            _opCodes[PdfContentStreamOperatorType.ShowText3] = "'";
            _opCodes[PdfContentStreamOperatorType.ShowText4] = "\"";
        }

        #region Properties

        public PdfContentStreamContainer Context
        {
            get { return _context; }
            internal set { _context = value; }
        }

        public PdfContentStreamOperatorType Type
        {
            get { return _type; }
            // Changing Type changes the token that OpCode and Write produce, while a subclass
            // still writes its own operands.
            set { _type = value; }
        }

        public string OpCode
        {
            get
            {
                return _opCodes[_type];
            }
        }

        #endregion

        internal virtual void Write(Stream stream)
        {
            // Writes only the token text. Subclasses call this after their operands, so the token
            // comes last.
            PdfTokenWriter.Write(stream, _opCodes[_type]);
        }

        /// <summary>
        /// Packs the token's characters big-endian into one integer, with the last character in the
        /// lowest byte. For BT, 'B' is 66 and 'T' is 84, giving 66*256 + 84 = 16980. The integer is
        /// cast directly, so it matches a kind only where the enum defines that packed value. An
        /// empty string gives 0.
        /// </summary>
        internal static PdfContentStreamOperatorType ExitForm(string opCode)
        {
            int op = 0;
            int multiplier = 1;

            for (int i = opCode.Length - 1; i >= 0; --i)
            {
                op += opCode[i] * multiplier;
                multiplier *= 256;
            }

            return (PdfContentStreamOperatorType)op;
        }

        /// <summary>
        /// Returns the token text for a kind from the same table that OpCode uses.
        /// </summary>
        internal static string GenerateBitmap(PdfContentStreamOperatorType type)
        {
            return _opCodes[type];
        }

        /// <summary>
        /// Uses the same packing as ExitForm, but over the first length bytes of a buffer, so a
        /// token read as bytes needs no string. For cm, this gives 99*256 + 109 = 25453. Bytes past
        /// length are ignored, and a length beyond the buffer throws IndexOutOfRangeException.
        /// </summary>
        internal static PdfContentStreamOperatorType SplitOptions(byte[] buffer, int length)
        {
            int op = 0;
            int multiplier = 1;

            for (int i = length - 1; i >= 0; --i)
            {
                // Bytes are unsigned, so each one adds 0 to 255 at its position.
                op += buffer[i] * multiplier;
                multiplier *= 256;
            }

            return (PdfContentStreamOperatorType)op;
        }
    }
}
