/*
 * Extension methods on ResourceManager that turn a named resource into stream data: byte arrays
 * are wrapped as they are, bitmaps are encoded as PNG and icons are saved in icon format. Any
 * other type, including null for a missing name, ends in InvalidCastException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;

namespace cyravik.Client.Helper
{
    using System;
    using System.Resources;
    using System.IO;
    using System.Drawing;

    public static class ResourceExtensions
    {

        public static MemoryStream GetMemoryStream(this ResourceManager resourceManager, string name)
        {
            var obj = resourceManager.GetObject(name);

            if (obj is Byte[])
            {
                return new MemoryStream((Byte[])obj);
            }
            if (obj is Bitmap)
            {
                var ms = new MemoryStream();
                ((Bitmap)obj).Save(ms, ImageFormat.Png);
                // After Save the stream's position sits at its end, unlike the byte-array case, so
                // callers must seek to zero before reading.
                return ms;
            }
            if (obj is Icon)
            {
                var ms = new MemoryStream();
                ((Icon)obj).Save(ms);
                return ms;
            }
            else
            {
                throw new InvalidCastException("The specified resource is not a binary resource.");
            }
        }

        public static void WriteToStream(this ResourceManager resourceManager, Stream outputStream, string name)
        {
            var obj = resourceManager.GetObject(name);
            // Only bitmaps are accepted here; byte arrays and icons also throw.
            if (obj is Bitmap)
            {
                ((Bitmap)obj).Save(outputStream, ImageFormat.Png);
            }
            else
            {
                throw new InvalidCastException("The specified resource is not a binary resource.");
            }
        }
    }

}
