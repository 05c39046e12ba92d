/*
 * Downloads mail from an IMAP mailbox into a local folder, either as whole message files or as
 * extracted attachments, and can flag and expunge the messages it stored. A caller constructs the
 * fetcher, then calls Connect, RetrieveMails and Disconnect in that order: Connect creates the
 * ImapClient that RetrieveMails uses, and Disconnect logs out, disposes it and clears the field.
 * The retrieval mode sets how much connection detail is logged and whether RetrieveMails stops
 * after counting messages. Folder choice, subject and sender filters, file extension, attachment
 * handling and deletion all come from the shared MailParserSettings, which the constructor may
 * also change.
 */
using cyravik.AutoProfiler.Logic.DocContent;
using System.Linq;
using System.Text.RegularExpressions;
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System;
using System.IO;
using System.Collections.Generic;
using MimeKit;
using static cyravik.AutoProfiler.Logic.DocContent.Mail.MailContentParser;

namespace cyravik.AutoProfiler.Logic.DocContent.Mail
{
    public class IMAPMailFetcher
    {
        /// <summary>
        /// Reference to the caller's settings object, not a copy: the constructor writes SecureMode
        /// back into it, so every other holder of the same object sees the resolved value.
        /// </summary>
        private MailParserSettings _mailParserSettings;
        private string _downloadFolder;
        /// <summary>
        /// Created in the constructor from the same logger and settings; RetrieveMails uses it only
        /// when AttachmentsOnly is set.
        /// </summary>
        private MimeHelper _mimeHelper = null;
        /// <summary>
        /// Null until Connect runs and null again after Disconnect; RetrieveMails uses it without a
        /// null check, so it must come after a successful Connect.
        /// </summary>
        private ImapClient _imapClient;
        private MailRetrievalMode _retrievalMode;
        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_IMAP");
        /// <summary>
        /// Decides in Connect whether the client gets the shared protocol logger and so writes
        /// every IMAP command and response to the log.
        /// </summary>
        private bool _includeServerLogs = false;
        public IMAPMailFetcher(MailParserSettings mailParserSettings, string downloadFolder, MailRetrievalMode retrievalMode, bool includeServerLogs)
        {
            _mailParserSettings = mailParserSettings;

            // Resolves an unset SecureMode from the legacy flags: Secure or SendStartTls gives
            // Auto, neither gives None. For example Secure=false and SendStartTls=true resolves to
            // Auto.
            if(_mailParserSettings.SecureMode == MailParserSettings.dvMailSecurity.NotSelected)
            {
                if (_mailParserSettings.Secure || _mailParserSettings.SendStartTls)
                    _mailParserSettings.SecureMode = MailParserSettings.dvMailSecurity.Auto;
                else
                    _mailParserSettings.SecureMode = MailParserSettings.dvMailSecurity.None;
            }

            _mimeHelper = new MimeHelper(log, mailParserSettings);
            _downloadFolder = downloadFolder;
            _retrievalMode = retrievalMode;
            // Only test mode logs the target server here, so regular polling does not add this
            // line to every run.
            if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
            {
                log.DebugFormat("Polling IMAP server {0}:{1}{2} with mailbox {3}", _mailParserSettings.ServerName, _mailParserSettings.Port.ToString(), _mailParserSettings.Secure ? " (TLS enabled)" : "", _mailParserSettings.Username);
            }
            _includeServerLogs = includeServerLogs;
        }

        /// <summary>
        /// One protocol logger shared by every instance, created once by the static constructor
        /// around the same AUTOPROFILER_IMAP logger.
        /// </summary>
        static IProtocolLogger _log4netProtocolLogger;

        static IMAPMailFetcher()
        {
            _log4netProtocolLogger = new Log4NetMailKitProtocolLogger(log);
        }



