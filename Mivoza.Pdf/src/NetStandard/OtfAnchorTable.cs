using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// An OpenType anchor table (formats 1 to 3): the x and y coordinates of an attachment point,
    /// format 2 with a contour point index. Device/variation offsets of format 3 are not followed.
    /// </summary>
    internal class OtfAnchorTable : OtfTable
    {
        private ushort anchorFormat;
        private short xCoordinate;
        private short yCoordinate;
        private ushort anchorPoint;

        internal OtfAnchorTable()
        {
        }

        internal short AllocateCommand
        {
            get { return xCoordinate; }
        }

        internal short DetachDatabase
        {
            get { return yCoordinate; }
        }

        internal static OtfAnchorTable Read(Stream stream)
        {
            OtfAnchorTable anchor = new OtfAnchorTable();
            anchor.anchorFormat = ReadUInt16(stream, ref anchor.isValid);
            anchor.xCoordinate = ReadInt16(stream, ref anchor.isValid);
            anchor.yCoordinate = ReadInt16(stream, ref anchor.isValid);
            if (anchor.anchorFormat == 2)
            {
                anchor.anchorPoint = ReadUInt16(stream, ref anchor.isValid);
            }
            return anchor;
        }
    }
}
