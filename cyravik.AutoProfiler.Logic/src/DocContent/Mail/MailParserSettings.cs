/*
 * Holds POP3 or IMAP mail fetch settings and a license check for the Limilabs Mail.dll library.
 * CheckMailDllLicensing throws, and so stops its caller, unless the library reports a valid
 * customer license.
 */
using System;

using cyravik.AutoProfiler.Logic.Settings;
using Limilabs.Mail.Licensing;

namespace cyravik.AutoProfiler.Logic.DocContent.Mail
{
    internal static class MailDllLicensingChecker
    {
        internal static void CheckMailDllLicensing()
        {
            var mailLicenseStatus = LicenseHelper.GetLicenseStatus();
            // Any other status throws, and the status name is put into the message.
            if (mailLicenseStatus != LicenseStatus.CustomerLicenseValid)
            {
                throw new Exception(string.Format("Mail.dll license is not valid: {0}.", mailLicenseStatus));
            }
        }
    }

    public class MailParserSettings : IDocContentParserSettings
    {
        /// <summary>
        /// Values are fixed at 0 to 2, so an unset FetchMode is POP3 and the numbers stay stable if
        /// members are reordered.
        /// </summary>
        public enum MailFetchMode : int
        {
            POP3 = 0,
            IMAP = 1,
            None = 2
        }

        public MailFetchMode FetchMode { get; set; }
        public string ServerName { get; set; }
        public int Port { get; set; }
        public bool Secure { get; set; }
        public bool SendStartTls { get; set; }
        public bool IgnoreInvalidCertificate { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }

        public string MailFileExtension { get; set; }
        public bool DeleteMail { get; set; }
        public bool AttachmentsOnly { get; set; }
        public bool UnifyAttachmentNames { get; set; }

        public string SubjectPattern { get; set; }
        public string FromPattern { get; set; }

        /// <summary>
        /// IMAP only
        /// </summary>
        public string ImapBoxName { get; set; }

        /// <summary>
        /// semicolon separated list of valid mail domains, used in outlook to determine target email address, which is not included in imap headers
        /// </summary>
        public string LocalMailDomains { get; set; }

    }
}
