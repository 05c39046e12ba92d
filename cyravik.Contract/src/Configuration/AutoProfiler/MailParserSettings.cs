/*
 * Settings for a mail parser: how mail is fetched (POP3, IMAP, Azure or none), the server, the
 * port and transport security, the login, and filters and naming rules for fetched mail and
 * attachments. Each property carries a Documentation attribute; Password's sets CensorValue, and
 * SendStartTls's uses the Empty content type instead of Table. Only MailFileExtension has an
 * initial value, ".eml"; every other property starts at its type's default.
 */
using cyravik.Contract.Documentation;
using System;
using System.Xml.Serialization;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class MailParserSettings : IDocContentParserSettings
	{
		/// <summary>
		/// The numbers are explicit, so stored values keep their meaning. None is 2, not 0, and a
		/// new instance's FetchMode is POP3 because POP3 is 0.
		/// </summary>
		public enum MailFetchMode
		{
			POP3 = 0,
			IMAP = 1,
			None = 2,
			MicrosoftAzure = 3
		}

		/// <summary>
		/// NotSelected is 0 and therefore the value on a new instance; it is distinct from None,
		/// which is 1.
		/// </summary>
		public enum dvMailSecurity
		{
			NotSelected = 0,
			None = 1,
			Auto = 2,
			Tls12 = 3
		}

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public MailFetchMode FetchMode { get; set; }


		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string ServerName { get; set; }


		/// <summary>
		/// Port starts at 0 until set.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public int Port { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public dvMailSecurity SecureMode { get; set; }

		/// <summary>
		/// Secure is a separate bool next to SecureMode, and no code here ties one to the other.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool Secure { get; set; }

		[Documentation(ContentType = DocumentationContentType.Empty)]
		public bool SendStartTls { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool IgnoreInvalidCertificate { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string Username { get; set; }

		/// <summary>
		/// The password is held as plain text; CensorValue is set only on its Documentation
		/// attribute.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text, CensorValue = true)]
		public string Password { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool DeleteMail { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool AttachmentsOnly { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool UnifyAttachmentNames { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string SubjectPattern { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string FromPattern { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string MailFileExtension { get; set; } = ".eml";


		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string ImapBoxName { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string LocalMailDomains { get; set; }

		/// <summary>
		/// This stays null until assigned, because no instance is created here.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public AzureMailSettings AzureMailRetrieval { get; set; }
	}
}
