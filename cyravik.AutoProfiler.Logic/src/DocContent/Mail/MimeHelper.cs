/*
 * Writes the parts of a MIME message to a folder and builds file names for them.
 * SaveAllMailAttachmentsToFolder stores file parts first and embedded messages second. Each name
 * comes either from the caller's base name or from the part's own name, passed through
 * CleanFileName, which drops characters outside a fixed set, and CleanFileNameAndCut, which also
 * shortens the result. GetAttachmentList only collects names and writes nothing.
 */
using log4net;
using MimeKit;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;


namespace cyravik.AutoProfiler.Logic.DocContent.Mail
{
    internal class MimeHelper
    {
        private ILog _log;
        private Contract.Configuration.AutoProfiler.MailParserSettings _mailParserSettings;

        public MimeHelper(ILog log, Contract.Configuration.AutoProfiler.MailParserSettings mailParserSettings)
        {
            _log = log;
            _mailParserSettings = mailParserSettings;
        }

        internal void SaveAllMailAttachmentsToFolder(MimeMessage msg, string downloadFolder, string uniqueAttachmentBaseName)
        {
            // Takes every MimePart marked as an attachment, plus any octet-stream or PDF part even
            // when it is inline; embedded messages are left to the second loop.
            foreach (MimePart attach in msg.BodyParts.Where(a => a is MimePart && (a.IsAttachment || a.ContentType.IsMimeType("application", "octet-stream") || a.ContentType.IsMimeType("application", "pdf"))))
            {
                string attFileName = attach.ContentDisposition?.FileName ?? attach.FileName;
                // A part without any name gets a GUID here, which has no dot, so its extension is
                // empty.
                string attCleanContentName = CleanFileName(attFileName); // does attFileName contain any extension?
                // The extension always comes from the part's own name, so a unified base name
                // still keeps ".pdf". For example "Q3 report.pdf" gives base "Q3report" and
                // extension ".pdf".
                string attBaseName = CleanFileNameAndCut(_mailParserSettings.UnifyAttachmentNames ? uniqueAttachmentBaseName : Path.GetFileNameWithoutExtension(attCleanContentName)); // cut to 50 chars 
                string attExt = Path.GetExtension(attCleanContentName);

                string fullTempFilename = clsHelper.GetUniqueFileName(downloadFolder, attBaseName, attExt);
                // FileMode.Create overwrites an existing file, and DecodeTo removes the transfer
                // encoding, such as base64, so the raw file bytes are written.
                using (FileStream outputStream = new FileStream(fullTempFilename, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    attach.Content.DecodeTo(outputStream);
                    outputStream.Close();
                }
                _log.DebugFormat("Storing attachment to file {0}", fullTempFilename);
            }
            foreach (MimeEntity attach in msg.BodyParts.Where(a => a is MessagePart))
            {
                MessagePart messagePart = (attach as MessagePart);
                // Embedded messages are named after their own subject, or after the unified base
                // name, and saved as .eml.
                string attBaseName = CleanFileNameAndCut(_mailParserSettings.UnifyAttachmentNames ? uniqueAttachmentBaseName : messagePart.Message.Subject); // cut to 50 chars 

                string fullTempFilename = clsHelper.GetUniqueFileName(downloadFolder, attBaseName, ".eml");
                messagePart.Message.WriteTo(fullTempFilename);

                _log.DebugFormat("Storing message to file {0}", fullTempFilename);
            }
        }


        internal List<string> GetAttachmentList(MimeMessage msg)
        {
            var res = new List<string>();
            // Only parts that are MimeParts marked as attachments count. A part with neither a
            // disposition file name nor a Content-Type name adds null to the list.
            foreach (var attach in msg.Attachments)
            {
                if (attach is MimePart && attach.IsAttachment)
                {
                    var attFileName = attach.ContentDisposition?.FileName ?? attach.ContentType.Name;
                    res.Add(attFileName);
                }
            }
            return res;
        }

        internal string CleanFileName(string attBaseName)
        {
            // An empty or null name becomes a random GUID so the file still gets a name.
            if (string.IsNullOrEmpty(attBaseName))
                return System.Guid.NewGuid().ToString();
            else
            {
                string cleanFileName = attBaseName;
                // Removes every character except ASCII letters, digits, German umlauts, ß, hyphen,
                // underscore, parentheses, exclamation mark and dot: "a/b c?.txt" gives "abc.txt".
                // A name made only of removed characters comes back as an empty string.
                var allowedRegex = new Regex("[^a-zA-Z0-9äöüÄÖÜß\\-_()!.]");
                cleanFileName = allowedRegex.Replace(attBaseName, "");
                return cleanFileName;
            }
        }

        internal string CleanFileNameAndCut(string attBaseName)
        {
            // The GUID fallback is checked before cleaning, so a name that cleaning empties is
            // still passed to Truncate.
            if (string.IsNullOrEmpty(attBaseName))
                return System.Guid.NewGuid().ToString();
            else
            {
                // Cleans the name, then cuts it with Truncate at 50 characters and an ellipsis.
                return CleanFileName(attBaseName).Truncate(50, "…"); // cut to 50 chars 
            }
        }
    }
}
