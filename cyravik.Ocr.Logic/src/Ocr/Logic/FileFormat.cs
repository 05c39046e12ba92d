/*
 * Lists file formats as numbered values, with None as zero and three PDF variants.
 */
namespace cyravik.Ocr.Logic
{
    public enum FileFormat
    {
        None = 0,
        PdfUndefined = 1,
        PdfWithText = 2,
        PdfScannedBw = 3,
        Tif = 4,
        Jpg = 5,
        Png = 6,
        Bmp = 7,
    }
}
