using System;
using System.IO;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Seekable in-memory stream used for PDF stream data.
    /// </summary>
    public abstract class PdfStream : Stream
    {
        /// <summary>
        /// Returns the next byte without moving the position, or -1 at the end.
        /// </summary>
        public virtual int Peek()
        {
            // The next byte without moving on; -1 at the end.
            long position = Position;
            int value = ReadByte();
            Position = position;
            return value;
        }

        /// <summary>
        /// Writes the whole content of this stream to another stream; the position is kept.
        /// </summary>
        public virtual void WriteTo(Stream stream)
        {
            long position = Position;
            Position = 0;
            CopyTo(stream);
            Position = position;
        }

        /// <summary>
        /// Returns a stream over the same data, positioned at 0.
        /// </summary>
        public virtual PdfStream Clone()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the whole content as a byte array.
        /// </summary>
        public virtual byte[] ToArray()
        {
            MemoryStream data = new MemoryStream();
            WriteTo(data);
            return data.ToArray();
        }
    }
}
