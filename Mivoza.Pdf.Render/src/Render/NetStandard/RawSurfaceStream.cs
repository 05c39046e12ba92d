/*
 * Base for streams that export surface bytes without expanding them to RGBA. WriteTo copies
 * everything from the current position to the end, then puts the position back where it was.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System.IO;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// RenderingSurface <-> Memory Stream. Supports converting rendering surface to rgba. buffer
    /// </summary>
    internal abstract class RawSurfaceStream : SurfaceStream
    {
        internal RawSurfaceStream(PdfRenderingSurface surface) : base(surface) 
        {
        }

        public override void WriteTo(Stream stream)
        {
            byte[] buffer = new byte[65536];
            int counter = buffer.Length;
            long position = this.Position;
            // The loop runs while each read fills the whole buffer; a short read, including 0, is
            // the last one.
            while (counter == (int)buffer.Length)
            {
                counter = this.Read(buffer, 0, buffer.Length);
                stream.Write(buffer, 0, counter);
            }
            // Restores the position, so WriteTo leaves the read cursor where it found it.
            Position = position;
        }
    }
}
