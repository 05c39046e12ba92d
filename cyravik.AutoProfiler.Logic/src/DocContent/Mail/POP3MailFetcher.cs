using System.Linq;
using System.Text.RegularExpressions;
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;
using MailKit;
using MailKit.Net.Pop3;
using System.Net.Security;
using System;
using System.IO;
using System.Collections.Generic;
using MimeKit;
using static cyravik.AutoProfiler.Logic.DocContent.Mail.MailContentParser;

namespace cyravik.AutoProfiler.Logic.DocContent.Mail
{
    /// <summary>
    /// Fetches mails from a POP3 mailbox into the download folder, in the same way as
    /// <see cref="IMAPMailFetcher"/>: subject/from filters, batches of 500, attachments-only mode
    /// and deletion after a successful download.
    /// </summary>
    public class POP3MailFetcher
    {
        private MailParserSettings _mailParserSettings;
        private string _downloadFolder;
        private MimeHelper _mimeHelper = null;
        private Pop3Client _pop3Client;
        private MailRetrievalMode _retrievalMode;
        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_POP3");
        private bool _includeServerLogs = false;

        /// <summary>
        /// One protocol logger is shared by all instances. It is built once from the class log.
        /// </summary>
        static IProtocolLogger _log4netProtocolLogger;

        static POP3MailFetcher()
        {
            _log4netProtocolLogger = new Log4NetMailKitProtocolLogger(log);
        }

        public POP3MailFetcher(MailParserSettings mailParserSettings, string downloadFolder, MailRetrievalMode retrievalMode, bool includeServerLogs)
        {
            _mailParserSettings = mailParserSettings;

            // A missing SecureMode is derived from the flags Secure and SendStartTls. This writes
            // into the shared settings object, so later users see the resolved mode.
            if (_mailParserSettings.SecureMode == MailParserSettings.dvMailSecurity.NotSelected)
            {
                if (_mailParserSettings.Secure || _mailParserSettings.SendStartTls)
                    _mailParserSettings.SecureMode = MailParserSettings.dvMailSecurity.Auto;
                else
                    _mailParserSettings.SecureMode = MailParserSettings.dvMailSecurity.None;
            }

            _mimeHelper = new MimeHelper(log, mailParserSettings);
            _downloadFolder = downloadFolder;
            _retrievalMode = retrievalMode;
            _includeServerLogs = includeServerLogs;
        }

        public void Connect()
        {
            if (_mailParserSettings == null)
                throw new AutoProfilerConfigurationException("POP3 settings not found.");

            _pop3Client = _includeServerLogs ? new Pop3Client(_log4netProtocolLogger) : new Pop3Client();
            // Revocation checks are disabled only when invalid certificates are to be ignored.
            _pop3Client.CheckCertificateRevocation = !_mailParserSettings.IgnoreInvalidCertificate;
            // Returning false rejects the certificate, so Connect fails after the error is logged.
            _pop3Client.ServerCertificateValidationCallback = (s, c, h, e) =>
            {
                if (_mailParserSettings.IgnoreInvalidCertificate || e == SslPolicyErrors.None)
                    return true;

                log.ErrorFormat("Invalid SSL certificate {0} from {1}, effective date: {2}. The SSL error was: {3}", c.Subject, c.Issuer, c.GetEffectiveDateString(), e);
                return false;
            };

            // Modes other than Auto and Tls12, including None, connect without TLS.
            MailKit.Security.SecureSocketOptions sslOptions = MailKit.Security.SecureSocketOptions.None;
            if (_mailParserSettings.SecureMode == MailParserSettings.dvMailSecurity.Auto)
            {
                sslOptions = MailKit.Security.SecureSocketOptions.Auto;
                // With Auto, MailKit chooses between implicit SSL and STARTTLS based on the port.
                _pop3Client.SslProtocols = System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Default;
            }
            else if (_mailParserSettings.SecureMode == MailParserSettings.dvMailSecurity.Tls12)
            {
                // Tls12 connects in plain text, then upgrades with STARTTLS restricted to TLS 1.2.
                sslOptions = MailKit.Security.SecureSocketOptions.StartTls;
                _pop3Client.SslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            }

            if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
            {
                log.DebugFormat("Connecting to POP3 server {0}:{1} with mailbox {2}", _mailParserSettings.ServerName, _mailParserSettings.Port, _mailParserSettings.Username);
            }

            _pop3Client.Connect(_mailParserSettings.ServerName, _mailParserSettings.Port, sslOptions);
            _pop3Client.Authenticate(_mailParserSettings.Username, _mailParserSettings.Password);

            // The download folder is created only after authentication has succeeded.
            if (!string.IsNullOrEmpty(_downloadFolder))
                if (!Directory.Exists(_downloadFolder))
                    Directory.CreateDirectory(_downloadFolder);
        }

