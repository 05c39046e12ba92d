using System.Collections.Generic;
using System.Globalization;

namespace IExtractor
{
    /// <summary>
    /// A text extractor plug-in. DocumentServicesHost loads every class implementing it from the
    /// assemblies in Extractors/ (clsSettings.ExtractorDLLPattern) and picks one by the file
    /// extension of a version (FileExtensions: upper case, without the dot).
    /// </summary>
    public interface IExtractor
    {
        string[] FileExtensions { get; }

        bool CanProcessLanguage { get; }
        bool CanCreateSupplementalDocument { get; }
        string SupplementalTargetFilename { get; }
        bool RunOcrInProcess { set; }

        string SourceFileName { get; set; }

        /// <summary>
        /// The plain text of SourceFileName for the full-text index.
        /// </summary>
        string GetContent();

        void SetLanguage(CultureInfo language);
        Dictionary<string, IExtractor> SetAvailableExtractors { set; }
        Dictionary<string, string> ExtendedProperties { set; }

        /// <summary>
        /// What the last GetContent found besides the text (a thumbnail); null if nothing.
        /// </summary>
        DocumentPropertiesElement GetDocumentProperties();

        int ObjectId { set; }
        int VersionId { set; }
        int SystemReferenceId { set; }
    }

    /// <summary>
    /// Properties of a document found while its text was extracted.
    /// </summary>
    public class DocumentPropertiesElement
    {
        /// <summary>
        /// PNG image of the first page (CommonThumbnailHelper), stored as ObjectsThumbnail.
        /// </summary>
        public byte[] Thumbnailpreview { get; set; }
    }
}
