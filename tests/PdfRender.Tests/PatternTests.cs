using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Rendering;
using Xunit;

namespace PdfRender.Tests
{
    /// <summary>
    /// Tiling patterns on a hand-written one-page PDF, rendered through PdfPageRenderer.
    /// </summary>
    public class PatternTests
    {
        // A 200 x 200 point page like RenderTests.PageWithContent; the extra objects are numbered
        // from 5 (a pattern is a stream, so it cannot be written inline in the resources).
        private static PdfFixedDocument PageWithObjects(string resources, string content, params string[] extra)
        {
            List<string> objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 200] /Resources " + resources + " /Contents 4 0 R >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
            };
            objects.AddRange(extra);
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(pdf.ToString())));
        }

        [Fact]
        public void HalfTransparentPatternFillLetsTheBackdropThrough()
        {
            // A tiling pattern of solid blue, filled with /ca 0.5 over the white page.
            string tile = "0 0 1 rg 0 0 10 10 re f";
            PdfFixedDocument document = PageWithObjects(
                "<< /Pattern << /P0 5 0 R >> /ExtGState << /GS0 << /ca 0.5 >> >> >>",
                "/GS0 gs /Pattern cs /P0 scn 50 50 100 100 re f",
                "<< /Type /Pattern /PatternType 1 /PaintType 1 /TilingType 1 /BBox [0 0 10 10] /XStep 10 /YStep 10 /Resources << >> /Length " +
                    tile.Length + " >>\nstream\n" + tile + "\nendstream");

            MemoryStream png = new MemoryStream();
            new PdfPageRenderer(document.Pages[0]).ConvertPageToImage(72, png, PdfPageImageFormat.Png);
            using (Bitmap bitmap = new Bitmap(png))
            {
                Color color = bitmap.GetPixel(100, 100);
                Assert.InRange(color.R, 125, 130);
                Assert.InRange(color.G, 125, 130);
                Assert.Equal(255, color.B);
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(20, 20).ToArgb());
            }
        }
    }
}
