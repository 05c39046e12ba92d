using System.IO;
using System.IO.Compression;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// zlib (Flate) coder that writes into the output stream as data is handed to it.
    /// DeflateMode.Compress compresses, DeflateMode.Decompress decompresses.
    /// </summary>
    internal class FlateCoder
    {
        private Stream output;
        private DeflateMode mode;
        private DeflateStream deflate;
        private uint adlerA = 1;
        private uint adlerB = 0;
        private MemoryStream compressedInput;
        private long decodedCount;

        internal FlateCoder(Stream output, DeflateMode mode, ZlibCompressionLevel strategy)
        {
            this.output = output;
            this.mode = mode;
        }

        /// <summary>
        /// Codes count bytes of the buffer into the output and returns the number of bytes taken.
        /// </summary>
        internal int Write(byte[] buffer, int offset, int count)
        {
            if (mode == DeflateMode.Compress)
            {
                if (deflate == null)
                {
                    // zlib header: deflate with a 32K window, default level.
                    output.WriteByte(0x78);
                    output.WriteByte(0x9C);
                    deflate = new DeflateStream(output, CompressionMode.Compress, true);
                }
                for (int i = offset; i < offset + count; i++)
                {
                    adlerA = (adlerA + buffer[i]) % 65521;
                    adlerB = (adlerB + adlerA) % 65521;
                }
                deflate.Write(buffer, offset, count);
                deflate.Flush();
            }
            else
            {
                // Inflate works on the whole zlib stream received so far; only the bytes not yet
                // handed out are written.
                if (compressedInput == null)
                {
                    compressedInput = new MemoryStream();
                }
                compressedInput.Write(buffer, offset, count);
                MemoryStream decoded = new MemoryStream();
                compressedInput.Position = 2;
                try
                {
                    using (DeflateStream inflate = new DeflateStream(compressedInput, CompressionMode.Decompress, true))
                    {
                        byte[] chunk = new byte[65536];
                        int read;
                        while ((read = inflate.Read(chunk, 0, chunk.Length)) > 0)
                        {
                            decoded.Write(chunk, 0, read);
                        }
                    }
                }
                catch (InvalidDataException)
                {
                    // Data cut short: what could be decoded so far is kept.
                }
                compressedInput.Position = compressedInput.Length;
                if (decoded.Length > decodedCount)
                {
                    output.Write(decoded.GetBuffer(), (int)decodedCount, (int)(decoded.Length - decodedCount));
                    decodedCount = decoded.Length;
                }
            }
            return count;
        }

        /// <summary>
        /// Ends the coded data (compression writes the last block and the Adler-32 checksum).
        /// </summary>
        internal void Finish()
        {
            if (mode == DeflateMode.Compress)
            {
                if (deflate == null)
                {
                    Write(new byte[0], 0, 0);
                }
                deflate.Dispose();
                deflate = null;
                uint adler = (adlerB << 16) | adlerA;
                output.WriteByte((byte)(adler >> 24));
                output.WriteByte((byte)(adler >> 16));
                output.WriteByte((byte)(adler >> 8));
                output.WriteByte((byte)adler);
            }
        }

        /// <summary>
        /// Releases the coder; the output stream stays open.
        /// </summary>
        internal void Close()
        {
            output.Flush();
            compressedInput = null;
        }
    }
}
