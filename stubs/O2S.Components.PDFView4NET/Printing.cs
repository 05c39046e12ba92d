// Stand-in for O2S PDFView4NET's printing (PDFPrintSettings), which no registry serves: prints the
// pages through a WinForms PrintDocument, drawn as on screen.
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace O2S.Components.PDFView4NET.Printing
{
    public class PDFPrintSettings
    {
        public PDFPrintSettings(PrinterSettings printerSettings)
        {
            this.PrinterSettings = printerSettings;
            this.BitmapPrintResolution = 300;
        }

        public PrinterSettings PrinterSettings { get; private set; }

        public int BitmapPrintResolution { get; set; }

        public bool AutoRotate { get; set; }

        public string DocumentName { get; set; }
    }
}

namespace O2S.Components.PDFView4NET
{
    internal static class PDFPrinter
    {
        public static void Print(PDFDocument document, Printing.PDFPrintSettings settings)
        {
            int first = 0, last = document.PageCount - 1;
            if (settings.PrinterSettings.PrintRange == PrintRange.SomePages)
            {
                first = Math.Max(0, settings.PrinterSettings.FromPage - 1);
                last = Math.Min(last, settings.PrinterSettings.ToPage - 1);
            }
            int current = first;
            using (PrintDocument pd = new PrintDocument())
            {
                pd.PrinterSettings = settings.PrinterSettings;
                pd.DocumentName = settings.DocumentName ?? document.FileName;
                pd.PrintPage += delegate (object sender, PrintPageEventArgs e)
                {
                    PDFPage page = document.Pages[current];
                    bool turned = page.Rotation == PDFPageRotation.Rotate90 || page.Rotation == PDFPageRotation.Rotate270;
                    double w = turned ? page.Height : page.Width, h = turned ? page.Width : page.Height;
                    if (settings.AutoRotate && (w > h) != (e.MarginBounds.Width > e.MarginBounds.Height))
                        e.PageSettings.Landscape = !e.PageSettings.Landscape;
                    double scale = Math.Min(e.MarginBounds.Width / w, e.MarginBounds.Height / h);
                    PDFPageRenderer.Draw(e.Graphics, page, new Rectangle(e.MarginBounds.Left, e.MarginBounds.Top, (int)(w * scale), (int)(h * scale)));
                    current++;
                    e.HasMorePages = current <= last;
                };
                if (first <= last) pd.Print();
            }
        }
    }
}
