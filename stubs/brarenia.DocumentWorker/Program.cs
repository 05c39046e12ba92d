// Stand-in for brarenia.DocumentWorker.exe (external tool, not in the repository): reads the job file the
// WordBookmarkReplacementAction writes and fills the bookmarks of a .docx with DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using brarenia.DocumentWorker.Config;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace brarenia.DocumentWorker
{
    internal static class Program
    {
        /// <summary>Exit codes as brareniaReturnValues; args[0] is the job file.</summary>
        private static int Main(string[] args)
        {
            if (args.Length == 0) return (int)brareniaReturnValues.NoStartparamerter;
            if (!File.Exists(args[0])) return (int)brareniaReturnValues.JsonFileNotFound;
            string json;
            try { json = File.ReadAllText(args[0]); }
            catch (IOException) { return (int)brareniaReturnValues.JsonFileNotRead; }
            if (string.IsNullOrWhiteSpace(json)) return (int)brareniaReturnValues.JsonFileEmpty;

            brareniaDocumentWorkerValues job;
            try { job = brareniaDocumentWorkerValues.ToClass(json); }
            catch (Exception) { return (int)brareniaReturnValues.DeserializeFromString; }
            if (job == null) return (int)brareniaReturnValues.DeserializeFromString;
            if (!File.Exists(job.InputFile)) return (int)brareniaReturnValues.InputfileWasNotFound;
            if (job.FileType != brareniaOutPutFileType.Default && job.FileType != brareniaOutPutFileType.DOCX)
            {
                Console.Error.WriteLine("Conversion to {0} needs an office server; none is available.", job.FileType);
                return (int)brareniaReturnValues.ErrorOnCreateDocumentServer;
            }

            try { File.Copy(job.InputFile, job.OutputFileName, true); }
            catch (Exception) { return (int)brareniaReturnValues.ErrorCreateOutputFile; }

            try
            {
                var values = (job.Bookmarks ?? new List<brareniaBookmarkValue>())
                    .Where(b => !string.IsNullOrEmpty(b.FieldName))
                    .GroupBy(b => b.FieldName, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
                using (WordprocessingDocument doc = WordprocessingDocument.Open(job.OutputFileName, true))
                {
                    var parts = new List<OpenXmlPart>();
                    if (job.ReplaceBookmarkBody) parts.Add(doc.MainDocumentPart);
                    if (job.ReplaceBookmarkHeader) parts.AddRange(doc.MainDocumentPart.HeaderParts);
                    if (job.ReplaceBookmarkFooter) parts.AddRange(doc.MainDocumentPart.FooterParts);
                    foreach (OpenXmlPart part in parts)
                    {
                        foreach (BookmarkStart start in part.RootElement.Descendants<BookmarkStart>().ToList())
                        {
                            brareniaBookmarkValue value;
                            if (start.Name != null && values.TryGetValue(start.Name.Value, out value))
                                FillBookmark(start, Text(value));
                        }
                        part.RootElement.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return (int)brareniaReturnValues.ErrorOnRepalceBookmarks;
            }
            return (int)brareniaReturnValues.OK;
        }

        /// <summary>Replaces the runs between the bookmark's start and its end (same paragraph) by one run with the text.</summary>
        private static void FillBookmark(BookmarkStart start, string text)
        {
            OpenXmlElement next = start.NextSibling();
            while (next != null && !(next is BookmarkEnd end && end.Id?.Value == start.Id?.Value))
            {
                OpenXmlElement after = next.NextSibling();
                if (next is Run) next.Remove();
                next = after;
            }
            start.InsertAfterSelf(new Run(new Text(text ?? string.Empty) { Space = SpaceProcessingModeValues.Preserve }));
        }

        private static string Text(brareniaBookmarkValue value)
        {
            switch (value.BrareniaFieldType)
            {
                case brareniaFieldType.number:
                    return value.FieldValueNumeric?.ToString(CultureInfo.CurrentCulture);
                case brareniaFieldType.currency:
                    return value.FieldValueCurrency?.ToString("N2", CultureInfo.CurrentCulture);
                case brareniaFieldType.dateTime:
                    return value.FieldValueDateTime?.ToString("d", CultureInfo.CurrentCulture);
                case brareniaFieldType.boolean:
                    return value.FieldValueBool?.ToString();
                case brareniaFieldType.picture:
                    return string.Empty;
                default:
                    return value.FieldValueString;
            }
        }
    }
}
