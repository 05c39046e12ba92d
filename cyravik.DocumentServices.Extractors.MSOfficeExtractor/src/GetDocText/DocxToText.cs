using System;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace GetDocText.Doc
{
    /// <summary>
    /// Reads the text of a Word 2007+ document (.docx) with the Open XML SDK: one line per
    /// paragraph of the body, table cells included, in document order.
    /// </summary>
    public class DocxToText
    {
        private readonly string _fileName;

        public DocxToText(string fileName)
        {
            _fileName = fileName;
        }

        public string ExtractText()
        {
            StringBuilder sb = new StringBuilder();
            using (WordprocessingDocument doc = WordprocessingDocument.Open(_fileName, false))
            {
                W.Body body = doc.MainDocumentPart?.Document?.Body;
                if (body == null)
                    return string.Empty;

                foreach (W.Paragraph p in body.Descendants<W.Paragraph>())
                    sb.AppendLine(p.InnerText);
            }
            return sb.ToString();
        }
    }
}
