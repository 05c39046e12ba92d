/*
 * Holds what a Type 3 font supplies in place of outlines: a font matrix, a bounding box that
 * defaults to the unit square, and decoded CharProcs content streams keyed by character code.
 * ExitConfig fills that map from the inherited glyphNames array and a CharProcs dictionary. After
 * that, RebuildRegistry returns the stream for a code, or null. Codes map to glyph ids unchanged,
 * except 0xF000, which becomes 0.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Glyph map for Type 3 fonts, whose glyphs are content streams looked up by code through the
    /// CharProcs dictionary. It uses no glyph programs or names: LoadGlyph returns null and
    /// GetGlyphIdByName returns -1.
    /// </summary>
    internal class Type3FontProgram : FontProgram
    {
        internal Type3FontProgram()
        {
            kind = FontProgramKind.generatorAvailable;

            fontMatrix = new PdfMatrix();

            fontBoundingBox = new double[] { 0, 0, 1, 1 };

            charProcStreams = new Dictionary<int, PdfStream>();

            // A one-element array whose single entry stays null.
            encodingTables = new OtfEncodingRecordTable[1];
        }

        internal PdfMatrix JoinEditor
        {
            get
            {
                return fontMatrix;
            }
            set
            {
                fontMatrix = value;
            }
        }

        internal double[] HideStub
        {
            get
            {
                return fontBoundingBox;
            }
            set
            {
                fontBoundingBox = value;
            }
        }

        internal override OtfEncodingRecordTable[] EncodingRecords
        {
            get
            {
                return encodingTables;
            }
        }

        /// <summary>
        /// Returns null for any code that ExitConfig did not fill.
        /// </summary>
        internal PdfStream RebuildRegistry(int code)
        {
            PdfStream stream = null;

            if (charProcStreams.ContainsKey(code))
            {
                stream = charProcStreams[code];
            }

            return stream;
        }

        internal override int MapCodeToGlyphId(int code)
        {
            // 0xF000 is folded to 0, and every other code, such as 65, is its own glyph id.
            if (code == 0xF000)
            {
                code = 0;
            }

            return code;
        }

        protected override GlyphDefinition LoadGlyph(int code)
        {
            return null;
        }

        internal override int GetGlyphIdByName(string glyphName)
        {
            return -1;
        }

        /// <summary>
        /// Needs glyphNames to be filled first. For each named code, it looks up the key "/" plus
        /// the name in charProcs. Entries that are not streams are skipped, and a repeated call
        /// overwrites earlier streams for the same code.
        /// </summary>
        internal void ExitConfig(PdfCosDictionary charProcs)
        {
            for (int code = 0; code < glyphNames.Length; code++)
            {
                if (glyphNames[code] != null)
                {
                    PdfCosStream stream = charProcs["/" + glyphNames[code]] as PdfCosStream;

                    if (stream != null)
                    {
                        charProcStreams[code] = stream.DecodedStream;
                    }
                }
            }
        }

        PdfMatrix fontMatrix;

        double[] fontBoundingBox;

        Dictionary<int, PdfStream> charProcStreams;

        OtfEncodingRecordTable[] encodingTables;
    }
}
