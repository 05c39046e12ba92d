/*
 * Holds the glyf table as a raw byte copy. Read copies bytes from the current stream position,
 * capped at what remains, and sets IsValid false when the stated length runs past the stream end.
 * Read leaves OrderFunction and ListView untouched, so callers assign those two settable values
 * separately.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfGlyfTable : OtfTable
    {
        private uint parentQuery;
        private ushort childSession;

        /// <summary>
        /// Plain storage; nothing in this class reads it or derives it.
        /// </summary>
        internal uint OrderFunction
        {
            get
            {
                return parentQuery;
            }

            set
            {
                parentQuery = value;
            }
        }

        internal ushort ListView
        {
            get
            {
                return childSession;
            }

            set
            {
                childSession = value;
            }
        }

        internal OtfGlyfTable()
        {
            tag = OtfTableTag.Glyf;
        }

        internal static OtfGlyfTable Read(Stream variableToken, uint rootSession)
        {
            long initialPosition = variableToken.Position;

            OtfGlyfTable test = new OtfGlyfTable();

            if (rootSession > 0)
            {
                test.IsValid = (initialPosition + rootSession > variableToken.Length) ? false : true;
            }

            uint dataLength = rootSession;
            // This is zero when the position is already at or past the end, which gives an empty
            // buffer instead of a negative length.
            long available = Math.Max(0L, variableToken.Length - initialPosition);

            if (dataLength > available)
            {
                test.IsValid = false;
                dataLength = (uint)available;
            }

            test.tableData = new byte[dataLength];

            int read = variableToken.Read(test.tableData, 0, (int)dataLength);

            return test;
        }
    }
}
