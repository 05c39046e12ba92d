/*
 * Deflate-compresses data into a stream supplied at construction by wrapping it in a FlateCoder in
 * compress mode. Compress can be called repeatedly to append sources. Finish must come last: it
 * finalizes and closes the coder, then rewinds the wrapped stream to its start.
 */
using System.IO;
using System.Xml.Serialization;

namespace Mivoza.Pdf.NetStandard
{
    internal class FlateCompressor
    {
        private System.IO.Stream variableToken;
        private FlateCoder rootSession;
        private byte[] userDataLength = new byte[16 * 1024];

        internal FlateCompressor(System.IO.Stream stream)
        {
            this.variableToken = stream;
            rootSession = new FlateCoder(stream, DeflateMode.Compress, ZlibCompressionLevel.activeHandler);
        }

        internal void Compress(System.IO.Stream stream)
        {
            // Copies in 16 KB chunks and stops once Read returns 0.
            int bytesRead = stream.Read(userDataLength, 0, userDataLength.Length);
            while (bytesRead > 0)
            {
                int result = rootSession.Write(userDataLength, 0, bytesRead);
                bytesRead = stream.Read(userDataLength, 0, userDataLength.Length);
            }
        }

        internal void Finish()
        {
            rootSession.Finish();
            rootSession.Close();
            // Setting Position requires a seekable stream.
            variableToken.Position = 0;
        }
    }
}
