/*
 * Copies a CFF table's raw bytes, unparsed, from the current stream position into tableData, under
 * the OtfTableTag.Cff tag.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfCffTable : OtfTable
    {
        internal OtfCffTable()
        {
            tag = OtfTableTag.Cff;
        }

        internal static OtfCffTable Read(Stream variableToken, uint rootSession)
        {
            long initialPosition = variableToken.Position;

            OtfCffTable test = new OtfCffTable();

            if (rootSession > 0)
            {
                test.IsValid = (initialPosition + rootSession > variableToken.Length) ? false : true;
            }

            uint dataLength = rootSession;
            long available = Math.Max(0L, variableToken.Length - initialPosition);

            // The length is cut to what the stream still holds. Starting at 100 with a length of
            // 500 in a 400-byte stream leaves 300 bytes, so 300 are read and IsValid is false.
            if (dataLength > available)
            {
                test.IsValid = false;
                dataLength = (uint)available;
            }

            test.tableData = new byte[dataLength];

            variableToken.Read(test.tableData, 0, (int)dataLength);

            return test;
        }
    }
}
