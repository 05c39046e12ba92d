/*
 * Extension methods that take a named resource from a ResourceManager and expose it as bytes. One
 * returns a MemoryStream built from a byte array, a bitmap or an icon. The other writes a bitmap
 * as PNG into a stream the caller supplies.
 */
namespace cyravik.SetupUI
{
    using System;
    using System.IO;

    public static class Extensions
    {
        public static MemoryStream GetMemoryStream(this System.Resources.ResourceManager resourceManager, string name)
        {
            // GetObject returns null for a missing name, which matches no case and ends in the
            // InvalidCastException.
            var obj = resourceManager.GetObject(name);

            if (obj is byte[])
                return new MemoryStream((byte[])obj);
            else if (obj is System.Drawing.Bitmap)
            {
                // After Save the stream position sits at the end, so a caller must seek to 0
                // before reading. The byte-array case starts at 0.
                var ms = new MemoryStream();
                ((System.Drawing.Bitmap)obj).Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms;
            }
            else if (obj is System.Drawing.Icon)
            {
                var ms = new MemoryStream();
                ((System.Drawing.Icon)obj).Save(ms);
                return ms;
            }
            else
                throw new InvalidCastException("The specified resource is not a binary resource.");
        }


        public static void WriteToStream(this System.Resources.ResourceManager resourceManager, System.IO.Stream outputStream, string name)
        {
            var obj = resourceManager.GetObject(name);

            // Only bitmaps are handled here, so byte arrays and icons, which GetMemoryStream
            // accepts, throw.
            if (obj is System.Drawing.Bitmap)
                ((System.Drawing.Bitmap)obj).Save(outputStream, System.Drawing.Imaging.ImageFormat.Png);
            else
                throw new InvalidCastException("The specified resource is not a binary resource.");
        }
    }
}
