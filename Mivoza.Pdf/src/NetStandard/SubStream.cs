/*
 * Exposes length bytes of a base stream, starting where the base stream stood at construction, as
 * a stream of its own with positions from 0. Reads are clipped to that window and assume the base
 * stream's position still equals startOffset + position, since only the Position setter seeks it.
 */
namespace Mivoza.Pdf.NetStandard
{
    using System.IO;
    using Mivoza.Pdf.Core;

    internal class SubStream : PdfStream
    {
        private Stream baseStream;
        private long position;
        private long startOffset;
        private long length;

        internal SubStream(Stream stream, long length)
        {
            this.baseStream = stream;
            this.length = length;
            this.position = 0;
            this.startOffset = stream.Position;
        }

        public override long Length => this.length;

        public override long Position
        {
            get => this.position;
            set
            {
                if (value != this.Position)
                {
                    // Targets at or past length are ignored and Position stays put; otherwise the
                    // base stream moves to startOffset plus the new position.
                    if (value < this.length)
                    {
                        this.position = value;
                        this.baseStream.Seek(this.startOffset + this.position, SeekOrigin.Begin);
                    }
                }
            }
        }

        public override bool CanRead => this.baseStream.CanRead;

        public override bool CanWrite => this.baseStream.CanWrite;

        public override bool CanSeek => this.baseStream.CanSeek;

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Example: length 100, position 90 and count 20 read at most 10 bytes.
            if ((this.position + count) > this.length)
            {
                count = (int)(this.length - this.position);
            }

            int result = this.baseStream.Read(buffer, offset, count);
            this.position += result;

            return result;
        }

        public override int ReadByte()
        {
            if (this.position < this.length)
            {
                this.position++;
                return this.baseStream.ReadByte();
            }

            return -1;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Writes go to the base stream at its current position and leave position and length
            // unchanged.
            this.baseStream.Write(buffer, offset, count);
        }

        public override void WriteByte(byte value)
        {
            this.baseStream.WriteByte(value);
        }

        public override void SetLength(long value)
        {
            // Changes only the window size; the base stream is not touched.
            this.length = value;
        }

        public override void Flush()
        {
            this.baseStream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    this.Position = offset;
                    break;
                case SeekOrigin.Current:
                    this.Position = this.Position + offset;
                    break;
                case SeekOrigin.End:
                    // All cases go through the Position setter, so a target at or past length
                    // leaves Position as it was, and the returned value shows where it ended up.
                    this.Position = this.length + offset;
                    break;
            }

            return this.Position;
        }
    }
}