        /// <summary>
        /// Closing the connection with quit commits the deletions marked in RetrieveMails.
        /// </summary>
        public void Disconnect()
        {
            if (_pop3Client != null && _pop3Client.IsConnected)
            {
                _pop3Client.Disconnect(true);
            }
            if (_pop3Client != null)
            {
                _pop3Client.Dispose();
                _pop3Client = null;
            }
        }

        public void RetrieveMails()
        {
            // This is the number of messages present when the session started.
            int count = _pop3Client.Count;
            if (count > 0)
            {
                log.DebugFormat("Polling POP3 server {0}:{1} with mailbox {2}", _mailParserSettings.ServerName, _mailParserSettings.Port, _mailParserSettings.Username);
                log.DebugFormat("Found {0} objects", count);
            }
            if (_retrievalMode == MailRetrievalMode.RetrieveMailCountForTest)
            {
                return;
            }

            // At most 500 messages are handled per call; the rest wait for a later run. Deletions
            // are only marked during the session, so indices 0 to batch-1 stay valid.
            int batch = Math.Min(count, 500);
            if (batch > 0)
            {
                log.DebugFormat("Processing batch: {0} of {1} mails.", batch, count);
            }

            for (int index = 0; index < batch; index++)
            {
                string subject = "<No Subject>";
                string fromAddress = "<No From Address>";
                try
                {
                    HeaderList headers = _pop3Client.GetMessageHeaders(index);
                    // The placeholders are also what the patterns are matched against when a
                    // header is missing.
                    subject = string.IsNullOrEmpty(headers[HeaderId.Subject]) ? "<No Subject>" : headers[HeaderId.Subject];
                    fromAddress = string.IsNullOrEmpty(headers[HeaderId.From]) ? "<No From Address>" : headers[HeaderId.From];

                    bool downloadMail = true;
                    bool downloadMailBool = false;

                    if (!string.IsNullOrEmpty(_mailParserSettings.SubjectPattern))
                    {
                        log.DebugFormat("Checking pattern \"{0}\" for subject \"{1}\"", _mailParserSettings.SubjectPattern, subject);
                        // Regex.Match is unanchored, so a substring match is enough. When both
                        // patterns are set, both must match.
                        downloadMail = new Regex(_mailParserSettings.SubjectPattern).Match(subject).Success;
                    }

                    if (downloadMail && !string.IsNullOrEmpty(_mailParserSettings.FromPattern))
                    {
                        log.DebugFormat("Checking pattern \"{0}\" for 'from' field \"{1}\"", _mailParserSettings.FromPattern, fromAddress);
                        // An invalid pattern throws here and is handled by the per-message catch.
                        downloadMail = new Regex(_mailParserSettings.FromPattern).Match(fromAddress).Success;
                    }

                    if (downloadMail)
                    {
                        string mailFileExtension = _mailParserSettings.MailFileExtension;
                        // Examples: an empty value gives ".eml", and "msg" gives ".msg".
                        if (string.IsNullOrEmpty(mailFileExtension))
                        {
                            mailFileExtension = ".eml";
                        }
                        else if (!mailFileExtension.StartsWith("."))
                        {
                            mailFileExtension = "." + mailFileExtension;
                        }
                        var tempFile = clsHelper.GetUniqueFileName(_downloadFolder, mailFileExtension);

                        MimeMessage fullMessageContent = _pop3Client.GetMessage(index);

                        if (_mailParserSettings.AttachmentsOnly)
                        {
                            try
                            {
                                log.DebugFormat("Retrieving attachments for message {0} (\"{1}\")", fullMessageContent.MessageId, subject);
                                // If saving fails, downloadMailBool stays false, so the message is
                                // not deleted.
                                _mimeHelper.SaveAllMailAttachmentsToFolder(fullMessageContent, _downloadFolder, fullMessageContent.MessageId);
                                downloadMailBool = true;
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error loading retrieved mail.", ex);
                            }
                        }
                        else
                        {
                            log.DebugFormat("Retrieving message {0} (\"{1}\") to file {2}", fullMessageContent.MessageId, subject, tempFile);
                            fullMessageContent.WriteTo(tempFile);
                            downloadMailBool = true;
                        }
                    }

                    // Only successfully saved mails are deleted. Filtered-out mails stay on the
                    // server and are checked again on every run.
                    if (_mailParserSettings.DeleteMail && downloadMailBool)
                    {
                        _pop3Client.DeleteMessage(index);
                    }
                }
                catch (Exception ex)
                {
                    // The per-message catch keeps one bad mail from stopping the batch. The index
                    // is zero-based, and the error text is cut to 1000 characters.
                    log.ErrorFormat("Error downloading mail {0} (subject: {1}, from: {2}. Details: {3}", index, subject, fromAddress, ex.Message.Truncate(1000, "…"));
                }
            }
        }
    }
}
