/*
 * Feeds mail into the document pipeline as one-page documents. Init pulls pending mail from the
 * configured POP3, IMAP or Azure source into the source folder; LoadSourceFile then records a
 * stored file's path, which StartNewTargetDocument copies to the target name and
 * GetFieldsWithoutPattern turns into a flat dictionary of MAIL* metadata. LoadSourceFile therefore
 * has to run before those two methods. Page text is always empty and no page is skipped, so the
 * field dictionary is the only output. Settings, the upper-cased list of local domains and the
 * current file path are the state shared between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

using MimeKit;
using cyravik.Contract.Configuration.AutoProfiler;
using System.Threading.Tasks;
using MailKit.Net.Imap;
using MailKit.Search;
using log4net;
using MailKit;
using MailKit.Security;
using MailKit.Net.Pop3;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace cyravik.AutoProfiler.Logic.DocContent.Mail {
    /// <summary>
    /// Content parser for mail files. Retrieves mails from the configured
    /// mail server and extracts mail metadata from the stored mail files.
    /// </summary>
    public class MailContentParser : IDocContentParser {

        /// <summary>
        /// In this class the logger is used only to report Azure fetch failures.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_MAIL");
        
        /// <summary>
        /// Member variable to indicate whether or not it is 
        /// already configured
        /// </summary>
        private bool _configDone = false;

        /// <summary>
        /// Target filename, so that contents of source will be read from
        /// </summary>
        private string _sourceFileName = null;

        private AutoProfilerSettings _autoProfilerSettings;
        /// <summary>
        /// Set by Init from the general settings; Init throws when that cast yields null, so later
        /// methods can rely on it.
        /// </summary>
        private MailParserSettings _mailParserSettings;
        /// <summary>
        /// Null until Init runs, then holds trimmed, upper-cased domain names that are passed on to
        /// dvMailItem.
        /// </summary>
        private List<string> _localMailDomains = null;


        /// <summary>
        /// A mail is a single page, so there is nothing to append.
        /// </summary>
        public void AppendPage(int pageIndex) {
        }

        /// <summary>
        /// Indicates whether or not this implementation of IDocContentParser
        /// is capable of processing multiple pages at once.
        /// </summary>
        public bool CanHandleMultipage {
            get {
                return false;
            }
        }

        public void FinishDocument() {
        }


        /// <summary>
        /// Extracts remaining metadata from a document.
        /// </summary>
        /// <returns>A dictionary with metadata fields and metadata values.</returns>
        public Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults) {
            // Only page 0 exists, since GetNumberOfPages returns 1; any other index throws.
            if (pageIndex != 0)
                throw new IndexOutOfRangeException();

            Dictionary<string, string> res = new Dictionary<string, string>();


            // Every key is preset to an empty string so callers always find the full key set, even
            // when the mail lacks a value.
            res["MAILFULLADDR"] = string.Empty;
            res["MAILFULLDOMAIN"] = string.Empty;
            res["MAILPRETLD"] = string.Empty;
            res["MAILTLD"] = string.Empty;
            res["MAILTYPE"] = string.Empty;
            res["MAILUSERNAME"] = string.Empty;
            res["MAILSUBJECT"] = string.Empty;
            res["MAILBODY"] = string.Empty;
            res["MAILSENDDATE"] = string.Empty;
            res["MAILSENDDATE_LOCAL"] = string.Empty;
            res["MAILSENDDATE_UTC"] = string.Empty;
            res["MAILSENDDATE_YEAR"] = string.Empty;
            res["MAILSENDDATE_MONTH"] = string.Empty;
            res["MAILSENDDATE_DAY"] = string.Empty;
            res["MAILSENDDATE_HOUR"] = string.Empty;
            res["MAILSENDDATE_MINUTE"] = string.Empty;
            res["MAILSENDDATE_SECOND"] = string.Empty;
            res["MAILFROM"] = string.Empty;
            res["MAILTO"] = string.Empty;
            res["MAILCC"] = string.Empty;
            res["MAILLOCALBOX"] = string.Empty;
            res["MAILATTCOUNT"] = string.Empty;
            res["MAILSENSITIVITY"] = string.Empty;
            res["MAILKEYWORDS"] = string.Empty;
            res["MAILMESSAGEID"] = string.Empty;

            // Built from the path stored by LoadSourceFile, together with the local domains and
            // the settings.
            dvMailItem dvMail = new dvMailItem(_sourceFileName, _localMailDomains, _mailParserSettings);

            
            // String values are copied only when non-empty; otherwise the preset empty string
            // stays.
            if (dvMail.MAILFULLADDR != null && dvMail.MAILFULLADDR.Length > 0)
                res["MAILFULLADDR"] = dvMail.MAILFULLADDR;
            if (dvMail.MAILFULLDOMAIN != null && dvMail.MAILFULLDOMAIN.Length > 0)
                res["MAILFULLDOMAIN"] = dvMail.MAILFULLDOMAIN;
            if (dvMail.MAILPRETLD != null && dvMail.MAILPRETLD.Length > 0)
                res["MAILPRETLD"] = dvMail.MAILPRETLD;
            if (dvMail.MAILTLD != null && dvMail.MAILTLD.Length > 0)
                res["MAILTLD"] = dvMail.MAILTLD;
            if (dvMail.MAILTYPE != null && dvMail.MAILTYPE.Length > 0)
                res["MAILTYPE"] = dvMail.MAILTYPE;
            if (dvMail.MAILUSERNAME != null && dvMail.MAILUSERNAME.Length > 0)
                res["MAILUSERNAME"] = dvMail.MAILUSERNAME;
            if (dvMail.MAILSUBJECT != null && dvMail.MAILSUBJECT.Length > 0)
                res["MAILSUBJECT"] = dvMail.MAILSUBJECT;
            if (!string.IsNullOrEmpty(dvMail.MAILBODY))
                res["MAILBODY"] = dvMail.MAILBODY;
            // Uses the current culture's short date and time formats, so the text differs between
            // machines with different regional settings.
            if (dvMail.MAILSENDDATE.HasValue && dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE"] = (dvMail.MAILSENDDATE.Value).ToShortDateString() + " " + (dvMail.MAILSENDDATE.Value).ToShortTimeString();
            // Culture-independent local form with the UTC offset, for example 14:05:00 at +02:00
            // written as ...T14:05:00+02:00.
            if (dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE_LOCAL"] = dvMail.MAILSENDDATE.Value.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
            // Converted to UTC and given a literal +00:00; the 14:05 at +02:00 example becomes
            // ...T12:05:00+00:00. ToUniversalTime treats an Unspecified DateTimeKind as local
            // time.
            if (dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE_UTC"] = dvMail.MAILSENDDATE.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss'+00:00'", System.Globalization.CultureInfo.InvariantCulture);
            // The date parts are written without padding, so March gives "3" and not "03".
            if (dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE_YEAR"] = (dvMail.MAILSENDDATE.Value).Year.ToString();
            if (dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE_MONTH"] = (dvMail.MAILSENDDATE.Value).Month.ToString();
            if (dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE_DAY"] = (dvMail.MAILSENDDATE.Value).Day.ToString();
            if (dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE_HOUR"] = (dvMail.MAILSENDDATE.Value).Hour.ToString();
            if (dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE_MINUTE"] = (dvMail.MAILSENDDATE.Value).Minute.ToString();
            if (dvMail.MAILSENDDATE.HasValue)
                res["MAILSENDDATE_SECOND"] = (dvMail.MAILSENDDATE.Value).Second.ToString();
            if (dvMail.MAILFROM != null && dvMail.MAILFROM.Length > 0)
                res["MAILFROM"] = dvMail.MAILFROM;
            if (dvMail.MAILTO != null && dvMail.MAILTO.Length > 0)
                res["MAILTO"] = dvMail.MAILTO;
            if (dvMail.MAILCC != null && dvMail.MAILCC.Length > 0)
                res["MAILCC"] = dvMail.MAILCC;
            if (!string.IsNullOrEmpty(dvMail.MAILLOCALBOX))
                res["MAILLOCALBOX"] = dvMail.MAILLOCALBOX;
            // The attachment count is written with no empty check.
            res["MAILATTCOUNT"] = dvMail.MAILATTCOUNT.ToString();
            if (!string.IsNullOrEmpty(dvMail.MAILSENSITIVITY))
                res["MAILSENSITIVITY"] = dvMail.MAILSENSITIVITY;
            if (!string.IsNullOrEmpty(dvMail.MAILKEYWORDS))
                res["MAILKEYWORDS"] = dvMail.MAILKEYWORDS;
            if (!string.IsNullOrEmpty(dvMail.MAILMESSAGEID))
                res["MAILMESSAGEID"] = dvMail.MAILMESSAGEID;

            // No test results are produced by this parser.
            testResults = null;
            return res;
        }

        /// <summary>
        /// Returns the number of pages in the source document. A mail
        /// is always treated as a single page.
        /// </summary>
        /// <returns>Number of pages in the source document.</returns>
        public int GetNumberOfPages() {
            return 1;
        }

        /// <summary>
        /// Returns the text of a document page. Mails provide no page text,
        /// so the result is always empty.
        /// </summary>
        /// <param name="pageIndex">Index value of the document page</param>
        /// <returns>Document text content.</returns>
        public string GetPageText(int pageIndex) {
            return string.Empty;
        }

        public SkipPageCheckResult CheckForSkipPage(int pageIndex) {
            // Mail pages are never reported as blank and never skipped.
            return new SkipPageCheckResult { IsBlankPage = false, SkipThisPage = false };
        }

        /// <summary>
        /// Configures this implementation with the given settings and
        /// retrieves pending mails into the source folder.
        /// </summary>
        public void Init(AutoProfilerSettings settings) {
            _autoProfilerSettings = settings;
            // The general parser settings must be MailParserSettings; anything else stops Init
            // with a configuration error.
            _mailParserSettings = _autoProfilerSettings.DocContentParserSettings as MailParserSettings;
            if (_mailParserSettings == null)
            {
                throw new AutoProfilerConfigurationException("Mail parser settings not provided. Content parser cannot operate without parser settings.");
            }
            _localMailDomains = new List<string>();
            if (!string.IsNullOrEmpty(_mailParserSettings.LocalMailDomains))
            {
                // Domains may be separated by commas or semicolons; " example.com; corp.local"
                // becomes "EXAMPLE.COM" and "CORP.LOCAL".
                var localMailDomains = _mailParserSettings.LocalMailDomains.Split(',', ';');
                foreach (var mailDomain in localMailDomains)
                {
                    _localMailDomains.Add(mailDomain.Trim().ToUpper());
                }
            }

            // Fetching runs inside Init and blocks until done. Disconnect is in a finally block,
            // so the connection is released even when Connect or RetrieveMails throws, and that
            // exception still leaves Init.
            if(_mailParserSettings.FetchMode == MailParserSettings.MailFetchMode.POP3)
            {
                POP3MailFetcher fetcher = new POP3MailFetcher(_mailParserSettings, settings.SourceFolder, MailRetrievalMode.RetrieveMails, false);
                try
                {
                    fetcher.Connect();
                    fetcher.RetrieveMails();
                }
                finally
                {
                    fetcher.Disconnect();
                }
            }
            else if(_mailParserSettings.FetchMode == MailParserSettings.MailFetchMode.IMAP)
            {
                // IMAP follows the same pattern in regular retrieval mode without protocol
                // logging.
                IMAPMailFetcher fetcher = new IMAPMailFetcher(_mailParserSettings, settings.SourceFolder, MailRetrievalMode.RetrieveMails, false);
                try
                {
                    fetcher.Connect();
                    fetcher.RetrieveMails();
                }
                finally
                {
                    fetcher.Disconnect();
                }
            }
            else if (_mailParserSettings.FetchMode == MailParserSettings.MailFetchMode.MicrosoftAzure)
            {
                // The async Azure fetch runs on the thread pool and Init blocks on it, so the
                // awaits do not need the caller's synchronization context. Unlike POP3 and IMAP, a
                // failure is only logged by the continuation and Init returns normally. Any other
                // fetch mode fetches nothing.
                AzureMailFetcher azureFetcher = new AzureMailFetcher(_mailParserSettings, settings.SourceFolder, MailRetrievalMode.RetrieveMails);

                Task.Run(async () =>
                {
                    await azureFetcher.Connect();
                    await azureFetcher.RetrieveMails();
                }).ContinueWith(res =>
                {
                    if (res.IsFaulted)
                    {
                        // The task's AggregateException has a generic message, so the first inner
                        // message is appended as "outer / inner".
                        var ex = res.Exception;
                        string errorString = ex.Message;
                        if (ex.InnerException != null)
                            if (!string.IsNullOrEmpty(ex.InnerException.Message))
                                errorString = errorString + " / " + ex.InnerException.Message;
                        log.ErrorFormat("Error AzureMailFetcher. Details: {0}", errorString);
                    }
                }).GetAwaiter().GetResult();
            }


        }

        /// <summary>
        /// Stores the filename from the parameter for later usage.
        /// </summary>
        /// <param name="fileName">The source fileName.</param>
        /// 
        public void LoadSourceFile(string fileName) {
            // Only remembers the path; the file is read later by StartNewTargetDocument and
            // GetFieldsWithoutPattern.
            _sourceFileName = fileName;
        }

        public void StartNewTargetDocument(ref string targetDocName) {
            // Copies the mail file unchanged; CopyTo without overwrite throws if the target
            // already exists, and targetDocName is never changed.
            FileInfo fiSource = new FileInfo(_sourceFileName);
            fiSource.CopyTo(targetDocName);
        }

        public void UnInit() {
        }

        public void UnloadSourceFile() {
        }

        /// <summary>
        /// RetrieveMails is the mode Init uses; RetrieveMailCountForTest makes the IMAP fetcher log
        /// each connection step and return after counting messages.
        /// </summary>
        public enum MailRetrievalMode
        {
            RetrieveMails,
            RetrieveMailCountForTest
        }
    }
}
