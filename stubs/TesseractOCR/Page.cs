// Stand-in for TesseractOCR (the .NET Tesseract wrapper, not served): one image given to the
// engine, kept as a PNG file for the tesseract command.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using TesseractOCR.Enums;

namespace TesseractOCR
{
    public class Page : IDisposable
    {
        internal Page(Engine engine, Pix.Image image, PageSegMode pageSegMode, string inputName)
        {
            Engine = engine;
            PageSegMode = pageSegMode;
            InputName = inputName;
            ImageFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            image.Save(ImageFile, ImageFormat.Png);
        }

        internal Engine Engine { get; private set; }
        internal PageSegMode PageSegMode { get; private set; }
        internal string InputName { get; private set; }
        internal string ImageFile { get; private set; }

        /// <summary>
        /// Tesseract's orientation and script detection (psm 0): the orientation of the text in
        /// degrees clockwise, the script, and the confidence of each.
        /// </summary>
        public void DetectOrientationAndScript(out int orientation, out float orientationConfidence,
            out ScriptName script, out float scriptConfidence)
        {
            string output = Engine.Run(ImageFile, null, PageSegMode.OsdOnly, "");

            Match degrees = Regex.Match(output, @"Orientation in degrees:\s*(\d+)");
            if (!degrees.Success)
                throw new TesseractException("Failed to detect image orientation");

            orientation = int.Parse(degrees.Groups[1].Value, CultureInfo.InvariantCulture);
            orientationConfidence = ReadFloat(output, "Orientation confidence");
            scriptConfidence = ReadFloat(output, "Script confidence");
            ScriptName parsed;
            Match name = Regex.Match(output, @"Script:\s*(\w+)");
            script = name.Success && Enum.TryParse(name.Groups[1].Value, true, out parsed) ? parsed : ScriptName.Unknown;
        }

        private static float ReadFloat(string output, string key)
        {
            Match m = Regex.Match(output, key + @":\s*([-\d.]+)");
            return m.Success ? float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0f;
        }

        public void Dispose()
        {
            if (File.Exists(ImageFile))
                File.Delete(ImageFile);
        }
    }
}
