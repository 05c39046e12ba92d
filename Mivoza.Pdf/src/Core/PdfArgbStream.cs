/*
 * Presents an int array as a seekable byte stream of four bytes per element, so Length is the
 * element count times 4 and every byte offset maps into the array's raw memory. Read, ReadByte and
 * Peek fetch bytes with Buffer.BlockCopy and Buffer.GetByte, so the byte order inside each int
 * follows the machine's in-memory layout. Position, Seek and the reads share one byte offset, and
 * Clone gives a second offset over the same array.
 */
namespace Mivoza.Pdf.Core
{
    using System;
    using System.ComponentModel;
    using System.IO;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfArgbStream : PdfStream
    {
        private const int bytesPerPixel = 4;
        /// <summary>
        /// Holds the pixel values; the stream's byte range runs from 0 to pixels.Length * 4.
        /// </summary>
        private int[] pixels;
        /// <summary>
        /// A byte offset, not an element index: offset 6 is the third byte of pixels[1].
        /// </summary>
        private long position;

        public PdfArgbStream(int size)
        {
            this.pixels = new int[size];
            this.position = 0;
        }

        public PdfArgbStream(int[] data)
        {
            // Keeps the caller's array itself, so later changes to it show through the stream and
            // through Buffer.
            this.pixels = data;
            this.position = 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int[] Buffer => this.pixels;

        public override long Length => this.pixels.Length * 4;

        public override long Position
        {
            get => this.position;
            // Only the upper bound is clamped: with 10 ints Length is 40, so setting 50 stores 40.
            set => this.position = value > (this.pixels.Length * 4)
                                      ? (this.pixels.Length * 4)
                                      : value;
        }

        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override bool CanSeek => true;

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.pixels.Length == 0) || this.position == (this.pixels.Length * 4))
            {
                return 0;
            }

            // Reads at most what is left: 3 ints give 12 bytes, so at position 10 a request for 8
            // returns 2 and leaves position at 12.
            var bytesToRead = (int)Math.Min((this.pixels.Length * 4) - this.position, count);
            // BlockCopy takes byte offsets even for an int source, so position needs no conversion
            // to an element index.
            System.Buffer.BlockCopy(this.pixels, (int)this.position, buffer, offset, bytesToRead);
            this.position += bytesToRead;

            return bytesToRead;
        }

        public override int ReadByte()
        {
            if (this.position == (this.pixels.Length * 4))
            {
                return -1;
            }

            // This reads the single byte at the byte position within the int array. The end test
            // compares against the byte length.
            return System.Buffer.GetByte(this.pixels, (int)this.position++);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            ;
        }

        public override void WriteByte(byte value)
        {
            ;
        }

        public override void SetLength(long value)
        {
            ;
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
                        // End offsets are added, so a negative offset moves back from the end.
                        // The result is then clamped to 0 through Length.
                        this.position = (this.pixels.Length * 4) + offset;
                        break;
                    }
            }

            if (this.position < 0)
            {
                this.position = 0;
            }

            if (this.position > (this.pixels.Length * 4))
            {
                this.position = this.pixels.Length * 4;
            }

            return this.position;
        }

        public override int Peek()
        {
            // This compares against the byte length used by Read and ReadByte.
            if (this.position == (this.pixels.Length * 4))
            {
                return -1;
            }

            return System.Buffer.GetByte(this.pixels, (int)this.position);
        }

        public override void WriteTo(Stream stream)
        {
            ;
        }

        public override PdfStream Clone()
        {
            // Passes the same array, so the clone shares the pixels but reads from its own offset,
            // starting at 0.
            return new PdfArgbStream(this.pixels) { position = 0 };
        }
    }
}
