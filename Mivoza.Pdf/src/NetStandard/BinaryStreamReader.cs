/*
 * Base reader over a stream: the raw byte reads are shared, while the numeric reads here return -1
 * or 0 and get their byte order from the big- and little-endian subclasses.
 */
using System;
using System.Runtime.CompilerServices;

namespace Mivoza.Pdf.NetStandard
{
    internal class BinaryStreamReader
    {
        /// <summary>
        /// Protected so that subclasses can read from the same stream directly.
        /// </summary>
        protected System.IO.Stream baseStream;

        internal BinaryStreamReader(System.IO.Stream stream)
        {
            this.baseStream = stream;
        }

        internal System.IO.Stream BaseStream
        {
            get { return this.baseStream; }
        }

        internal virtual int ReadByte()
        {
            // Returns the byte as 0–255, or -1 at end of stream.
            return this.baseStream.ReadByte();
        }

        internal byte[] ReadBytes(int count)
        {
            byte[] buffer = new byte[count];
            // Makes a single Read call, so fewer than count bytes may come back.
            int bytesRead = this.baseStream.Read(buffer, 0, buffer.Length);
            // When nothing is read, at end of stream or for count 0, the result is null rather
            // than an empty array; a partial read gives an array trimmed to the bytes actually
            // read.
            if (bytesRead <= 0)
            {
                return null;
            }
            if (bytesRead != count)
            {
                byte[] array2 = new byte[bytesRead];
                System.Buffer.BlockCopy(buffer, 0, array2, 0, bytesRead);
                buffer = array2;
            }
            return buffer;
        }

        internal virtual short ReadInt16() { return -1; }

        internal virtual ushort ReadUInt16() { return 0; }

        internal virtual int ReadInt32() { return -1; }

        internal virtual uint ReadUInt32() { return 0; }
    }
}
