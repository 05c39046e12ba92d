// Stand-in for BitMiracle.Jpeg2k: the licence manager and the image types 049 (Mivoza.Pdf PaneToken) calls.
// SetLicense refuses every key (the code only carries a placeholder), as the unlicensed library does, so a
// JPX image is never decoded; J2kImage reads the codestream header (size, components, colour space) itself.
using System;
using System.Collections.Generic;
using System.IO;

namespace BitMiracle.Jpeg2k
{
    public static class LicenseManager
    {
        /// <summary>
        /// Refuses the key: no valid licence exists here.
        /// </summary>
        public static void SetLicense(string key, string owner)
        {
            throw new InvalidOperationException("BitMiracle.Jpeg2k: the licence key is not valid.");
        }
    }

    public enum J2kColorSpace
    {
        Unknown,
        Srgb,
        Gray,
        Cmyk,
        Sycc
    }

    public class J2kOpenOptions
    {
        public bool IgnoreColorInformation { get; set; }
    }

    public class J2kDecodingOptions
    {
        public bool UpsampleComponents { get; set; }
    }

    public class J2kComponentInfo
    {
        public int BitDepth { get; internal set; }
    }

    public class J2kPixels
    {
        private readonly int[] values;

        internal J2kPixels(int[] values)
        {
            this.values = values;
        }

        public int Count
        {
            get { return values.Length; }
        }

        public int this[int index]
        {
            get { return values[index]; }
        }
    }

    public class J2kComponent
    {
        private readonly J2kPixels pixels;

        internal J2kComponent(J2kPixels pixels)
        {
            this.pixels = pixels;
        }

        public J2kPixels GetPixels()
        {
            return pixels;
        }
    }

    public class J2kImageData
    {
        public IList<J2kComponent> Components { get; internal set; }
    }

    /// <summary>
    /// A JPEG 2000 image (JP2 file or raw codestream).
    /// </summary>
    public class J2kImage : IDisposable
    {
        private readonly List<J2kComponentInfo> components = new List<J2kComponentInfo>();

        public J2kImage(Stream input) : this(input, new J2kOpenOptions())
        {
        }

        public J2kImage(Stream input, J2kOpenOptions options)
        {
            byte[] data = new byte[input.Length - input.Position];
            input.Read(data, 0, data.Length);
            ColorSpace = J2kColorSpace.Unknown;

            // The SIZ marker (FF 51) of the codestream gives the image and component sizes.
            for (int i = 0; i + 40 < data.Length; i++)
            {
                if (data[i] == 0xFF && data[i + 1] == 0x51)
                {
                    int xsiz = ReadInt(data, i + 6), ysiz = ReadInt(data, i + 10);
                    int xosiz = ReadInt(data, i + 14), yosiz = ReadInt(data, i + 18);
                    Width = xsiz - xosiz;
                    Height = ysiz - yosiz;
                    int count = (data[i + 38] << 8) | data[i + 39];
                    for (int c = 0; c < count && i + 40 + 3 * c < data.Length; c++)
                    {
                        components.Add(new J2kComponentInfo { BitDepth = (data[i + 40 + 3 * c] & 0x7F) + 1 });
                    }
                    break;
                }
            }
            if (!options.IgnoreColorInformation)
            {
                ColorSpace = components.Count >= 4 ? J2kColorSpace.Cmyk : (components.Count >= 3 ? J2kColorSpace.Srgb : J2kColorSpace.Gray);
            }
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public IList<J2kComponentInfo> ComponentsInfo
        {
            get { return components; }
        }

        public J2kColorSpace ColorSpace { get; private set; }

        /// <summary>
        /// Decoding needs the licensed library.
        /// </summary>
        public J2kImageData Decode(J2kDecodingOptions options)
        {
            throw new InvalidOperationException("BitMiracle.Jpeg2k: decoding needs a licence.");
        }

        public void Dispose()
        {
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }
}
