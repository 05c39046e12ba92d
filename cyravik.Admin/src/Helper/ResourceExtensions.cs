/*
 * Extension methods that fetch a named object from a ResourceManager and write it out as bytes.
 * GetMemoryStream accepts byte arrays, bitmaps (encoded as PNG) and icons, while WriteToStream
 * accepts only bitmaps. Any other type, or a name that GetObject does not find, ends in an
 * InvalidCastException.
 */
using System.IO;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System;

namespace cyravik.Admin.Helper
{
    public static class ResourceExtensions
    {
        public static MemoryStream GetMemoryStream(this ResourceManager resourceManager, string name)
        {
            object resourceObj = resourceManager.GetObject(name);

            if (resourceObj is byte[])
            {
                // The stream wraps the returned array without copying it and cannot grow, and its
                // position starts at 0.
                return new MemoryStream((byte[])resourceObj);
            }
            else if (resourceObj is Bitmap)
            {
                MemoryStream ms = new MemoryStream();
                ((Bitmap)resourceObj).Save(ms, ImageFormat.Png);
                // After Save the position is at the end of the data, so callers must seek back to
                // 0 before reading.
                return ms;
            }
            else if (resourceObj is Icon)
            {
                MemoryStream ms = new MemoryStream();
                ((Icon)resourceObj).Save(ms);
                // The position again ends after the icon data.
                return ms;
            }

            throw new InvalidCastException("The specified resource is not a binary resource.");
        }

        public static void WriteToStream(this ResourceManager resourceManager, Stream outputStream, string name)
        {
            object resourceObj = resourceManager.GetObject(name);

            // PNG data is written at the output stream's current position; byte arrays and icons,
            // which GetMemoryStream handles, are rejected here.
            if (resourceObj is Bitmap)
            {
                ((Bitmap)resourceObj).Save(outputStream, ImageFormat.Png);
            }
            else
            {
                throw new InvalidCastException("The specified resource is not a binary resource.");
            }
        }
    }
}
