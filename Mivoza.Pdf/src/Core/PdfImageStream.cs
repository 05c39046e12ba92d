/*
 * Provides a seekable byte stream over image data held as an array of strips, so a flat byte
 * position maps onto a jagged array without one large buffer. Read, ReadByte, Peek and Write each
 * turn position into a strip index and an offset by dividing by stripSize, then copy across strip
 * boundaries one strip at a time. The strip array comes from the constructor or SetStrips and is
 * shared with clones and the Strips accessor, so changes through any of them show in all. Writes
 * stay inside the strips' fixed capacity. BuildControl builds line reading on top of ReadByte and
 * Peek.
 */
namespace Mivoza.Pdf.Core
{
    using System;
    using System.ComponentModel;
    using System.IO;

    /// <summary>
    /// Stream over an array of strips that are each stride × height bytes. Byte n is in strip n /
    /// stripSize. Capacity is fixed at strips × stripSize.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfImageStream : PdfStream
    {
        /// <summary>
        /// Every position-to-strip conversion divides by this value, so it has to match the real
        /// size of every strip except possibly the last.
        /// </summary>
        private int stripSize;
        private int stripHeight;
        private byte[][] strips;
        private long length;
        private long position;

        /// <summary>
        /// One zeroed strip of stride × height bytes is created, and length starts at that full
        /// size so the strip is readable at once. For example, stride 12 and height 3 give a Length
        /// of 36.
        /// </summary>
        public PdfImageStream(int stride, int height)
        {
            this.stripSize = stride * height;
            this.stripHeight = height;
            this.strips = new byte[1][];
            for (int i = 0; i < 1; i++)
            {
                this.strips[i] = new byte[this.stripSize];
            }

            this.position = 0;
            this.length = this.stripSize;
        }

        internal PdfImageStream(PdfImageStream source)
        {
            // The clone uses the same strip size as the source, so index math matches.
            this.stripSize = source.stripSize;
            this.stripHeight = source.stripHeight;
            // The strip arrays are shared with the source, not copied.
            this.strips = source.strips;
            this.position = 0;
            // Length is taken from the source's Length, which can differ from the strips' total if
            // SetLength was called on the source.
            this.length = source.Length;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[][] Strips => this.strips;

        public override long Length => this.length;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetStrips(int stride, int height, byte[][] strips)
        {
            this.stripSize = stride * height;
            this.stripHeight = height;

            this.strips = strips;
            this.position = 0;

            // Length is the sum of the actual strip lengths. Index math assumes each strip is
            // stride × height.
            this.length = 0;

            foreach (byte[] stripe in strips)
            {
                this.length += stripe.Length;
            }
        }

        /// <summary>
        /// While length is 0, assignments are ignored. Otherwise values past length clamp to it,
        /// and negative values are stored unchanged.
        /// </summary>
        public override long Position
        {
            get => this.position;
            set
            {
                if (this.length > 0)
                {
                    this.position = value > this.length ? this.length : value;
                }
            }
        }

        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override bool CanSeek => true;

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((this.length == 0) || (this.position == this.length))
            {
                return 0;
            }

            // For example, stripSize 300 and position 650 give strip 2 at offset 50.
            int stripIndex = (int)(this.position / this.stripSize);
            int stripOffset = (int)(this.position - (stripIndex * this.stripSize));
            int bytesToRead = (int)Math.Min(this.length - this.position, count);

            // When the read fits in the rest of the current strip, it is one copy. Otherwise the
            // current strip is finished first and the read continues from offset 0 of each
            // following strip.
            if (bytesToRead <= (this.stripSize - stripOffset))
            {
                Array.Copy(this.strips[stripIndex], stripOffset, buffer, offset, bytesToRead);
            }
            else
            {
                Array.Copy(this.strips[stripIndex], stripOffset, buffer, offset, this.stripSize - stripOffset);
                offset += this.stripSize - stripOffset;
                stripIndex++;

                // For example, with stripSize 300, offset 50 and 600 bytes to read, 250 bytes come
                // from the first strip, then 300 and 50 from the next two.
                int remaining = bytesToRead - (this.stripSize - stripOffset);

                while (remaining > 0)
                {
                    int chunk = Math.Min(remaining, this.stripSize);

                    Array.Copy(this.strips[stripIndex], 0, buffer, offset, chunk);
                    offset += chunk;

                    stripIndex++;
                    remaining -= chunk;
                }
            }

            this.position += bytesToRead;
            return bytesToRead;
        }

        /// <summary>
        /// The byte is returned as 0 to 255, so -1 can only mean the end.
        /// </summary>
        public override int ReadByte()
        {
            if (this.position == this.length)
            {
                return -1;
            }

            int stripIndex = (int)(this.position / this.stripSize);
            int stripOffset = (int)(this.position - (stripIndex * this.stripSize));
            this.position++;

            return this.strips[stripIndex][stripOffset];
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Writes are cut off at the fixed capacity, so the stream never grows.
            if ((this.position + count) > (this.strips.Length * this.stripSize))
            {
                // For example, two strips of 300 bytes give a capacity of 600. At position 550, a
                // 100-byte write is cut to 50. If position is already past capacity, count becomes
                // negative and the next check returns.
                count = (int)((this.strips.Length * this.stripSize) - this.position);
            }

            if (count <= 0)
            {
                return;
            }

            int stripIndex = (int)(this.position / this.stripSize);
            int stripOffset = (int)(this.position - (stripIndex * this.stripSize));

            if (count <= (this.stripSize - stripOffset))
            {
                Array.Copy(buffer, offset, this.strips[stripIndex], stripOffset, count);
            }
            else
            {
                Array.Copy(buffer, offset, this.strips[stripIndex], stripOffset, this.stripSize - stripOffset);
                offset += this.stripSize - stripOffset;
                stripIndex++;

                int remaining = count - (this.stripSize - stripOffset);

                while (remaining > 0)
                {
                    int chunk = Math.Min(remaining, this.stripSize);

                    Array.Copy(buffer, offset, this.strips[stripIndex], 0, chunk);
                    offset += chunk;

                    stripIndex++;
                    remaining -= chunk;
                }
            }

            // Writes do not change length.
            this.position += count;
        }

        public override void WriteByte(byte value)
        {
            // Past capacity the byte is dropped, but position still advances.
            if (this.position < (this.strips.Length * this.stripSize))
            {
                int stripIndex = (int)(this.position / this.stripSize);
                int stripOffset = (int)(this.position - (stripIndex * this.stripSize));

                this.strips[stripIndex][stripOffset] = value;
            }

            this.position++;
        }

        /// <summary>
        /// Position is not adjusted here. Only a later Seek or Position assignment clamps it to the
        /// new length.
        /// </summary>
        public override void SetLength(long value)
        {
            // Only the logical length changes. The strips are not resized.
            this.length = value;
        }

        public override void Flush()
        {
            ;
        }

        /// <summary>
        /// The origin is applied first, and then the result is clamped to the range 0 through
        /// length. For example, with length 600, End with -100 gives 500, and Current with +1000
        /// from 500 gives 600.
        /// </summary>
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
                        this.position = this.length + offset;
                        break;
                    }
            }

            if (this.position < 0)
            {
                this.position = 0;
            }

            if (this.position > this.length)
            {
                this.position = this.length;
            }

            return this.position;
        }

        /// <summary>
        /// This reads like ReadByte without advancing. BuildControl uses it to look at the byte
        /// after a CR.
        /// </summary>
        public override int Peek()
        {
            if (this.position == this.length)
            {
                return -1;
            }

            int stripIndex = (int)(this.position / this.stripSize);
            int stripOffset = (int)(this.position - (stripIndex * this.stripSize));

            return this.strips[stripIndex][stripOffset];
        }

        public override void WriteTo(Stream stream)
        {
            // Every strip is written in full, regardless of length.
            foreach (byte[] stripe in this.strips)
            {
                stream.Write(stripe, 0, stripe.Length);
            }
        }

        /// <summary>
        /// The copy constructor shares the strip arrays, so the clone starts at position 0 over the
        /// same bytes.
        /// </summary>
        public override PdfStream Clone()
        {
            return new PdfImageStream(this);
        }

        /// <summary>
        /// The source is copied from its current position into this stream at this stream's
        /// position. Because Write cuts data off at capacity, bytes beyond it are dropped, but the
        /// source is still read until Read returns 0. Position is not reset afterwards.
        /// </summary>
        internal void HideServer(Stream source)
        {
            byte[] buffer = new byte[65536];
            for (int i = source.Read(buffer, 0, buffer.Length); i > 0; i = source.Read(buffer, 0, buffer.Length))
            {
                this.Write(buffer, 0, i);
            }
        }

        /// <summary>
        /// This copies length bytes from byte 0 and ignores position. For example, with stripSize
        /// 300 and length 650, the chunks are 300, 300 and 50.
        /// </summary>
        public override byte[] ToArray()
        {
            byte[] array = new byte[this.length];

            int offset = 0;
            int stripIndex = 0;
            long remaining = this.length;

            while (remaining > 0)
            {
                int chunk = (int)Math.Min(remaining, this.stripSize);
                Array.Copy(this.strips[stripIndex], 0, array, offset, chunk);
                offset += chunk;
                remaining -= chunk;

                stripIndex++;
            }

            return array;
        }

        internal void ViewAssistant(byte[] destination)
        {
            int offset = 0;
            int stripIndex = 0;
            // This copies at most the destination size, starting from byte 0 and ignoring
            // position.
            long remaining = Math.Min(this.length, destination.Length);

            while (remaining > 0)
            {
                int chunk = (int)Math.Min(remaining, this.stripSize);
                Array.Copy(this.strips[stripIndex], 0, destination, offset, chunk);
                offset += chunk;
                remaining -= chunk;

                stripIndex++;
            }
        }

        /// <summary>
        /// Reads one line including its terminator, with CR, CR LF or LF as the ending. The line
        /// array is not bounds-checked. A return of 0 means end of stream.
        /// </summary>
        internal int BuildControl(byte[] line)
        {
            // For example, the bytes a, b, CR, LF, c return 4, with the CR LF stored and position
            // left at c. The bytes a, b, CR, c return 3, and c stays unread.
            int count = 0;

            for (int value = this.ReadByte(); value != -1; value = this.ReadByte())
            {
                line[count++] = (byte)value;

                if (value == 13)
                {
                    value = this.Peek();

                    if (value == 10)
                    {
                        value = this.ReadByte();
                        line[count++] = (byte)value;
                    }
                    else
                    {
                        // The local value is set to LF so that the check below ends the line. The
                        // byte after the CR is only peeked, not consumed.
                        value = 10;
                    }
                }

                if (value == 10)
                {
                    break;
                }
            }

            return count;
        }
    }
}
