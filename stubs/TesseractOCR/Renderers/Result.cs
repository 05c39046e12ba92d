// Stand-in for TesseractOCR (the .NET Tesseract wrapper, not served): the searchable-PDF renderer.
// The pages added between BeginDocument and the end of that document are recognised by one run of
// Debian's tesseract command, which writes <outputbase>.pdf.
using System;
using System.Collections.Generic;
using System.IO;

namespace TesseractOCR.Renderers
{
    public class Result : IDisposable
    {
        private readonly string _outputBase;
        private readonly bool _textOnly;
        private readonly List<string> _pageImages = new List<string>();
        private Engine _engine;

        private Result(string outputBase, bool textOnly)
        {
            _outputBase = outputBase;
            _textOnly = textOnly;
        }

        /// <summary>
        /// A renderer writing outputBase + ".pdf"; textOnly gives a PDF holding only the invisible
        /// text layer (to lay over an original page). The font tesseract embeds (pdf.ttf) is taken
        /// from its data folder.
        /// </summary>
        public static Result CreatePdfRenderer(string outputBase, string fontDirectory, bool textOnly)
        {
            return new Result(outputBase, textOnly);
        }

        public IDisposable BeginDocument(string title)
        {
            _pageImages.Clear();
            return new Document(this, title);
        }

        public bool AddPage(Page page)
        {
            _engine = page.Engine;
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.Copy(page.ImageFile, copy);
            _pageImages.Add(copy);
            return true;
        }

        private void EndDocument(string title)
        {
            if (_pageImages.Count == 0)
                return;
            string list = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(list, _pageImages);
                _engine.Run(list, _outputBase, Enums.PageSegMode.Auto,
                    string.Format(" -c tessedit_create_pdf=1 -c tessedit_create_txt=0 -c textonly_pdf={0}", _textOnly ? 1 : 0));
            }
            finally
            {
                File.Delete(list);
                foreach (string image in _pageImages)
                    File.Delete(image);
                _pageImages.Clear();
            }
        }

        public void Dispose()
        {
        }

        private class Document : IDisposable
        {
            private readonly Result _result;
            private readonly string _title;

            internal Document(Result result, string title)
            {
                _result = result;
                _title = title;
            }

            public void Dispose()
            {
                _result.EndDocument(_title);
            }
        }
    }
}
