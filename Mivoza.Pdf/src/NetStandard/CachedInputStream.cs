/*
 * Serves reads from a base stream through a 64 KiB window, so small reads, ReadByte and Peek
 * seldom touch the base stream. cacheStart is the base-stream offset of cache[0], cacheOffset is
 * the next byte to hand out, cacheLength is the count of valid bytes, and Position is cacheStart +
 * cacheOffset. Moving inside the window only changes cacheOffset; moving outside it, reading past
 * it or writing seeks the base stream and reloads the window from there. After each load the base
 * stream sits at the window's end, and Read relies on that when it continues past the cached
 * bytes.
 */
namespace Mivoza.Pdf.NetStandard
{
    using System;
    using System.IO;
    using Mivoza.Pdf.Core;

    internal class CachedInputStream : PdfStream
    {
        private Stream baseStream;
        private byte[] cache;
        private int cacheLength;
        private int cacheOffset;
        private long cacheStart;

        internal CachedInputStream(Stream stream)
        {
            this.baseStream = stream;
            this.cacheOffset = 0;
            // The window starts where the base stream is now, not at 0.
            this.cacheStart = stream.Position;
            this.cache = new byte[65536];
            // cacheLength is what the base stream returned: possibly less than 65536 near the end,
            // and 0 at the end.
            this.cacheLength = stream.Read(this.cache, 0, this.cache.Length);
        }

        public override long Length => this.baseStream.Length;

        public override long Position
        {
            get => this.cacheStart + this.cacheOffset;
            set
            {
                if (value != this.Position)
                {
                    // Four cases: the window's start, before it (seek and reload), inside it (move
                    // cacheOffset only), past it (seek and reload). Example: with a full window at
                    // 0, setting 70000 reloads with cacheStart 70000, while 1000 just sets
                    // cacheOffset to 1000.
                    if (value == this.cacheStart)
                    {
                        this.cacheOffset = 0;
                    }
                    else if (value < this.cacheStart)
                    {
                        this.baseStream.Position = value;
                        this.cacheStart = this.baseStream.Position;
                        this.cacheOffset = 0;
                        this.cacheLength = this.baseStream.Read(this.cache, 0, this.cache.Length);
                    }
                    else if ((value - this.cacheStart) < this.cacheLength)
                    {
                        this.cacheOffset = (int)(value - this.cacheStart);
                    }
                    else
                    {
                        this.baseStream.Position = value;
                        this.cacheStart = this.baseStream.Position;
                        this.cacheOffset = 0;
                        this.cacheLength = this.baseStream.Read(this.cache, 0, this.cache.Length);
                    }
                }
            }
        }

        public override bool CanRead => this.baseStream.CanRead;

        public override bool CanWrite => this.baseStream.CanWrite;

        public override bool CanSeek => this.baseStream.CanSeek;

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Takes the smaller of count and the bytes left in the window.
            var bytesRead = count < (this.cacheLength - this.cacheOffset) ? count : this.cacheLength - this.cacheOffset;

            Array.Copy(this.cache, this.cacheOffset, buffer, offset, bytesRead);
            this.cacheOffset += bytesRead;
            count -= bytesRead;
            offset += bytesRead;

            var refill = false;

            if (count > 0)
            {
                // The rest comes straight from the base stream, and the total can fall short of
                // count if it returns fewer bytes. Example: offset 65530 in a full window and
                // count 10 give 6 cached bytes plus 4 read directly, and then the window reloads
                // after those 4.
                bytesRead += this.baseStream.Read(buffer, offset, count);
                refill = true;
            }
            else if (this.cacheOffset == this.cacheLength)
            {
                // The window was used up exactly, so the base stream is placed at its end before
                // the next window is loaded.
                this.baseStream.Position = this.cacheStart + this.cacheLength;
                refill = true;
            }

            if (refill)
            {
                this.cacheStart = this.baseStream.Position;
                this.cacheOffset = 0;
                this.cacheLength = this.baseStream.Read(this.cache, 0, this.cache.Length);
            }

            return bytesRead;
        }

        public override int ReadByte()
        {
            if (this.cacheOffset == this.cacheLength)
            {
                // Moves the window to start where the old one ended and reloads it; at the end of
                // data the reload gets 0 bytes and -1 is returned.
                this.cacheStart += this.cacheLength;

                this.baseStream.Position = this.cacheStart;
                this.cacheOffset = 0;
                this.cacheLength = this.baseStream.Read(this.cache, 0, this.cache.Length);
            }

            if (this.cacheOffset < this.cacheLength)
            {
                return this.cache[this.cacheOffset++];
            }

            return -1;
        }

        /// <summary>
        /// Writes go straight to the base stream at Position, and the window then reloads from the
        /// end of the written bytes.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            this.baseStream.Position = this.Position;
            this.baseStream.Write(buffer, offset, count);
            this.cacheStart = this.baseStream.Position;
            this.cacheOffset = 0;
            this.cacheLength = this.baseStream.Read(this.cache, 0, this.cache.Length);
        }

        public override void WriteByte(byte value)
        {
            // Goes through Write, so each single byte also reloads the window.
            this.Write(new byte[] { value }, 0, 1);
        }

        public override void SetLength(long value)
        {
            this.baseStream.SetLength(value);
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
                    // End is relative to the base stream's length; all three cases go through the
                    // Position setter, which does no clamping.
                    this.Position = this.baseStream.Length + offset;
                    break;
            }

            return this.Position;
        }

        /// <summary>
        /// Reads one line into line, terminator included, stopping at line.Length. A CR LF pair is
        /// stored when there is room; otherwise the LF is still consumed but not stored. A lone CR
        /// also ends the line, because value is set to 10.
        /// </summary>
        internal int BuildControl(byte[] line)
        {
            int count = 0;
            int value = 0;

            while ((count < line.Length) && (value != -1))
            {
                value = this.ReadByte();
                line[count] = (byte)value;

                count++;

                if (value == 13)
                {
                    value = this.Peek();

                    if (value == 10)
                    {
                        value = this.ReadByte();

                        if (count < line.Length)
                        {
                            line[count] = (byte)value;
                            count++;
                        }
                    }
                    else
                    {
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

        public override int Peek()
        {
            int value = -1;

            // Inside the window the byte comes from the cache; otherwise one byte is read from the
            // base stream and its position restored, without loading a new window.
            if (this.cacheOffset < this.cacheLength)
            {
                value = this.cache[this.cacheOffset];
            }
            else
            {
                long position = this.baseStream.Position;
                value = this.baseStream.ReadByte();

                if (value != -1)
                {
                    this.baseStream.Position = position;
                }
            }

            return value;
        }
    }
}
