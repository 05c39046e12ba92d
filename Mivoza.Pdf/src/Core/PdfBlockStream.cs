/*
 * Stores a growable byte stream as a list of fixed-size blocks of propStoreMap (1024) bytes, so
 * byte p lives in block p / 1024 at offset p % 1024. Write and WriteByte add blocks on demand, and
 * SetLength adds or drops whole trailing blocks. Read, ReadByte, Peek and BuildControl walk the
 * blocks from Position, while WriteTo, ToArray and ViewAssistant copy from offset 0 whatever
 * Position is. The stream constructor fills the blocks by copying a source through HideServer and
 * then rewinds. Clone shares the block list with the original.
 */
namespace Mivoza.Pdf.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfBlockStream : PdfStream
    {
        /// <summary>
        /// Size of every block in bytes; all index math divides or multiplies by it.
        /// </summary>
        internal const int propStoreMap = 1024;
        /// <summary>
        /// Each entry is one block; the default constructor starts with one empty block, so a first
        /// write at position 0 has somewhere to go.
        /// </summary>
        private List<byte[]> blocks;
        /// <summary>
        /// Bytes of content; bytes in the last block past this count are not part of the stream.
        /// </summary>
        private long length;
        private long position;

        public PdfBlockStream()
        {
            this.blocks = new List<byte[]>();
            this.blocks.Add(new byte[propStoreMap]);
            this.position = 0;
            this.length = 0;
        }

        public PdfBlockStream(Stream stream)
           : this()
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Copies from the source's current position until its Read returns 0, which leaves
            // position at the end, hence the reset to 0.
            this.HideServer(stream);
            this.position = 0;
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made through it affect this stream
        /// directly.
        /// </summary>
        internal List<byte[]> AttachStub => this.blocks;

        public override long Length => this.length;

        public override long Position
        {
            get => this.position;
            set
            {
                // With no content the setter does nothing, so position stays at 0 on an empty
                // stream; otherwise values past Length are clamped to Length.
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

            // Example: position 2500 gives block 2 and offset 452.
            int blockIndex = (int)(this.position / PdfBlockStream.propStoreMap);
            int blockOffset = (int)(this.position - (blockIndex * PdfBlockStream.propStoreMap));
            int bytesToRead = (int)Math.Min(this.length - this.position, count);

            // If the bytes fit in the current block, one copy does it. Otherwise the first copy
            // takes the block's tail and the loop takes whole blocks, the last one partial;
            // position 1000 and 100 bytes copy 24 from block 0, then 76 from block 1.
            if (bytesToRead <= (PdfBlockStream.propStoreMap - blockOffset))
            {
                Array.Copy(this.blocks[blockIndex], blockOffset, buffer, offset, bytesToRead);
            }
            else
            {
                Array.Copy(this.blocks[blockIndex], blockOffset, buffer, offset, PdfBlockStream.propStoreMap - blockOffset);
                offset += PdfBlockStream.propStoreMap - blockOffset;
                blockIndex++;

                int remaining = bytesToRead - (PdfBlockStream.propStoreMap - blockOffset);

                while (remaining > 0)
                {
                    int chunk = Math.Min(remaining, PdfBlockStream.propStoreMap);

                    Array.Copy(this.blocks[blockIndex], 0, buffer, offset, chunk);
                    offset += chunk;

                    blockIndex++;
                    remaining -= chunk;
                }
            }

            this.position += bytesToRead;
            return bytesToRead;
        }

        public override int ReadByte()
        {
            if (this.position == this.length)
            {
                return -1;
            }

            int blockIndex = (int)(this.position / PdfBlockStream.propStoreMap);
            int blockOffset = (int)(this.position - (blockIndex * PdfBlockStream.propStoreMap));
            // Position advances before the byte is returned, but the index was computed from the
            // old position.
            this.position++;

            return this.blocks[blockIndex][blockOffset];
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (count <= 0)
            {
                return;
            }

            // Capacity is blocks.Count * 1024; blocks are added only when the write would run past
            // it.
            if ((this.position + count) > (this.blocks.Count * PdfBlockStream.propStoreMap))
            {
                // Example: one block, position 1000, count 100 gives missing 76 and blocksToAdd 1;
                // missing is capped at count before rounding up.
                long missing = (this.position + count) - (this.blocks.Count * PdfBlockStream.propStoreMap);
                if (missing > count)
                {
                    missing = count;
                }

                // Rounds up, so 1 to 1024 missing bytes add one block and 1025 add two.
                long blocksToAdd = (missing + PdfBlockStream.propStoreMap - 1) / PdfBlockStream.propStoreMap;

                for (int i = 0; i < blocksToAdd; i++)
                {
                    this.blocks.Add(new byte[PdfBlockStream.propStoreMap]);
                }
            }

            int blockIndex = (int)(this.position / PdfBlockStream.propStoreMap);
            int blockOffset = (int)(this.position - (blockIndex * PdfBlockStream.propStoreMap));

            if (count <= (PdfBlockStream.propStoreMap - blockOffset))
            {
                Array.Copy(buffer, offset, this.blocks[blockIndex], blockOffset, count);
            }
            else
            {
                Array.Copy(buffer, offset, this.blocks[blockIndex], blockOffset, PdfBlockStream.propStoreMap - blockOffset);
                offset += PdfBlockStream.propStoreMap - blockOffset;
                blockIndex++;

                int remaining = count - (PdfBlockStream.propStoreMap - blockOffset);

                while (remaining > 0)
                {
                    int chunk = Math.Min(remaining, PdfBlockStream.propStoreMap);

                    Array.Copy(buffer, offset, this.blocks[blockIndex], 0, chunk);
                    offset += chunk;

                    blockIndex++;
                    remaining -= chunk;
                }
            }

            // Length only grows, so overwriting earlier bytes leaves it unchanged.
            this.position += count;

            if (this.position > this.length)
            {
                this.length = this.position;
            }
        }

        public override void WriteByte(byte value)
        {
            // At exactly full capacity the byte starts a fresh block at index 0; otherwise it goes
            // into an existing block.
            if (this.position == (this.blocks.Count * PdfBlockStream.propStoreMap))
            {
                var array = new byte[PdfBlockStream.propStoreMap];
                array[0] = value;
                this.blocks.Add(array);
            }
            else
            {
                int blockIndex = (int)(this.position / PdfBlockStream.propStoreMap);
                int blockOffset = (int)(this.position - (blockIndex * PdfBlockStream.propStoreMap));
                this.blocks[blockIndex][blockOffset] = value;
            }

            this.position++;

            if (this.position > this.length)
            {
                this.length = this.position;
            }
        }

        public override void SetLength(long value)
        {
            // Rounds up to whole blocks: 2500 needs 3 blocks, and 0 removes every block.
            long blockCount = (value + PdfBlockStream.propStoreMap - 1) / PdfBlockStream.propStoreMap;
            if (blockCount >= this.blocks.Count)
            {
                blockCount -= this.blocks.Count;

                for (int i = 0; i < blockCount; i++)
                {
                    this.blocks.Add(new byte[PdfBlockStream.propStoreMap]);
                }
            }
            else
            {
                // Removes blocks from the end down to index blockCount, so surviving blocks keep
                // their bytes.
                for (int j = this.blocks.Count - 1; j >= blockCount; j--)
                {
                    this.blocks.RemoveAt(j);
                }
            }

            this.length = value;

            // Pulls position back to the new end when it lies past it.
            if (this.position > this.length)
            {
                this.position = this.length;
            }
        }

        /// <summary>
        /// With truncate false only length and, if needed, position change; the block list stays as
        /// it is.
        /// </summary>
        public void SetLength(long value, bool truncate)
        {
            if (truncate)
            {
                this.SetLength(value);
            }
            else
            {
                this.length = value;

                if (this.position > this.length)
                {
                    this.position = this.length;
                }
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
                        // End is relative to Length, not to block capacity; the result is clamped
                        // to 0 through Length below.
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

        public override int Peek()
        {
            if (this.position == this.length)
            {
                return -1;
            }

            // Same index math as ReadByte, but position does not move.
            int blockIndex = (int)(this.position / PdfBlockStream.propStoreMap);
            int blockOffset = (int)(this.position - (blockIndex * PdfBlockStream.propStoreMap));

            return this.blocks[blockIndex][blockOffset];
        }

        public override void WriteTo(Stream stream)
        {
            int blockIndex = 0;

            // Writes from block 0 up to Length, whatever Position is; the last chunk is partial,
            // so Length 2500 writes 1024, 1024 and 452 bytes.
            for (long remaining = this.length; remaining > 0; remaining -= PdfBlockStream.propStoreMap)
            {
                int count = (int)Math.Min(remaining, PdfBlockStream.propStoreMap);
                stream.Write(this.blocks[blockIndex], 0, count);
                blockIndex++;
            }
        }

        public override PdfStream Clone()
        {
            // The initializer replaces the block list made by the default constructor with this
            // stream's list, so both streams write into the same blocks while each keeps its own
            // length and position.
            return new PdfBlockStream() { blocks = this.blocks, length = this.length, position = 0 };
        }

        internal void HideServer(Stream source)
        {
            // Copies in 64 KiB chunks through Write, so blocks grow as data arrives and position
            // ends at the copied length.
            var array = new byte[65536];
            int bytesRead = source.Read(array, 0, array.Length);
            while (bytesRead > 0)
            {
                this.Write(array, 0, bytesRead);
                bytesRead = source.Read(array, 0, array.Length);
            }
        }

        public override byte[] ToArray()
        {
            // Returns a new array of exactly Length bytes, copied from the start.
            var array = new byte[this.length];
            int offset = 0;
            int blockIndex = 0;
            long remaining = this.length;

            while (remaining > 0)
            {
                int chunk = (int)Math.Min(remaining, PdfBlockStream.propStoreMap);
                Array.Copy(this.blocks[blockIndex], 0, array, offset, chunk);
                offset += chunk;
                remaining -= chunk;

                blockIndex++;
            }

            return array;
        }

        internal void ViewAssistant(byte[] destination)
        {
            int offset = 0;
            int blockIndex = 0;
            // Copies from offset 0 up to the smaller of Length and the destination size;
            // destination bytes past that are left as they were.
            long remaining = Math.Min(this.length, destination.Length);

            while (remaining > 0)
            {
                int chunk = (int)Math.Min(remaining, PdfBlockStream.propStoreMap);
                Array.Copy(this.blocks[blockIndex], 0, destination, offset, chunk);
                offset += chunk;
                remaining -= chunk;

                blockIndex++;
            }
        }

        /// <summary>
        /// Reads one line from Position into line, terminator included, and returns its byte count,
        /// or 0 at the end. The caller's array must hold the whole line and its terminator, since
        /// count is not checked against line.Length.
        /// </summary>
        internal int BuildControl(byte[] line)
        {
            int count = 0;

            for (int value = this.ReadByte(); value != -1; value = this.ReadByte())
            {
                line[count++] = (byte)value;

                // CR followed by LF is taken as one terminator and both bytes are stored; a lone
                // CR also ends the line, because value is set to 10. Example: "ab\r\ncd" yields 4
                // bytes and leaves position at 'c'.
                if (value == 13)
                {
                    value = this.Peek();
                    if (value == 10)
                    {
                        value = this.ReadByte();
                        line[count++] = (byte)value;
                    }

                    value = 10;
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
