// Stand-in part of O2S PDFView4NET (no registry serves it): draws one page into a rectangle - a white
// sheet, the page text at its positions, and the notice of an unregistered (evaluation) library.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace O2S.Components.PDFView4NET
{
    internal static class PDFPageRenderer
    {
        internal const string EvaluationNotice = "PDFView4NET - unregistered (evaluation) version";

        /// <summary>Draws the page into dest, which has the rotated page's proportions.</summary>
        public static void Draw(Graphics g, PDFPage page, Rectangle dest)
        {
            g.FillRectangle(Brushes.White, dest);
            g.DrawRectangle(Pens.Black, dest);
            GraphicsState state = g.Save();
            g.SetClip(dest);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            ApplyPageTransform(g, page, dest);
            foreach (PDFTextChar c in page.Chars)
            {
                if (string.IsNullOrEmpty(c.Value) || c.FontSize < 0.5f) continue;
                using (Font f = new Font(FontFamily.GenericSansSerif, c.FontSize, GraphicsUnit.Pixel))
                {
                    g.DrawString(c.Value, f, Brushes.Black, c.X, c.Y - c.FontSize * 0.9f, StringFormat.GenericTypographic);
                }
            }
            g.Restore(state);
            using (Font f = new Font(FontFamily.GenericSansSerif, 10f, GraphicsUnit.Pixel))
            {
                g.DrawString(EvaluationNotice, f, Brushes.Red, dest.Left + 4, dest.Top + 4);
            }
        }

        /// <summary>Maps a box in page points (origin top left, unrotated) to device coordinates.</summary>
        public static RectangleF ToDevice(PDFPage page, RectangleF box, Rectangle dest)
        {
            using (Matrix m = PageMatrix(page, dest))
            {
                PointF[] pts = { new PointF(box.Left, box.Top), new PointF(box.Right, box.Bottom) };
                m.TransformPoints(pts);
                return RectangleF.FromLTRB(Math.Min(pts[0].X, pts[1].X), Math.Min(pts[0].Y, pts[1].Y), Math.Max(pts[0].X, pts[1].X), Math.Max(pts[0].Y, pts[1].Y));
            }
        }

        private static void ApplyPageTransform(Graphics g, PDFPage page, Rectangle dest)
        {
            using (Matrix m = PageMatrix(page, dest))
                g.MultiplyTransform(m);
        }

        private static Matrix PageMatrix(PDFPage page, Rectangle dest)
        {
            int rotation = (int)page.Rotation;
            bool turned = rotation == 90 || rotation == 270;
            float scale = (float)((turned ? dest.Width : dest.Height) / page.Height);
            Matrix m = new Matrix();
            m.Translate(dest.Left + dest.Width / 2f, dest.Top + dest.Height / 2f);
            m.Rotate(rotation);
            m.Scale(scale, scale);
            m.Translate(-(float)page.Width / 2f, -(float)page.Height / 2f);
            return m;
        }
    }
}
