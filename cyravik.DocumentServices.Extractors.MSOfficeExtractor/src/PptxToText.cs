using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace PptxToText
{
    /// <summary>
    /// Reads the text of a PowerPoint 2007+ presentation (.pptx) with the Open XML SDK.
    /// </summary>
    public static class PptxToText
    {
        /// <summary>
        /// The slides in show order, one line per text paragraph, then the slide's notes.
        /// </summary>
        public static string ConvertPptxToText(string fileName)
        {
            StringBuilder sb = new StringBuilder();
            using (PresentationDocument doc = PresentationDocument.Open(fileName, false))
            {
                PresentationPart presentation = doc.PresentationPart;
                P.SlideIdList slideIds = presentation?.Presentation?.SlideIdList;
                if (slideIds == null)
                    return string.Empty;

                foreach (P.SlideId slideId in slideIds.Elements<P.SlideId>())
                {
                    SlidePart slide = (SlidePart)presentation.GetPartById(slideId.RelationshipId);
                    foreach (A.Paragraph p in slide.Slide.Descendants<A.Paragraph>())
                        sb.AppendLine(string.Concat(p.Descendants<A.Text>().Select(t => t.Text)));

                    if (slide.NotesSlidePart != null)
                        foreach (A.Paragraph p in slide.NotesSlidePart.NotesSlide.Descendants<A.Paragraph>())
                            sb.AppendLine(string.Concat(p.Descendants<A.Text>().Select(t => t.Text)));
                }
            }
            return sb.ToString();
        }
    }
}
