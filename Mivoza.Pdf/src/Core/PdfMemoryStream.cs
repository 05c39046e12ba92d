/*
 * Wraps one fixed-size byte array as a seekable stream whose Length is always the array's size,
 * not the count of bytes written. Reads and writes share one position and stop at the array's end:
 * Write copies only what fits, and WriteByte does nothing at the end. SetLength resizes by copying
 * into a new array. Buffer, ToArray and Clone all hand out the same array rather than copies, so
 * every holder sees the same bytes.
 */
namespace Mivoza.Pdf.Core
{
    using System;
    using System.ComponentModel;
    using System.IO;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfMemoryStream : PdfStream
    {
        private byte[] data;
        private long position;

        public PdfMemoryStream(int size)
        {
            this.data = new byte[size];
            this.position = 0;
        }

        public PdfMemoryStream(byte[] data)
        {
            // Stores the caller's array itself; the stream's size is fixed at its length.
            this.data = data;
            this.position = 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Buffer => this.data;

        public override long Length => this.data.Length;

        public override long Position
        {
            get => this.position;
            // Only values past the end are clamped, to data.Length.
            set => this.position = value > this.data.Length ? this.data.Length : value;
        }

        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override bool CanSeek => true;

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.data.Length == 0) || (this.position == this.data.Length))
            {
                return 0;
            }

            // Example: 10 bytes, position 7 and count 5 read 3 bytes.
            int bytesToRead = (int)Math.Min(this.data.Length - this.position, count);
            System.Buffer.BlockCopy(this.data, (int)this.position, buffer, offset, bytesToRead);
            this.position += bytesToRead;

            return bytesToRead;
        }

        public override int ReadByte()
        {
            if (this.position == this.data.Length)
            {
                return -1;
            }

            return this.data[this.position++];
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Writes are cut to the space left: with 10 bytes and position 8, a 5-byte write
            // stores 2 and drops 3; at the end nothing is written.
            int bytesToWrite = (int)Math.Min(this.data.Length - this.position, count);
            if (bytesToWrite <= 0)
            {
                return;
            }

            System.Buffer.BlockCopy(buffer, offset, this.data, (int)this.position, bytesToWrite);
            this.position += bytesToWrite;
        }

        public override void WriteByte(byte value)
        {
            if (this.position < this.data.Length)
            {
                this.data[this.position++] = value;
            }
        }

        public override void SetLength(long value)
        {
            // Copies the first min(old, new) bytes into a fresh array; growing pads with zeros and
            // shrinking drops the tail. Position is left unchanged.
            if (value != this.data.Length)
            {
                var array = new byte[value];
                int count = Math.Min(this.data.Length, array.Length);
                System.Buffer.BlockCopy(this.data, 0, array, 0, count);

                this.data = array;
            }
        }

        public override void Flush()
        {
            ;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    {
                        this.position = offset;
                        break;
                    }

                case SeekOrigin.Current:
                    {
                        this.position += offset;
                        break;
                    }

                case SeekOrigin.End:
                    {
                        this.position = this.data.Length + offset;
                        break;
                    }
            }

            if (this.position < 0)
            {
                this.position = 0;
            }

            if (this.position > this.data.Length)
            {
                this.position = this.data.Length;
            }

            return this.position;
        }

        public override int Peek()
        {
            if (this.position == this.data.Length)
            {
                return -1;
            }

            return this.data[this.position];
        }

        public override void WriteTo(Stream stream)
        {
            // Writes the whole array from offset 0, whatever the current position.
            stream.Write(this.data, 0, this.data.Length);
        }

        public override PdfStream Clone()
        {
            return new PdfMemoryStream(this.data) { position = 0 };
        }

        public override byte[] ToArray()
        {
            // Returns the internal array itself, so changes to it alter the stream.
            return this.data;
        }
    }
}
