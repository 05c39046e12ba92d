using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Diese Klasse wird verwendet um Tif Bilder zu bearbeiten.
    /// </summary>
    public class TifHelper
    {
        /// <summary>
        /// Liefert die Bildanzahl der Tif-Datei.
        /// </summary>
        /// <param name="fileName">Der Dateiname der Tif-Datei.</param>
        /// <returns>Die Anzahl der Bilder, 0 bei einem Fehler.</returns>
        public static int GetPageCount(string fileName)
        {
            int pageCount = 0;
            // Any failure, including a missing file or non-image data, returns 0.
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    BinaryReader br = new BinaryReader(fs);

                    // The whole file is copied into memory so the image never holds the file
                    // handle. The file must fit the (int) length, which means under 2 GB.
                    byte[] imageAsBytes = br.ReadBytes((int)fs.Length);
                    br.Close();

                    Image img = Image.FromStream(new MemoryStream(imageAsBytes));
                    pageCount = img.GetFrameCount(FrameDimension.Page);
                    fs.Close();
                    img.Dispose();
                }
            }
            catch (Exception)
            {
            }

            return pageCount;
        }
    }
}
