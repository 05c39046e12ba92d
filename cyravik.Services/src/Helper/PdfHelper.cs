using Ionic.Zip;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using System.IO;
using System.Linq;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Diese Klasse wird verwendet um PDF zu bearbeiten.
    /// </summary>
    public class PdfHelper
    {
        /// <summary>
        /// Liefert die Seitenanzahl der PDF-Datei.
        /// </summary>
        /// <param name="fileName">Der Dateiname der PDF-Datei.</param>
        /// <returns>Die Anzahl der Seiten.</returns>
        public static int GetPageCount(string fileName)
        {
            int pageCount = 0;
            // FileShare.ReadWrite lets the count be read while another process still has the file
            // open for writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                //read existing file
                PdfFile inputDoc = new PdfFile(fs);
                pageCount = inputDoc.PageCount;
                fs.Close();
            }
            return pageCount;
        }

        /// <summary>
        /// Erstellt ein PDF-Dokument aus dem duScan Format. (Einzelne Bilder im Archiv)
        /// </summary>
        /// <param name="dvScanZipFile">Die DvScan Datei.</param>
        /// <returns>Die PDF-Datei.</returns>
        public static string GetPdfFromDvScanZipFile(string dvScanZipFile)
        {
            PdfFixedDocument doc = new PdfFixedDocument();
            string fileName;
            using (ZipFile zip = ZipFile.Read(dvScanZipFile))
            {
                // Pages follow the default string order of entry names, so "10.jpg" sorts before
                // "2.jpg". Names need zero padding to keep the page order.
                var entries = from file in zip.Entries
                              orderby file.FileName
                              select file;

                foreach (ZipEntry ze in entries)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ze.Extract(ms);
                        ms.Position = 0;
                        PdfImage img = PdfImage.Load(ms);
                        PdfPage page = doc.Pages.Add();

                        // Each page takes the image's size, and the image fills it from the
                        // origin, so no scaling or margin is applied.
                        page.Width = img.Width;
                        page.Height = img.Height;
                        page.Graphics.DrawImage(img, 0, 0, page.Width, page.Height);
                    }
                }
            }

            // GetTempFileName already creates the empty file, which FileMode.Create then
            // overwrites. The caller owns the returned file and must delete it.
            fileName = Path.GetTempFileName();
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                doc.Save(fs, true);
                fs.Close();
            }

            return fileName;
        }
    }
}
