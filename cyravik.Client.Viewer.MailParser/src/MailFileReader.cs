/*
 * Reads an Outlook .msg file or a MIME .eml file from disk and fills a MailProperties with sender,
 * recipients, subject, date, attachment names and, unless only headers are wanted, the body. In an
 * HTML body, each img tag whose src is a cid: reference is swapped for an img tag that carries the
 * matching attachment's bytes as a base64 data URI. When an .msg holds a single smime.p7m
 * attachment, that attachment's bytes are parsed as a MIME message, and attachments and inline
 * images come from it instead. Nothing is cached: every public method reopens the file, so the
 * index a Save method takes counts the same attachments, in the same order, as the AttachmentList
 * built for that format.
 */
namespace cyravik.Client.Viewer.MailParser
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using MsgReader.Mime;
    using MsgReader.Mime.Decode;
    using MsgReader.Mime.Header;
    using MsgReader.Outlook;

    public class MailFileReader
    {
        /// <summary>
        /// Only the path is fixed here; the file is read afresh by each Get or Save call.
        /// </summary>
        private readonly FileInfo _fi;
        /// <summary>
        /// Group 1 captures the src value between single or double quotes, e.g. &lt;img width=10
        /// src="cid:logo@x"&gt; gives cid:logo@x; a tag with an unquoted src does not match and is
        /// left as it is.
        /// </summary>
        private readonly Regex _imgFinderRegex = new Regex(
            "<img\\s[^>]*?src\\s*=\\s*['\\\"]([^'\\\"]*?)['\\\"][^>]*?>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);


        // In .NET 5+/Core, encodings are not registered by default, so we need to load them from the CodePagesEncodingProvider
        static MailFileReader()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // The catch swallows only ArgumentException from adding the mapping, so the fallback
            // decoder below is still installed when that call throws.
            try
            {
                EncodingFinder.AddMapping("X-USER-DEFINED", Encoding.Default);
            }
            catch (ArgumentException)
            {
                // Ignore
            }

            // For "This is a digitally signed message in Secure MIME format. Since your mail reader does not understand this format, some or all of this message may not be legible."
            // If there is a `smime.p7m` file (unknown encoding)
            EncodingFinder.FallbackDecoder = (charset) => Encoding.Default;
        }

        /// <summary>
        /// A missing or unreadable file is only reported once a Get or Save method opens it.
        /// </summary>
        public MailFileReader(string filename)
        {
            this._fi = new FileInfo(filename);
        }

        public MailProperties GetMSGProperties()
        {
            return this.GetMSGProperties(false);
        }
        /// <summary>
        /// With headerOnly set, Body and IsHTML are left unset and no inline image work is done,
        /// but attachment names and Size are still filled.
        /// </summary>
        public MailProperties GetMSGProperties(bool headerOnly)
        {
            MailProperties msgProperties = new MailProperties();

            // FileShare.ReadWrite lets the file be opened even while another process has it open
            // for writing.
            using (FileStream fsSource = new FileStream(this._fi.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var msg = new Storage.Message(fsSource, FileAccess.Read, false);
                msgProperties.From = msg.GetEmailSenderRfc822Format();
                msgProperties.FromAddress = msg.Sender?.Email ?? string.Empty;
                msgProperties.To = msg.GetEmailRecipientsRfc822Format(RecipientType.To);
                // Unlike To, this holds bare addresses joined by a comma with no space, e.g.
                // "a@x,b@y" for two To recipients.
                msgProperties.ToAddresses =
                    string.Join(",",
                        msg.Recipients.Where(r => r.Type == RecipientType.To).Select(r => r.Email));
                
                msgProperties.Cc = msg.GetEmailRecipientsRfc822Format(RecipientType.Cc);
                msgProperties.CcAddresses =
                    string.Join(",",
                        msg.Recipients.Where(r => r.Type == RecipientType.Cc).Select(r => r.Email));

                msgProperties.Bcc = msg.GetEmailRecipientsRfc822Format(RecipientType.Bcc);
                msgProperties.BccAddresses =
                    string.Join(",",
                        msg.Recipients.Where(r => r.Type == RecipientType.Bcc).Select(r => r.Email));
                // An empty or missing subject leaves Subject at its default null.
                if (!string.IsNullOrEmpty(msg.Subject))
                {
                    msgProperties.Subject = msg.Subject;
                }
                // Without a SentOn value Date stays default(DateTime); otherwise it is converted
                // to the local machine's time zone.
                if (msg.SentOn.HasValue) msgProperties.Date = msg.SentOn.Value.ToLocalTime().DateTime;
                msgProperties.AttachmentList = this.ExtractMsgAttachments(msg);
                // Size is the length of the file on disk, not of the decoded message.
                msgProperties.Size = (int)this._fi.Length;
                if (!headerOnly)
                {
                    if (!string.IsNullOrEmpty(msg.BodyHtml))
                    {
                        msgProperties.IsHTML = true;
                        // Each matched img tag is passed to InlineImagesForMsg, which hands back
                        // either the original tag or a data URI replacement.
                        msgProperties.Body = this._imgFinderRegex.Replace(msg.BodyHtml, m => this.InlineImagesForMsg(m, msg));
                    }
                    else
                    {
                        msgProperties.IsHTML = false;
                        msgProperties.Body = msg.BodyText;
                    }
                }


            }
            return msgProperties;
        }

        /// <summary>
        /// Collects attachment file names in the order SaveAttachmentFromMSG uses for its index.
        /// </summary>
        private List<string> ExtractMsgAttachments(Storage.Message msg)
        {
            var res = new List<string>();

            // For "This is a digitally signed message in Secure MIME format. Since your mail reader does not understand this format, some or all of this message may not be legible."
            // If there is a `smime.p7m` attachment, extract attachments from it instead
            if (msg.Attachments.Count == 1 && string.Equals(msg.GetAttachmentNames(), "smime.p7m", StringComparison.OrdinalIgnoreCase))
            {
                // Attachment is smime.p7m
                var mimeMessage = new Message((msg.Attachments[0] as Storage.Attachment).Data);

                // In the signed case every part in the inner message's Attachments list is named,
                // matching the direct index into that list in SaveAttachmentFromMSG.
                foreach (var attachment in mimeMessage.Attachments)
                {
                    res.Add(attachment.FileName);
                }
            }
            else
            {
                // OfType drops any entry in msg.Attachments that is not a Storage.Attachment, so
                // such entries are neither listed nor counted by the save index.
                foreach (var attachment in msg.Attachments.OfType<Storage.Attachment>())
                {
                    res.Add(attachment.FileName);
                }
            }

            return res;
        }

        /// <summary>
        /// Regex callback: returns the text that replaces one img match in an .msg HTML body.
        /// </summary>
        private string InlineImagesForMsg(Match match, Storage.Message msg)
        {
            var imgSrc = match.Groups[1].Value;
            if (!imgSrc.StartsWith("cid:", StringComparison.OrdinalIgnoreCase))
                return match.Value;
            // Strips the four characters of "cid:", so "cid:logo@x" becomes "logo@x", which is
            // then compared to ContentId ignoring case.
            var cid = imgSrc.Substring(4);


            // For "This is a digitally signed message in Secure MIME format. Since your mail reader does not understand this format, some or all of this message may not be legible."
            // If there is a `smime.p7m` attachment, extract attachments from it instead
            if (msg.Attachments.Count == 1 && string.Equals(msg.GetAttachmentNames(), "smime.p7m", StringComparison.OrdinalIgnoreCase))
            {
                // Attachment is smime.p7m
                var mimeMessage = new Message((msg.Attachments[0] as Storage.Attachment).Data);
                // For a signed message the lookup runs against the parts of the inner MIME
                // message.
                return this.InlineImagesForEml(match, mimeMessage);
            }

            var att = msg.Attachments.OfType<Storage.Attachment>()
                .FirstOrDefault(a => String.Equals(a.ContentId, cid, StringComparison.OrdinalIgnoreCase));
            if (att == null)
                return match.Value;

            // The media type comes from the file extension, lowercased first: "Logo.PNG" gives
            // image/png, while a null name or any other extension gives plain "image".
            var ext = Path.GetExtension(att.FileName)?.ToLowerInvariant();
            var mediaType = "image";
            if (ext == ".gif")
                mediaType = "image/gif";
            else if (ext == ".jpg" || ext == ".jpeg")
                mediaType = "image/jpeg";
            else if (ext == ".png")
                mediaType = "image/png";

            // The new tag keeps only src, so other attributes of the original tag such as width or
            // alt are dropped.
            return
                "<img src=\"data:" + mediaType + ";base64," +
                Convert.ToBase64String(att.Data) + "\"/>";

        }


        /// <summary>
        /// Same result as GetMSGProperties, but read from a MIME message loaded through MsgReader's
        /// Message.Load.
        /// </summary>
        public MailProperties GetEMLProperties(bool headerOnly)
        {
            var mime = Message.Load(this._fi);

            MailProperties msgProperties = new MailProperties();
            // Without headers the sender, recipient, subject and date fields all stay at their
            // defaults.
            if (mime.Headers != null)
            {
                MessageHeader header = mime.Headers;

                msgProperties.From = header.From?.ToString() ?? string.Empty;
                msgProperties.FromAddress = header.From?.Address ?? string.Empty;

                // Each address is rendered by its own ToString and joined with ", ", so display
                // names are kept.
                msgProperties.To = (header.To != null && header.To.Count > 0)
                    ? string.Join(", ", header.To)
                    : string.Empty;

                // HasValidMailAddress filters out entries with no usable address, so this list can
                // hold fewer entries than To.
                msgProperties.ToAddresses = (header.To != null && header.To.Count > 0)
                    ? string.Join(",", header.To.Where(x => x.HasValidMailAddress).Select(x => x.Address))
                    : string.Empty;

                msgProperties.Cc = (header.Cc != null && header.Cc.Count > 0)
                    ? string.Join(", ", header.Cc)
                    : string.Empty;

                msgProperties.CcAddresses = (header.Cc != null && header.Cc.Count > 0)
                    ? string.Join(",", header.Cc.Where(x => x.HasValidMailAddress).Select(x => x.Address))
                    : string.Empty;

                msgProperties.Bcc = (header.Bcc != null && header.Bcc.Count > 0)
                         ? string.Join(", ", header.Bcc)
                         : string.Empty;

                msgProperties.BccAddresses = (header.Bcc != null && header.Bcc.Count > 0)
                    ? string.Join(",", header.Bcc.Where(x => x.HasValidMailAddress).Select(x => x.Address))
                    : string.Empty;

                // Trim removes surrounding whitespace; a null subject stays null.
                msgProperties.Subject = header.Subject?.Trim();
                msgProperties.Date = header.DateSent.ToLocalTime().DateTime;
            }

            //look for html/text body's
            if (!headerOnly)
            {
                if (mime.HtmlBody != null)
                { // this is a html  email
                    msgProperties.IsHTML = true;
                    msgProperties.Body = this._imgFinderRegex.Replace(mime.HtmlBody.GetBodyAsText(), m => this.InlineImagesForEml(m, mime));
                }
                else if (mime.TextBody != null)
                {  // there is no html body, use the text body
                    msgProperties.IsHTML = false;
                    msgProperties.Body = mime.TextBody.GetBodyAsText();
                }
                else
                {
                    msgProperties.IsHTML = false;
                    msgProperties.Body = String.Empty;
                }
            }
            // Attachment names are filled even with headerOnly set or headers missing; only parts
            // with IsAttachment set are kept, in the same order SaveAttachmentFromEML counts.
            msgProperties.AttachmentList = mime.Attachments
                .Where(x => x.IsAttachment)
                .Select(x => x.FileName)
                .ToList();


            return msgProperties;
        }

        /// <summary>
        /// Here the media type comes from the part's own Content-Type rather than from a file
        /// extension.
        /// </summary>
        private string InlineImagesForEml(Match match, Message mime)
        {
            var imgSrc = match.Groups[1].Value;
            if (!imgSrc.StartsWith("cid:", StringComparison.OrdinalIgnoreCase))
                return match.Value;
            var cid = imgSrc.Substring(4);
            var ad = mime.Attachments
                .FirstOrDefault(a => String.Equals(a.ContentId, cid, StringComparison.OrdinalIgnoreCase));
            if (ad == null)
                return match.Value;

            return "<img src=\"data:" + ad.ContentType.MediaType + ";base64," + Convert.ToBase64String(ad.Body) + "\"/>";
        }

        /// <summary>
        /// attachmentIndex counts only IsAttachment parts, so it lines up with the AttachmentList
        /// from GetEMLProperties; an existing target file is overwritten.
        /// </summary>
        public void SaveAttachmentFromEML(int attachmentIndex, string targetFile)
        {
            var mime = Message.Load(this._fi);
            using (var fs = new FileStream(targetFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                mime.Attachments.Where(x => x.IsAttachment).ElementAt(attachmentIndex).Save(fs);
            }
        }

        public void SaveAttachmentFromMSG(int attachmentIndex, string targetFile)
        {
            using (FileStream fsSource = new FileStream(this._fi.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var msg = new Storage.Message(fsSource, FileAccess.Read, false);

                // For "This is a digitally signed message in Secure MIME format. Since your mail reader does not understand this format, some or all of this message may not be legible."
                // If there is a `smime.p7m` attachment, extract attachments from it instead
                if (msg.Attachments.Count == 1 && string.Equals(msg.GetAttachmentNames(), "smime.p7m", StringComparison.OrdinalIgnoreCase))
                {
                    // Attachment is smime.p7m
                    var mimeMessage = new Message((msg.Attachments[0] as Storage.Attachment).Data);
                    using (var fs = new FileStream(targetFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // The index goes straight into the inner message's Attachments list, the
                        // same list ExtractMsgAttachments names in the signed case.
                        mimeMessage.Attachments[attachmentIndex].Save(fs);
                    }
                }
                else
                {
                    // ElementAt throws ArgumentOutOfRangeException when the index is past the last
                    // Storage.Attachment; File.WriteAllBytes replaces any existing target.
                    var attachment = msg.Attachments.OfType<Storage.Attachment>().ElementAt(attachmentIndex);
                    File.WriteAllBytes(targetFile, attachment.Data);
                }
            }
        }
    }
}
