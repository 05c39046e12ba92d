using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using cyravik.Client.ScanModule.Models;
using Mivoza.Pdf;

namespace cyravik.Client.ScanModule.Helpers
{
    /// <summary>
    /// Builds one PDF file from page files: single-page PDFs are appended as they are, TIFF and PNG pages become one
    /// PDF page each (converted with LibTiff.NET's Tiff2Pdf, the image data Flate-compressed). The file is written
    /// when the document is finished.
    /// </summary>
    public class TifToPdf
    {
        private readonly string _pdfFile;
        private readonly bool _deleteSourceFiles;
        private PdfFixedDocument _document = null;

        /// <param name="pdfFile">The PDF file to write, replaced if it exists.</param>
        /// <param name="deleteSourceFiles">Delete each page file once it is appended (the callers clean up themselves).</param>
        public TifToPdf(string pdfFile, bool deleteSourceFiles)
        {
            _pdfFile = pdfFile;
            _deleteSourceFiles = deleteSourceFiles;
        }

        public void StartPdfADocument()
        {
            _document = new PdfFixedDocument();
        }

        public void AppendPdf(string pdfFile)
        {
            _document.AppendFile(pdfFile);
            DeleteSource(pdfFile);
        }

        public void AppendImage(string imageFile, ImageType imageType)
        {
            string tiffFile = imageFile;
            string pagePdf = Path.GetTempFileName();
            try
            {
                if (imageType != ImageType.TIFF)
                {
                    tiffFile = Path.GetTempFileName();
                    using (Image image = Image.FromFile(imageFile))
                    {
                        var codec = ImageCodecInfo.GetImageEncoders().First(i => i.MimeType == "image/tiff");
                        using (var parameters = new EncoderParameters(1))
                        {
                            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression,
                                (long)(image.PixelFormat == PixelFormat.Format1bppIndexed ? EncoderValue.CompressionCCITT4 : EncoderValue.CompressionLZW));
                            image.Save(tiffFile, codec, parameters);
                        }
                    }
                }

                BitMiracle.Tiff2Pdf.Program.Main(new[] { "-z", "-o", pagePdf, tiffFile });
                _document.AppendFile(pagePdf);
            }
            finally
            {
                if (tiffFile != imageFile && File.Exists(tiffFile))
                    File.Delete(tiffFile);
                if (File.Exists(pagePdf))
                    File.Delete(pagePdf);
            }
            DeleteSource(imageFile);
        }

        public void FinishPdfADocument()
        {
            _document.Save(_pdfFile);
            _document = null;
        }

        private void DeleteSource(string file)
        {
            if (_deleteSourceFiles && File.Exists(file))
                FileSystemHelper.TryFileDelete(file);
        }
    }
}
