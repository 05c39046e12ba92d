/*
 * Loads one saved mail file with MimeKit and turns it into flat values: joined address lists,
 * subject, send date, sensitivity, body and attachments, plus a classification against a list of
 * local mail domains. All work happens in the constructor, which calls GenerateMailMetadata only
 * when the file name ends with the configured mail extension; otherwise every property keeps its
 * default. GenerateMailMetadata fills the fields, then sets the mail type and the external address
 * by matching each address with one regex and checking its upper-cased domain against the local
 * list, with GetMailLocalBox finding the local party. The public properties only return these
 * fields.
 */
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;
using MimeKit;
using MimeKit.Cryptography;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace cyravik.AutoProfiler.Logic.DocContent.Mail
{
    public class dvMailItem
    {
		#region Private Members
		private static readonly ILog _log = LogManager.GetLogger("AUTOPROFILER_MAIL");
		private MimeMessage _message = null;
		private MimeHelper _mimeHelper = null;
		private List<string> _localMailDomains = null;
        private Regex rMailAddress = new Regex(@"^(?<user>[\w-\.]+)@(?<domain>([\w-]{1,}\.)+)(?<tld>(([\w-]{1,63}\.)?[\w-]{1,63}))$");

		private MailParserSettings _mailParserSettings = null;

		#region Instance Variables
		// Instance variables
		private List<string> _attachmentList = null;
        private string _MAILFULLADDR = string.Empty;
		private string _MAILFULLDOMAIN = string.Empty;
		private string _MAILTLD = string.Empty;
		private string _MAILPRETLD = string.Empty;
		private string _MAILTYPE = string.Empty;
		private string _MAILUSERNAME = string.Empty;
		private string _MAILMESSAGEID = string.Empty;
		private string _MAILSUBJECT = string.Empty;
		private DateTime? _MAILSENDDATE = null;
		private string _MAILFROM = string.Empty;
		private string _MAILTO = string.Empty;
		private string _MAILCC = string.Empty;
		private string _MAILLOCALBOX = string.Empty;
		private string _MAILBODY = string.Empty;
		private bool _ISHTML = false;
		private int _MAILATTCOUNT = 0;
		private string _MAILSENSITIVITY = string.Empty;
        private string _MAILKEYWORDS = string.Empty;
        // Instance variables
		#endregion Instance Variables
		#endregion Private Members

		#region Ctor 
		public dvMailItem(string sourceFileName, List<string> localMailDomains, MailParserSettings mailParserSettings) {
			_localMailDomains = localMailDomains;
			_mailParserSettings = mailParserSettings;
			_mimeHelper = new MimeHelper(_log, mailParserSettings);
			// The extension check ignores case. A file with any other ending yields an item whose
			// fields are all empty, null or zero.
			if (sourceFileName.EndsWith(_mailParserSettings.MailFileExtension, StringComparison.CurrentCultureIgnoreCase)) {
				_message = MimeMessage.Load(sourceFileName);
				GenerateMailMetadata();
			}
		}
		#endregion

		#region Private Methods
		private string GetAddressString(List<string> addressList)
		{
			if (addressList == null) return string.Empty;
			string allAddresses = string.Empty;
			foreach (string addr in addressList)
			{
				allAddresses += addr + "; ";
			}
			// Trim removes the final space first, so that Trim(';') can then remove the last
			// semicolon.
			allAddresses = allAddresses.Trim().Trim(new char[] { ';' });
			// Truncate to maximum size 900 (according to document private database)
			int truncSize = Math.Min(allAddresses.Length, 900);
			return allAddresses.Substring(0, truncSize);
		}

		private void GenerateMailMetadata()
		{
			List<string> fromList = null;
			List<string> toList = null;
			List<string> ccList = null;
			if (_message != null) {
				fromList = new List<string>();
				fromList.AddRange(_message.From.Mailboxes.ToList().ConvertAll(mb => mb.Address));

				toList = new List<string>();
				toList.AddRange(_message.To.Mailboxes.ToList().ConvertAll(mb => mb.Address));
                
				ccList = new List<string>();
				ccList.AddRange(_message.Cc.Mailboxes.ToList().ConvertAll(mb => mb.Address));

				// Mailboxes without an address are dropped so they never reach the joined strings
				// or the regex matching below.
				fromList.RemoveAll(item => item == null);
				toList.RemoveAll(item => item == null);
                ccList.RemoveAll(item => item == null);

				_MAILFROM = GetAddressString(fromList);
				_MAILTO = GetAddressString(toList);
				_MAILCC = GetAddressString(ccList);

				_MAILMESSAGEID = String.IsNullOrEmpty(_message.MessageId) ? "" : _message.MessageId;

				string hlp = String.IsNullOrEmpty(_message.Subject) ? "" : _message.Subject.Trim();
				if (!string.IsNullOrEmpty(hlp)) {
					// Truncate to maximum size 900 (according to document private database)
					int aLen = Math.Min(900, hlp.Length);
					_MAILSUBJECT = hlp.Substring(0, aLen);
				}
				// The header date is converted to this machine's local time zone before its offset
				// is dropped.
				_MAILSENDDATE = _message.Date.ToLocalTime().DateTime;
				var header = _message.Headers.Where(x => x.Id == HeaderId.Sensitivity).FirstOrDefault();
				if (header != null)
					_MAILSENSITIVITY = header.Value;
				else
					_MAILSENSITIVITY = "normal";
				var appPkcs7Mime = _message.Body as ApplicationPkcs7Mime;
				// Encrypted means multipart/encrypted or S/MIME enveloped data. For such messages
				// the body, HTML flag, attachment count and attachment list keep their defaults.
				bool isEncrypted = _message.Body is MultipartEncrypted || (appPkcs7Mime != null && appPkcs7Mime.SecureMimeType == SecureMimeType.EnvelopedData);
				if (!isEncrypted) {
					// The HTML body wins when present; otherwise the plain text body is taken,
					// which may be null.
					if (!string.IsNullOrEmpty(_message.HtmlBody)) {
						_MAILBODY = _message.HtmlBody;
						_ISHTML = true;
					} else {
						_MAILBODY = _message.TextBody;
						_ISHTML = false;
					}
					_MAILATTCOUNT = _message.Attachments.Count();
					_attachmentList = _mimeHelper.GetAttachmentList(_message);
				}
			}
			// First, check if the from address is a local address
			Match mFrom = rMailAddress.Match(_MAILFROM);
			if (mFrom.Success)
			{
				string user = mFrom.Groups["user"].Value;
				string ticker = mFrom.Groups["domain"].Value;
				string tld = mFrom.Groups["tld"].Value;
				// The domain is compared upper-cased, so entries in _localMailDomains must be
				// upper case to match. An external sender makes the mail INCOMING with the local
				// box taken from To, then Cc; if neither holds a local address, the type becomes
				// EXTERNAL.
				if (!_localMailDomains.Contains((ticker + tld).ToUpper()))
				{
					_MAILTYPE = "INCOMING";
					_MAILUSERNAME = user;
					_MAILTLD = tld;
					_MAILFULLDOMAIN = ticker + tld;
					_MAILPRETLD = ticker.Trim(new char[] { '.' });
					_MAILFULLADDR = _MAILFROM;
					_MAILLOCALBOX = GetMailLocalBox(toList);
					if (string.IsNullOrEmpty(_MAILLOCALBOX)) _MAILLOCALBOX = GetMailLocalBox(ccList);
					if (string.IsNullOrEmpty(_MAILLOCALBOX)) _MAILTYPE = "EXTERNAL";
					return;
				}
				else
				{
					// A local sender: the first external recipient, searched in To and then in Cc,
					// makes the mail OUTGOING, becomes the full address and takes the sender as
					// local box.
					if (toList != null)
					{
						foreach (string toItem in toList)
						{
							Match m = rMailAddress.Match(toItem);
							if (m.Success)
							{
								user = m.Groups["user"].Value;
								ticker = m.Groups["domain"].Value;
								tld = m.Groups["tld"].Value;
								if (!_localMailDomains.Contains((ticker + tld).ToUpper()))
								{
									_MAILTYPE = "OUTGOING";
									_MAILUSERNAME = user;
									_MAILTLD = tld;
									_MAILFULLDOMAIN = ticker + tld;
									_MAILPRETLD = ticker.Trim(new char[] { '.' });
									_MAILFULLADDR = toItem;
									_MAILLOCALBOX = GetMailLocalBox(fromList);
									return;
								}
							}
						}
					}
					if (ccList != null)
					{
						foreach (string ccItem in ccList)
						{
							Match m = rMailAddress.Match(ccItem);
							if (m.Success)
							{
								user = m.Groups["user"].Value;
								ticker = m.Groups["domain"].Value;
								tld = m.Groups["tld"].Value;
								if (!_localMailDomains.Contains((ticker + tld).ToUpper()))
								{
									_MAILTYPE = "OUTGOING";
									_MAILUSERNAME = user;
									_MAILTLD = tld;
									_MAILFULLDOMAIN = ticker + tld;
									_MAILPRETLD = ticker.Trim(new char[] { '.' });
									_MAILFULLADDR = ccItem;
									_MAILLOCALBOX = GetMailLocalBox(fromList);
									return;
								}
							}
						}
					}
				}
			}
			// Reached when the sender did not match, or when a local sender has only local
			// recipients. The first To address decides: a local domain gives INTERNAL, any other
			// gives EXTERNAL. If To is empty or its first entry does not match, the type and
			// address fields stay empty.
			if (toList != null && toList.Count > 0)
			{
				string toItem = toList[0];
				Match m = rMailAddress.Match(toItem);
				if (m.Success)
				{
					string user = m.Groups["user"].Value;
					string ticker = m.Groups["domain"].Value;
					string tld = m.Groups["tld"].Value;
					if (_localMailDomains.Contains((ticker + tld).ToUpper()))
					{
						_MAILTYPE = "INTERNAL";
					}
					else
					{
						_MAILTYPE = "EXTERNAL";
					}
					_MAILUSERNAME = user;
					_MAILTLD = tld;
					_MAILFULLDOMAIN = ticker + tld;
					_MAILPRETLD = ticker.Trim(new char[] { '.' });
					_MAILFULLADDR = toItem;
					_MAILLOCALBOX = GetMailLocalBox(fromList);
					// The local box is searched in From, then To, then Cc, stopping at the first
					// list that holds a local address.
					if (string.IsNullOrEmpty(_MAILLOCALBOX)) _MAILLOCALBOX = GetMailLocalBox(toList);
					if (string.IsNullOrEmpty(_MAILLOCALBOX)) _MAILLOCALBOX = GetMailLocalBox(ccList);
				}
			}
		}

		/// <summary>
		/// Returns the first address whose domain is in the local list, or null when the list is
		/// null or holds no local address; callers chain it across From, To and Cc.
		/// </summary>
		private string GetMailLocalBox(List<string> addrList){
			if (addrList == null) return null;
			foreach (string addr in addrList) {
				Match m = rMailAddress.Match(addr);
				if (m.Success) {
					string user = m.Groups["user"].Value;
					string ticker = m.Groups["domain"].Value;
					string tld = m.Groups["tld"].Value;
					if (_localMailDomains.Contains((ticker + tld).ToUpper()))
						return addr;
				}
			}
			return null;
		}
		#endregion Private Methods

		#region Public Properties

		/// <summary>
		/// Read-only views of the fields set during construction; AttachmentList stays null for
		/// encrypted messages and for files that were not loaded.
		/// </summary>
		public string MAILFULLADDR { get { return _MAILFULLADDR; } }
		public string MAILFULLDOMAIN { get { return _MAILFULLDOMAIN; } }
		public string MAILTLD { get { return _MAILTLD; } }
		public string MAILPRETLD { get { return _MAILPRETLD; } }
		public string MAILTYPE { get { return _MAILTYPE; } }
		public string MAILUSERNAME { get { return _MAILUSERNAME; } }
		public string MAILBODY { get { return _MAILBODY; } }
		public string MAILMESSAGEID { get { return _MAILMESSAGEID; } }
		public string MAILSUBJECT { get { return _MAILSUBJECT; } }
		public DateTime? MAILSENDDATE { get { return _MAILSENDDATE; } }
		public string MAILFROM { get { return _MAILFROM; } }
		public string MAILTO { get { return _MAILTO; } }
		public string MAILCC { get { return _MAILCC; } }
		public string MAILLOCALBOX { get { return _MAILLOCALBOX; } }
		public bool ISHTML { get { return _ISHTML; } }
		public int MAILATTCOUNT { get { return _MAILATTCOUNT; } }
		public string MAILSENSITIVITY { get { return _MAILSENSITIVITY; } }
		public string MAILKEYWORDS { get { return _MAILKEYWORDS; } }
		public List<string> AttachmentList { get { return _attachmentList; } }

		#endregion Public Properties
	}
}
