/*
 * Settings for one profiler: its folders, file and field patterns, operation mode, the chosen
 * content parser and that parser's own settings, plus lists of templates, lookups and scripts.
 * DocContentParser and DocContentParserSettings are assigned separately and nothing here ties them
 * together, so the settings object must be of the type the selected parser casts to.
 */
using System.Collections.Generic;

using cyravik.AutoProfiler.Logic.DocContent.Mail;
using cyravik.AutoProfiler.Logic.DocContent.Barcode;
using cyravik.AutoProfiler.Logic.DocContent.Word;
using cyravik.AutoProfiler.Logic.DocContent.Pdf;
using cyravik.AutoProfiler.Logic.DocContent.Xml;
using cyravik.AutoProfiler.Logic.DocContent.Csv;

namespace cyravik.AutoProfiler.Logic.Settings
{
    public class AutoProfilerSettings
    {
        /// <summary>
        /// Values are fixed at 0 to 3, so an unset ProfilerMode is ParseContent.
        /// </summary>
        public enum ProfilerOperationMode : int
        {
            ParseContent = 0,
            ParseFilename = 1,
            ParseAll = 2,
            ParseNothing = 3
        }

        /// <summary>
        /// Only None is numbered explicitly; the rest follow from 1, so BarcodeContentParser is 1
        /// and CsvContentParser is 7. Inserting a member in the middle renumbers every member after
        /// it.
        /// </summary>
        public enum DocContentParsers : int
        {
            None = 0,
            BarcodeContentParser,
            MailContentParser,
            PdfContentParser,
            WordContentParser,
            XmlContentParser,
            DvImportContentParser,
            CsvContentParser
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public string SourceFolder { get; set; }
        public string TargetFolder { get; set; }
        public string LogFolder { get; set; }
        public string ErrorBackupFolder { get; set; }
        public string FieldPattern { get; set; }
        public string FilePattern { get; set; }
        public string NewDocIndicator { get; set; }
        public bool SplitAllPages { get; set; }
        public bool StartNewDocWhenSameFieldValueAppears { get; set; }
        public ProfilerOperationMode ProfilerMode { get; set; }
        /// <summary>
        /// Defaults to None unless set.
        /// </summary>
        public DocContentParsers DocContentParser { get; set; }
        /// <summary>
        /// This is only a generic container, use hard casting for your parser to access the right settings.
        /// </summary>
        public IDocContentParserSettings DocContentParserSettings { get; set; }

        public bool Recursive { get; set; }
        public int MinAgeOfFile { get; set; }

        public bool KeepErrorBackupLocal { get; set; }
        public string TargetFilename { get; set; }

        /// <summary>
        /// run not destructive check and logging only
        /// </summary>
        public bool Simulation { get; set; }

        public bool AllowEmptyFiles { get; set; }
        public bool IgnoreDocReferences { get; set; }
        public bool RetryFailedUploads { get; set; }
        
        /// <summary>
        /// These lists are null unless assigned, since no list is created here.
        /// </summary>
        public List<ImportTemplateSettings> Templates { get; set; }
        public List<DataLookupSettings> DataLookups { get; set; }
        public List<ScriptSettings> Scripts { get; set; }

        public int Runtime_IterationWithLastSuccessfulValidation { get; set; }
        public bool IsCurrentlyEdited { get; set; }
    }
}