        public void Connect()
        {
            // Throws before any network activity when no settings are present.
            if (_mailParserSettings == null)
                throw new AutoProfilerConfigurationException("IMAP settings not found.");

            if (_includeServerLogs)
            {
                // With server logs on, every raw IMAP exchange goes through the log4net adapter,
                // with client-side secrets masked there.
                _imapClient = new ImapClient(_log4netProtocolLogger);
            }
            else
            {
                _imapClient = new ImapClient();
            }

            // Revocation checking is switched off together with ignoring invalid certificates and
            // is on in every other case.
            if (_mailParserSettings.IgnoreInvalidCertificate)
            {
                _imapClient.CheckCertificateRevocation = false;
            }
            else
            {
                _imapClient.CheckCertificateRevocation = true;
            }

            // With IgnoreInvalidCertificate, any certificate is accepted and the details are
            // logged only in test mode. Otherwise only a certificate with SslPolicyErrors.None
            // passes; anything else is logged as an error and rejected, which makes the TLS
            // handshake and so Connect fail.
            _imapClient.ServerCertificateValidationCallback = (s, c, h, e) =>
            {
                if (_mailParserSettings.IgnoreInvalidCertificate)
                {
                    if(_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
                    {
                        log.InfoFormat("Ignoring SSL certificate {0} from {1}, effective date: {2}. The SSL error was: {3}", c.Subject, c.Issuer, c.GetEffectiveDateString(), e);
                    }
                    return true;
                }
                else
                {
                    if (e == SslPolicyErrors.None)
                    {
                        return true;
                    }
                    else
                    {
                        log.ErrorFormat("Invalid SSL certificate {0} from {1}, effective date: {2}. The SSL error was: {3}", c.Subject, c.Issuer, c.GetEffectiveDateString(), e);
                        return false;
                    }
                }
            };

            // None is the default, so a SecureMode of None, or any value other than Auto and
            // Tls12, connects without encryption.
            MailKit.Security.SecureSocketOptions sslOptions = MailKit.Security.SecureSocketOptions.None;

            if (_mailParserSettings.SecureMode == MailParserSettings.dvMailSecurity.Auto)
            {
                // Auto leaves the choice between implicit TLS and STARTTLS to MailKit and allows
                // TLS 1.1, TLS 1.2 and the runtime's default protocols.
                sslOptions = MailKit.Security.SecureSocketOptions.Auto;
                _imapClient.SslProtocols = System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Default;
            }
            else if (_mailParserSettings.SecureMode == MailParserSettings.dvMailSecurity.Tls12)
            {
                // Tls12 always connects plainly and then upgrades with STARTTLS, limited to TLS
                // 1.2 only.
                sslOptions = MailKit.Security.SecureSocketOptions.StartTls;
                _imapClient.SslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            }


            // Readable label for the resolved mode, used only in the test-mode debug messages; the
            // default branch covers None.
            string secureModeInfo = new Func<string>(() =>
            {
                switch (_mailParserSettings.SecureMode)
                {
                    case MailParserSettings.dvMailSecurity.Auto:
                        return "Auto-negotiate best encryption (SSL / TLS)";
                    case MailParserSettings.dvMailSecurity.Tls12:
                        return "Enforce encryption using TLS 1.2";
                    default:
                        return "No encryption";
                }
            }).Invoke();

            if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
            {
                log.DebugFormat("Connecting to IMAP server {0}:{1} [{2}] with mailbox {3}", _mailParserSettings.ServerName, _mailParserSettings.Port, secureModeInfo, _mailParserSettings.Username);
            }


            // Connection and certificate errors are not caught here and reach the caller, who must
            // still call Disconnect to release the client created above.
            _imapClient.Connect(_mailParserSettings.ServerName, _mailParserSettings.Port, sslOptions);
            
            if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
            {
                log.DebugFormat("Connected [{0}].", secureModeInfo);
            }
            
            
            
            
            if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
            {
                log.DebugFormat("Logging in user {0}", _mailParserSettings.Username);
            }
            // Logs in with username and password from the settings; a failed login throws and ends
            // Connect.
            _imapClient.Authenticate(_mailParserSettings.Username, _mailParserSettings.Password);

            if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
            {
                log.DebugFormat("User {0} successfully logged in.", _mailParserSettings.Username);
            }

            // The download folder is created only after a successful login, so a failed connection
            // leaves no new folder; an empty folder setting skips creation.
            if (!string.IsNullOrEmpty(_downloadFolder))
                if (!Directory.Exists(_downloadFolder))
                    Directory.CreateDirectory(_downloadFolder);
        }

        public void Disconnect()
        {
            // Logs out only while the connection is still open; disconnect(true) sends a proper
            // LOGOUT first.
            if (_imapClient != null && _imapClient.IsConnected)
            {
                if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
                {
                    log.Debug("Disconnect from IMAP server");
                }
                _imapClient.Disconnect(true);
            }
            // The client is disposed and cleared even when it never connected, so repeated calls,
            // or a call after a failed Connect, do nothing more.
            if (_imapClient != null)
            {
                _imapClient.Dispose();
                _imapClient = null;
            }
        }

        /// <summary>
        /// Processes at most one batch of 500 messages per call from the configured folder, or the
        /// inbox when no folder name is set.
        /// </summary>
        public void RetrieveMails()
        {
            if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
            {
                log.Debug("Start retrieving mail list...");
            }
            IMailFolder mailFolder = null;
            try
            {
                if (!string.IsNullOrEmpty(_mailParserSettings.ImapBoxName))
                {
                    mailFolder = _imapClient.GetFolder(_mailParserSettings.ImapBoxName);
                }
                else
                {
                    mailFolder = _imapClient.Inbox;
                }
                // ReadWrite is required because stored messages may later be flagged \Deleted and
                // expunged in this same session.
                mailFolder.Open(FolderAccess.ReadWrite);
                // Only messages without the \Deleted flag are candidates; those already flagged
                // are counted below just for a warning.
                IList<UniqueId> allMsgList = mailFolder.Search(SearchQuery.NotDeleted);
                // Collects only the UIDs that this run stored and flagged, so the expunge at the
                // end removes those and no others.
                IList<UniqueId> deletedMsgList = new List<UniqueId>();

                IList<UniqueId> deletedMsgList2 = mailFolder.Search(SearchQuery.Deleted);
                if (deletedMsgList2.Count > 0)
                {
                    log.WarnFormat("Found {0} objects with delete flag in {1}", deletedMsgList2.Count, mailFolder.Name);
                }

                if (allMsgList.Count > 0)
                {
                    log.DebugFormat("Polling IMAP server {0}:{1}{2} with mailbox {3}", _mailParserSettings.ServerName, _mailParserSettings.Port.ToString(), _mailParserSettings.Secure ? " (TLS enabled)" : "", _mailParserSettings.Username);
                    log.DebugFormat("Found {0} objects in {1}", allMsgList.Count, mailFolder.Name);
                }
                // Test mode ends after the counts are logged and closes the folder without
                // expunging anything.
                if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
                {
                    mailFolder.Close(false);
                    return;
                }
                // Caps one call at 500 messages: with 1,230 candidates the first 500 UIDs of the
                // search result are processed and the remaining 730 wait for later calls.
                if (allMsgList.Count > 500) // batch size
                {
                    log.DebugFormat("Processing batch: 500 of {0} mails.", allMsgList.Count);

                    // select batch
                    allMsgList = allMsgList.Take(500).ToList();
                }
                else if (allMsgList.Count > 0)
                {
                    // The same count fills both placeholders, for example "Processing batch: 42 of
                    // 42 mails."
                    log.DebugFormat("Processing batch: {0} of {0} mails.", allMsgList.Count);
                }

                if (allMsgList.Count > 0)
                {
                    // Fetches only envelopes (subject, sender, Message-ID), so the full body is
                    // downloaded later just for messages that pass the filters.
                    var messages = mailFolder.Fetch(allMsgList, MessageSummaryItems.Envelope);

                    foreach (var responseMemoItem in messages)
                    {
                        // Placeholders are set before the try so the error log below still has
                        // values if reading the envelope throws.
                        string subject = "<No Subject>";
                        string fromAddress = "<No From Address>";
                        try
                        {
                            subject = string.IsNullOrEmpty(responseMemoItem.Envelope.Subject) ? "<No Subject>" : responseMemoItem.Envelope.Subject;
                            // Only the first From address is used; an empty From list or an empty
                            // address string gives the placeholder.
                            fromAddress = responseMemoItem.Envelope.From.Count > 0 && !string.IsNullOrEmpty(responseMemoItem.Envelope.From[0].ToString()) ? responseMemoItem.Envelope.From[0].ToString() : "<No From Address>";
                            // downloadMail means the message passed the filters; downloadMailBool
                            // means it was actually stored, and only that flag allows deletion.
                            bool downloadMail = true;
                            bool downloadMailBool = false;

                            // An empty pattern means no subject filter. Match searches anywhere in
                            // the text, so the pattern "Invoice" matches "Re: Invoice 42". An
                            // invalid pattern throws when constructed, which lands in the
                            // per-message catch below.
                            if (!string.IsNullOrEmpty(_mailParserSettings.SubjectPattern))
                            {
                                log.DebugFormat("Checking pattern \"{0}\" for subject \"{1}\"", _mailParserSettings.SubjectPattern, subject);
                                Regex regex = new Regex(_mailParserSettings.SubjectPattern);
                                downloadMail = regex.Match(subject).Success;
                                if (downloadMail)
                                {
                                    log.Debug("Pattern matched.");
                                }
                                else
                                {
                                    log.Debug("No match.");
                                }
                            }

                            // The sender filter runs only for messages that passed the subject
                            // filter, so both patterns have to match.
                            if (downloadMail)
                                if (!string.IsNullOrEmpty(_mailParserSettings.FromPattern))
                                {
                                    log.DebugFormat("Checking pattern \"{0}\" for 'from' field \"{1}\"", _mailParserSettings.FromPattern, fromAddress);
                                    Regex regex = new Regex(_mailParserSettings.FromPattern);
                                    downloadMail = regex.Match(fromAddress).Success;
                                    if (downloadMail)
                                    {
                                        log.Debug("Pattern matched.");
                                    }
                                    else
                                    {
                                        log.Debug("No match.");
                                    }
                                }


                            if (downloadMail)
                            {
                                // Normalises the configured extension: empty gives ".eml" and
                                // "msg" becomes ".msg".
                                string mailFileExtension = _mailParserSettings.MailFileExtension;
                                if (string.IsNullOrEmpty(mailFileExtension))
                                {
                                    mailFileExtension = ".eml";
                                }
                                else if (!mailFileExtension.StartsWith("."))
                                {
                                    mailFileExtension = "." + mailFileExtension;
                                }
                                // The file path is reserved before the full message is fetched.
                                var tempFile = clsHelper.GetUniqueFileName(_downloadFolder, mailFileExtension);

                                // Downloads the complete MIME message for this UID.
                                MimeMessage fullMessageContent = mailFolder.GetMessage(responseMemoItem.UniqueId);

                                // In attachment mode only the parts are saved, named after the
                                // envelope Message-ID when UnifyAttachmentNames is on, and the
                                // reserved message path is removed.
                                if (_mailParserSettings.AttachmentsOnly)
                                {
                                    try
                                    {
                                        log.DebugFormat("Retrieving attachments for message {0} (\"{1}\")", responseMemoItem.Envelope.MessageId, subject);

                                        string uniqueAttachmentBaseName = responseMemoItem.Envelope.MessageId;
                                        _mimeHelper.SaveAllMailAttachmentsToFolder(fullMessageContent, _downloadFolder, uniqueAttachmentBaseName);

                                        // File.Delete does not throw when the file does not exist,
                                        // so this works whether or not the helper created the
                                        // file.
                                        File.Delete(tempFile); // kill temp. mail file in attachment mode...
                                        downloadMailBool = true;
                                    }
                                    catch (UnauthorizedAccessException)
                                    {
                                        // Access was denied while writing; the message counts as
                                        // not stored, so it is not flagged for deletion, and any
                                        // leftover file at the reserved path is renamed to a
                                        // timestamped .err file.
                                        downloadMailBool = false;
                                        log.Error("Error loading mail file. Check Anti-Virus software!");
                                        if (File.Exists(tempFile))
                                        {
                                            var tempFile2 = clsHelper.GetUniqueFileName(_downloadFolder, DateTime.Now.ToString("yyyyMMhhddmmss") + "_errormail", ".err");
                                            log.WarnFormat("Moving faulty mail file to {0}", tempFile2);
                                            File.Move(tempFile, tempFile2);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // For any other failure downloadMailBool keeps its initial
                                        // false, so the message stays on the server and a leftover
                                        // file is moved aside the same way.
                                        log.Error("Error loading retrieved mail.", ex);
                                        if (File.Exists(tempFile))
                                        {
                                            var tempFile2 = clsHelper.GetUniqueFileName(_downloadFolder, DateTime.Now.ToString("yyyyMMhhddmmss") + "_errormail", ".err");
                                            log.WarnFormat("Moving faulty mail file to {0}", tempFile2);
                                            File.Move(tempFile, tempFile2);
                                        }
                                    }
                                }
                                else
                                {
                                    log.DebugFormat("Retrieving message {0} (\"{1}\") to file {2}", responseMemoItem.Envelope.MessageId, subject, tempFile);
                                    // Whole-message mode writes the complete MIME message to the
                                    // reserved path.
                                    fullMessageContent.WriteTo(tempFile);
                                    downloadMailBool = true;
                                }
                            }

                            // Only stored messages are flagged, and only when DeleteMail is set;
                            // the silent flag tells the server not to send back the updated flags.
                            if (_mailParserSettings.DeleteMail)
                                if (downloadMailBool)
                                {
                                    mailFolder.AddFlags(responseMemoItem.UniqueId, MessageFlags.Deleted, true);
                                    deletedMsgList.Add(responseMemoItem.UniqueId);
                                }
                        }
                        catch (Exception ex)
                        {
                            // One failing message is logged, its error text cut to 1000
                            // characters, and the loop moves on; that message is neither stored
                            // nor flagged.
                            log.ErrorFormat("Error downloading mail {0} (subject: {1}, from: {2}. Details: {3}", responseMemoItem.UniqueId, subject, fromAddress, ex.Message.Truncate(1000, "…"));
                        }
                    }


                    // Expunges only the UIDs flagged in this run. A failure is logged and not
                    // rethrown; those messages keep their \Deleted flag, so the next NotDeleted
                    // search skips them.
                    if (_mailParserSettings.DeleteMail && deletedMsgList.Count > 0)
                    {
                        try
                        {
                            log.Debug("Deleting messages");
                            mailFolder.Expunge(deletedMsgList);
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("Error deleting messages from server. Details: {0}", ex.Message);
                        }
                    }
                }
            }
            finally
            {
                // Closes the folder without expunging on every path that opened it, including
                // exceptions; after the test-mode return it is already closed and IsOpen is false.
                if (mailFolder != null)
                    if (mailFolder.IsOpen)
                    {
                        mailFolder.Close(false);
                    }
            }
        }

        /// <summary>
        /// Logs the UID of an expunged message at debug level.
        /// </summary>
        private void MailFolder_MessageExpunged(object sender, MessageEventArgs e)
        {
            log.DebugFormat("Event: Message expunged received for UID {0}", e.UniqueId);
        }

    


    }


}
