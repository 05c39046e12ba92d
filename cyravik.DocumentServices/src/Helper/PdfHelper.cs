using cyravik.DocumentServices.Licensing;
using System;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace cyravik.DocumentServices.Helper
{
    class PdfHelper
    {
        /// <summary>
        /// A file counts as valid only if Mivoza can parse it. Any exception, including one while
        /// opening the file, gives false.
        /// </summary>
        internal static bool IsValidPdf(string filePath)
        {
            try
            {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    PdfFile sourcePdf = new PdfFile(fs);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
