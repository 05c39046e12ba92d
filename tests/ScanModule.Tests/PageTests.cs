using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModule.Workers;
using Mivoza.Pdf;
using Xunit;

namespace ScanModule.Tests
{
    public class PageTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "scanmodule-tests-" + Guid.NewGuid().ToString("N"));

        public PageTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>A 40 x 20 page, black in its left half.</summary>
        private string WritePage(string name, ImageFormat format)
        {
            string file = Path.Combine(_dir, name);
            using (var bitmap = new Bitmap(40, 20))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 0, 0, 20, 20);
                }
                bitmap.Save(file, format);
            }
            return file;
        }

        [Fact]
        public void SelectedTiffPngAndPdfPagesAreRotatedRight()
        {
            string tif = WritePage("page1.tif", ImageFormat.Tiff);
            string png = WritePage("page2.png", ImageFormat.Png);
            string untouched = WritePage("page3.png", ImageFormat.Png);
            string pdf = Path.Combine(_dir, "page4.pdf");
            var document = new PdfFixedDocument();
            document.Pages.Add(new PdfPage());
            document.Save(pdf);
            var pages = new ObservableCollection<SinglePage>
            {
                new SinglePage { PageType = PageTypes.Tif, SourceFile = tif, LargeImageFile = tif, IsSelected = true },
                new SinglePage { PageType = PageTypes.Png, SourceFile = png, LargeImageFile = png, IsSelected = true },
                new SinglePage { PageType = PageTypes.Png, SourceFile = untouched, LargeImageFile = untouched },
                new SinglePage { PageType = PageTypes.Pdf, SourceFile = pdf, IsSelected = true },
            };
            var progress = new List<BatchPageEventArgs>();
            var bw = new BackgroundWorker { WorkerReportsProgress = true };
            bw.ProgressChanged += (s, e) => progress.Add((BatchPageEventArgs)e.UserState);

            new RotatePagesWorker(bw, pages).RotatePages(RotatePagesWorker.RotationStyle.Rotate90DegreesRight);

            foreach (var file in new[] { tif, png })
            {
                using (var image = new Bitmap(new MemoryStream(File.ReadAllBytes(file))))
                {
                    Assert.Equal(new Size(20, 40), image.Size);
                    // Turned clockwise: the black left half is now the upper half.
                    Assert.Equal(Color.Black.ToArgb(), image.GetPixel(10, 5).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), image.GetPixel(10, 35).ToArgb());
                }
            }
            using (var image = new Bitmap(new MemoryStream(File.ReadAllBytes(untouched))))
                Assert.Equal(new Size(40, 20), image.Size);
            Assert.Equal(90, new PdfFixedDocument(pdf).Pages[0].Rotation);
            Assert.Equal(new[] { 0, 1, 3 }, progress.ConvertAll(p => p.PageIndexInThumbnailList));
            Assert.All(progress, p => Assert.Equal(3, p.TotalPages));
        }

        private static SinglePage PageWithBarcode(string value, bool first)
        {
            var page = new SinglePage { IsSelected = true, IsDocumentPage = true, IsFirstDocumentPage = first, IsLastDocumentPage = first };
            page.AddValues(new Dictionary<string, string> { { "DOKNR", value } });
            return page;
        }

        [Fact]
        public void PageCheckFindsABarcodeOutOfItsRowAndTheAutoFixSortsItBack()
        {
            var a1 = PageWithBarcode("A", true);
            var b = PageWithBarcode("B", true);
            var a2 = PageWithBarcode("A", true);
            var blank = new SinglePage { IsSelected = true, IsBlankDocumentPage = true };
            var pages = new ObservableCollection<SinglePage> { a1, b, a2, blank };
            var worker = new PageCheckWorker(null, pages);

            PageCheckResult result = worker.RunPageCheck();
            Assert.Equal(3, result.PagesWithBarcodeCount);
            Assert.Equal(1, result.BlankPagesCount);
            Assert.Equal(new List<(int, int)> { (2, 0) }, result.BarcodesNotInARow);
            Assert.False(result.PageCheckResultIsClean);

            worker.SortSelectedPages();
            Assert.Equal(new[] { a1, a2, b, blank }, pages);
            Assert.False(a1.IsLastDocumentPage);
            Assert.True(a2.IsLastDocumentPage);
            Assert.False(a2.IsFirstDocumentPage);
        }
    }
}
