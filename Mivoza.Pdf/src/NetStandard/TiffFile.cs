using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads values of a TIFF file in its byte order ("II" little endian, "MM" big endian).
    /// </summary>
    internal class TiffByteOrderReader
    {
        private Stream stream;
        private bool littleEndian;

        internal TiffByteOrderReader(Stream stream, bool littleEndian)
        {
            this.stream = stream;
            this.littleEndian = littleEndian;
        }

        internal Stream BaseStream
        {
            get { return stream; }
        }

        /// <summary>
        /// Reads an unsigned 16-bit value (SHORT).
        /// </summary>
        internal uint ReadShort()
        {
            int first = stream.ReadByte();
            int second = stream.ReadByte();
            if (second < 0)
            {
                return 0;
            }
            return littleEndian ? (uint)(first | (second << 8)) : (uint)((first << 8) | second);
        }

        /// <summary>
        /// Reads an unsigned 32-bit value (LONG).
        /// </summary>
        internal uint ReadLong()
        {
            uint first = ReadShort();
            uint second = ReadShort();
            return littleEndian ? first | (second << 16) : (first << 16) | second;
        }
    }

    /// <summary>
    /// TIFF file (or EXIF block): its image file directories, one frame each.
    /// </summary>
    internal class TiffFile
    {
        private List<TiffFrame> frames = new List<TiffFrame>();

        internal TiffFile()
        {
        }

        /// <summary>
        /// Gets the frames (image file directories) in file order.
        /// </summary>
        internal List<TiffFrame> Frames
        {
            get { return frames; }
        }

        /// <summary>
        /// Reads the header at position and every directory of the chain. Directory entries keep
        /// their value, or the offset of their values, as stored; a RATIONAL entry also gets its
        /// value. loadFrames is handed to each frame.
        /// </summary>
        internal void Read(Stream stream, long position, bool firstOnly, bool loadFrames)
        {
            stream.Position = position;
            int b0 = stream.ReadByte();
            int b1 = stream.ReadByte();
            if (!((b0 == 'I' && b1 == 'I') || (b0 == 'M' && b1 == 'M')))
            {
                throw new Imaging.Tiff.TiffDecodeException("Invalid TIFF image, unknown byte order.");
            }
            TiffByteOrderReader reader = new TiffByteOrderReader(stream, b0 == 'I');
            if (reader.ReadShort() != 42)
            {
                throw new Imaging.Tiff.TiffDecodeException("Invalid TIFF image, unknown TIFF signature.");
            }

            uint offset = reader.ReadLong();
            HashSet<uint> visited = new HashSet<uint>();
            while (offset != 0 && position + offset < stream.Length && visited.Add(offset))
            {
                stream.Position = position + offset;
                TiffFrame frame = new TiffFrame(reader, loadFrames);
                uint count = reader.ReadShort();
                for (int i = 0; i < count; i++)
                {
                    TiffDirectoryEntry entry = new TiffDirectoryEntry();
                    entry.Attribute = (ActivityAttribute)reader.ReadShort();
                    int type = (int)reader.ReadShort();
                    entry.SaveToolbar = (Control)type;
                    entry.InsertGroup = reader.ReadLong();
                    entry.Index = i;
                    long valuePosition = stream.Position;
                    // A single SHORT (type 3) sits in the first half of the value field.
                    entry.JoinProcess = (type == 3 && entry.InsertGroup == 1) ? reader.ReadShort() : reader.ReadLong();
                    entry.NavigateMemory = entry.JoinProcess;
                    if (type == 5 && position + entry.JoinProcess + 8 <= stream.Length)
                    {
                        stream.Position = position + entry.JoinProcess;
                        uint numerator = reader.ReadLong();
                        uint denominator = reader.ReadLong();
                        entry.NavigateMemory = denominator != 0 ? (double)numerator / denominator : 0;
                    }
                    stream.Position = valuePosition + 4;
                    frame.Tags[entry.Attribute] = entry;
                }
                frames.Add(frame);
                offset = reader.ReadLong();
                if (firstOnly)
                {
                    break;
                }
            }
        }
    }
}
