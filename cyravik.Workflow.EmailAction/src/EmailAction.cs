/*
 * Sends an e-mail as a workflow step. RunAction resolves the mail settings, either from the
 * server's mail configuration or from this action's own fields. It then downloads the requested
 * document versions into temporary files, collects recipients from task assignments, group members
 * and explicit addresses, and sends either one joined mail or one mail per recipient. Every send
 * goes through TrySendEMail, which paces and retries SendEMail, and SendEMail picks MailKit SMTP
 * or Microsoft Graph by MailProvider. RunAction must set the resolved security and authentication
 * fields before any send. A static rate-limit counter is shared by all instances, and temporary
 * files are deleted on both the abort and the normal path.
 */
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Helpers;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Workflow.EmailAction.Properties;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using MimeKit.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
// Azure Identity and Microsoft Graph for Microsoft OAuth
using Azure.Identity;
using Microsoft.Graph;
using Microsoft.Graph.Users.Item.SendMail;
using Azure.Core;
using Microsoft.Graph.Models;

namespace cyravik.Workflow.EmailAction
{
    /// <summary>
    /// Registers the class with the workflow engine under this class name and action name. The
    /// public properties carrying WorkflowActionConfigurationAttribute are the configurable fields,
    /// grouped by their Category strings.
    /// </summary>
    [WorkflowActionInfo(WorkflowActionClass = "cyravik.Workflow.EmailAction", WorkflowActionName = "EmailAction", WorkflowActionDescription = "Sends an E-Mail during a workflow")]
    public class EmailAction : IWorkflowAction
    {
        #region internal classes

        /// <summary>
        /// One downloaded attachment: the path of a temporary file written by
        /// CreateAttachmentForVersionId and the content type reported by the download response.
        /// RunAction deletes these files after sending or when it aborts.
        /// </summary>
        internal class EmailAttachment
        {
            /// <summary>
            /// Full path inside the system temp directory. SMTP attaches the file by this path,
            /// while Graph reads its bytes and uses the file name part as the attachment name.
            /// </summary>
            internal string DocumentFileName { get; set; }

            /// <summary>
            /// Parsed from the download's Content-Type header. SMTP re-parses its string form into
            /// a MimeKit type, while Graph uses only its media type.
            /// </summary>
            internal System.Net.Mime.ContentType HttpContentType { get; set; }
        }

        /// <summary>
        /// Resolved form of the SmtpSecurity string. RunAction matches upper-cased names against
        /// these members, and SendEMail turns the chosen member into a MailKit SecureSocketOptions
        /// value.
        /// </summary>
        internal enum SmtpSecuritySetting
        {
            /// <summary>
            /// Connects with SecureSocketOptions.None, so neither SSL on connect nor STARTTLS is
            /// requested.
            /// </summary>
            No_Encryption = 0,
            /// <summary>
            /// Maps to SecureSocketOptions.Auto and allows TLS 1.1, TLS 1.2 and the system default
            /// protocols.
            /// </summary>
            Automatic_Best_Encryption = 1,
            /// <summary>
            /// Maps to SecureSocketOptions.StartTls, with TLS 1.2 as the only permitted protocol.
            /// </summary>
            Enforce_TLS1_2 = 2
        }

        /// <summary>
        /// Parsed case-insensitively from SmtpAuthentication by Enum.Parse, so the member names are
        /// exactly the accepted strings.
        /// </summary>
        internal enum SmtpAuthenticationSetting
        {
            /// <summary>
            /// Plain MailKit Authenticate with user name and password, letting MailKit choose a
            /// mechanism the server advertises.
            /// </summary>
            Default = 0,
            /// <summary>
            /// Authenticates through MailKit's SaslMechanismNtlm with the configured user name and
            /// password.
            /// </summary>
            NTLM = 1
        }

        /// <summary>
        /// Provider choice. SendEMail compares MailProvider against these member names, ignoring
        /// case.
        /// </summary>
        internal enum dvMailProvider
        {
            /// <summary>
            /// None has no branch in SendEMail, so a send with this provider returns false without
            /// contacting any server, and TrySendEMail then retries it up to ten times.
            /// </summary>
            None = 0,
            /// <summary>
            /// Also the branch taken when MailProvider is null or empty.
            /// </summary>
            SMTP = 1,
            /// <summary>
            /// Sends through Microsoft Graph with client-credential OAuth, using TenantId, ClientId
            /// and ClientSecret.
            /// </summary>
            Microsoft = 2
        }
        #endregion

        /// <summary>
        /// Static, so shared by all EmailAction instances. It holds the number of rate-limit waits
        /// counted by the last successful TrySendEMail. Every later send pauses three seconds per
        /// cycle before its first attempt; for example, a value of 4 gives a 12 second pause. It is
        /// only written after a successful send.
        /// </summary>
        private static int _lastDeterminedWaitCycles = 0;

        /// <summary>
        /// Set by RunAction from SmtpSecurity or SmtpSecure before any send; only the SMTP branch
        /// of SendEMail reads it.
        /// </summary>
        private SmtpSecuritySetting _selectedSecuritySetting = SmtpSecuritySetting.No_Encryption;

        /// <summary>
        /// Set by RunAction from SmtpAuthentication. Credentials are only sent when both the user
        /// name and the password are non-empty.
        /// </summary>
        private SmtpAuthenticationSetting _selectedAuthenticationSetting = SmtpAuthenticationSetting.Default;

        /// <summary>
        /// If true, mail settings from server will be used, overriding the values provided in this action.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS1 Mail provider settings",
            FieldName = "UseSmtpSettingsFromServer", FieldPrompt = "Use mail settings from server",
            FieldType = "B",
            FieldDescription = "If true, mail settings from server will be used, overriding the values provided in this action.",
            Required = false)]
        public bool UseSmtpSettingsFromServer { get; set; }

        /// <summary>
        /// Specifies the mail provider
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS1 Mail provider settings",
            FieldName = "MailProvider", FieldPrompt = "Provider",
            FieldType = "S",
            FieldDescription = "Specifies the mail provider",
            Required = false,
            LookupValues =
                new[]
                {
                        nameof(dvMailProvider.None),
                        nameof(dvMailProvider.SMTP),
                        nameof(dvMailProvider.Microsoft)
                },
            LookupValuesOnly = true)]
        public string MailProvider { get; set; }

        #region SMTP properties
        /// <summary>
        /// Specifies SMTP host to be used.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS4 SMTP provider settings",
            FieldName = "SmtpHost", FieldPrompt = "Server name (or IP address)",
            FieldType = "S",
            FieldDescription = "Sets the name or IP address of the SMTP server to be used.",
            Required = false)]
        public string SmtpHost { get; set; }

        /// <summary>
        /// Passed unchanged to MailKit Connect, which treats 0 as the default port for the chosen
        /// security option.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS4 SMTP provider settings",
            FieldName = "SmtpPort", FieldPrompt = "Port",
            FieldType = "N",
            FieldDescription = "Sets the SMTP port to be used.",
            Required = false)]
        public int SmtpPort { get; set; }

        /// <summary>
        /// Only consulted when SmtpSecurity is empty: true selects Automatic_Best_Encryption and
        /// false selects No_Encryption. When server settings are used, it also decides the server's
        /// Auto case.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS4 SMTP provider settings",
            FieldName = "SmtpSecure", FieldPrompt = "SmtpSecure [deprecated]", FieldType = "B",
            FieldDescription = "[DEPRECATED / Use SmtpSecurity instead] Specifies whether SSL should be used while sending this e-mail. Defaults to false if not specified explicitly.",
            Required = false, Visible = true)]
        public bool SmtpSecure { get; set; }

        /// <summary>
        /// Matched case-insensitively in RunAction. Besides the lookup names it also accepts
        /// ENFORCE_TLS1.2, and any other non-empty text falls back to No_Encryption.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS4 SMTP provider settings",
            FieldName = "SmtpSecurity", FieldPrompt = "Security / Encryption",
            FieldType = "S",
            FieldDescription = "Specifies the security that should be used when sending E-mail by workflow",
            Required = false,
            LookupValues =
                new[]
                {
                nameof(SmtpSecuritySetting.No_Encryption),
                nameof(SmtpSecuritySetting.Automatic_Best_Encryption),
                nameof(SmtpSecuritySetting.Enforce_TLS1_2)
                },
            LookupValuesOnly = true)]
        public string SmtpSecurity { get; set; }

        /// <summary>
        /// If specified, invalid server certificates (due to use of IP address or internal name) will be accepted.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS4 SMTP provider settings",
            FieldName = "SmtpIgnoreInvalidCertificate", FieldPrompt = "Ignore invalid certificates",
            FieldType = "B",
            FieldDescription = "If specified, invalid server certificates (due to use of IP address or internal name) will be accepted.",
            Required = false)]
        public bool SmtpIgnoreInvalidCertificate { get; set; }

        /// <summary>
        /// Specifies the authentication to be used.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS4 SMTP provider settings",
            FieldName = "SmtpAuthentication", FieldPrompt = "SMTP authentication mechanism",
            FieldType = "S",
            FieldDescription = "Specifies the authentication mechanism that will be used",
            Required = false,
            LookupValues =
                new[]
                {
                nameof(SmtpAuthenticationSetting.Default),
                nameof(SmtpAuthenticationSetting.NTLM)
                },
            LookupValuesOnly = true)]
        public string SmtpAuthentication { get; set; }

        /// <summary>
        /// Specifies SMTP authentication user name.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS4 SMTP provider settings",
            FieldName = "SmtpAuthUsername", FieldPrompt = "SMTP authentication user name",
            FieldType = "S",
            FieldDescription = "Sets SMTP authentication user name.",
            Required = false)]
        public string SmtpAuthUsername { get; set; }

        /// <summary>
        /// Specifies SMTP authentication password.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS4 SMTP provider settings",
            FieldName = "SmtpAuthPassword", FieldPrompt = "SMTP authentication password",
            FieldType = "S",
            FieldDescription = "Sets SMTP authentication password.",
            Required = false, Masked = true)]
        public string SmtpAuthPassword { get; set; }
        #endregion SMTP properties

        #region OAuth / Microsoft properties
        /// <summary>
        /// Azure AD Tenant ID (for Microsoft OAuth) / (Mandanten-ID)
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS5 Microsoft provider settings",
            FieldName = "TenantId", FieldPrompt = "Tenant ID",
            FieldType = "S",
            FieldDescription = "Azure AD Tenant ID (for Microsoft OAuth) / (Mandanten-ID)",
            Required = false)]
        public string TenantId { get; set; }

        /// <summary>
        /// Microsoft Azure Client ID (Anwendungs-ID)
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS5 Microsoft provider settings",
            FieldName = "ClientId", FieldPrompt = "Client ID",
            FieldType = "S",
            FieldDescription = "Microsoft Azure Client ID (Anwendungs-ID)",
            Required = false)]
        public string ClientId { get; set; }

        /// <summary>
        /// OAuth2.0 Client Secret (Geheimer Clientschlüssel)
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS5 Microsoft provider settings",
            FieldName = "ClientSecret", FieldPrompt = "Client Secret",
            FieldType = "S",
            FieldDescription = "OAuth2.0 Client Secret (Geheimer Clientschlüssel)",
            Required = false, Masked = true)]
        public string ClientSecret { get; set; } = null;

        /// <summary>
        /// Uri for Microsoft OAuth scope (used for generic OAuth and Microsoft host override)
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS5 Microsoft provider settings",
            FieldName = "MicrosoftOAuthUri", FieldPrompt = "Microsoft OAuth Uri",
            FieldType = "S",
            FieldDescription = "Uri for Microsoft OAuth scope (for generic OAuth and Microsoft host override)",
            Required = false)]
        public string MicrosoftOAuthUri { get; set; }
        #endregion OAuth / Microsoft properties

        #region mail address

        /// <summary>
        /// Sets the address that will be used as sender for this e-mail.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS2 Mail address settings",
            FieldName = "FromAddress", FieldPrompt = "Sender (from) address",
            FieldType = "S",
            FieldDescription = "Sets the address that will be used as sender for this e-mail.",
            Required = false)]
        public string FromAddress { get; set; }

        /// <summary>
        /// Sets the address that will be used as reply-to address for this e-mail. 
        /// Defaults to FromAddress if not specified explicitly.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS2 Mail address settings",
            FieldName = "ReplyToAddress", FieldPrompt = "Reply-to address",
            FieldType = "S",
            FieldDescription = "Sets the address that will be used as reply-to address for this e-mail. Defaults to FromAddress if not specified explicitly.",
            Required = false)]
        public string ReplyToAddress { get; set; }

        /// <summary>
        /// Sets the addresses (comma separated) that will be used as recipients for this e-mail.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS2 Mail address settings",
            FieldName = "ToAddress", FieldPrompt = "Recipients",
            FieldType = "S",
            FieldDescription = "Sets the addresses (comma separated) that will be used as recipients for this e-mail.",
            Required = false)]
        public string ToAddress { get; set; }

        /// <summary>
        /// Sets the addresses (comma separated) that will be used as cc recipients for this e-mail.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS2 Mail address settings",
            FieldName = "CcAddress", FieldPrompt = "CC address",
            FieldType = "S",
            FieldDescription = "Sets the addresses (comma separated) that will be used as cc recipients for this e-mail.",
            Required = false)]
        public string CcAddress { get; set; }

        /// <summary>
        /// Sets the addresses (comma separated) that will be used as bcc recipients for this e-mail.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS2 Mail address settings",
            FieldName = "BccAddress", FieldPrompt = "BCC address",
            FieldType = "S",
            FieldDescription = "Sets the addresses (comma separated) that will be used as bcc recipients for this e-mail.",
            Required = false)]
        public string BccAddress { get; set; }

        /// <summary>
        /// Adds all assigned user's email addresses as recipients for this e-mail. If roles are assigned, users will be determined dynamically.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS2 Mail address settings",
            FieldName = "SendToAllAssignedUsers", FieldPrompt = "Send to all task assigned users",
            FieldType = "B",
            FieldDescription = "Adds all assigned user's e-mail addresses as recipients for this e-mail. If roles are assigned, users will be determined dynamically.",
            Required = false)]
        public bool SendToAllAssignedUsers { get; set; }

        /// <summary>
        /// Adds all assigned user's email addresses as recipients for this e-mail that have not started processing yet. If roles are assigned, users will be determined dynamically.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS2 Mail address settings",
            FieldName = "SendToAllPendingAssignedUsers", FieldPrompt = "Send to all pending task assigned users",
            FieldType = "B",
            FieldDescription = "Adds all pending assigned user's e-mail addresses as recipients for this e-mail. If roles are assigned, users will be determined dynamically.",
            Required = false)]
        public bool SendToAllPendingAssignedUsers { get; set; }

        /// <summary>
        /// Sends a separate E-mail to each recipient instead of one with multiple recipients.
        /// ##USERID##, ##USERFULLNAME## and ##USERNAME## (login name) can be used in subject and body text (when SendToAllAssignedUsers is true and addresses are available) 
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS2 Mail address settings",
            FieldName = "SendSeparateMailToEachRecipient", FieldPrompt = "Send personalized mail to each recipient",
            FieldType = "B",
            FieldDescription = "Sends a separate E-mail to each recipient instead of one with multiple recipients. ##USERID##, ##USERFULLNAME## and ##USERNAME## (login name) can be used in subject and body text (when SendToAllAssignedUsers is true and addresses are available)",
            Required = false)]

        public bool SendSeparateMailToEachRecipient { get; set; }

        #endregion mail address

        #region mail special mail

        /// <summary>
        /// Sets the subject for this e-mail.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldName = "Subject", FieldPrompt = "Subject",
            FieldType = "S",
            FieldDescription = "Sets the subject for this e-mail.",
            Required = true)]
        public string Subject { get; set; }


        /// <summary>
        /// When non-empty, it replaces the real subject in the workflow log line written after a
        /// successful send; the mail itself still carries the real subject.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldName = "ProxySubjectForLog", FieldPrompt = "Proxy subject for log",
            FieldType = "S",
            FieldDescription = "Sets a proxy text that will be used instead of actual subject for workflow log entry",
            Required = false)]
        public string ProxySubjectForLog { get; set; }

        /// <summary>
        /// Sets the body (actual mail text) for this e-mail.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldName = "Body", FieldPrompt = "Body",
            FieldType = "S",
            FieldDescription = "Sets the body (actual mail text) for this e-mail.",
            Required = false, MultiLine = true)]
        public string Body { get; set; }


        /// <summary>
        /// Specifies whether mail body is considered as HTML content. Defaults to false.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldName = "IsBodyHtml", FieldPrompt = "Is body HTML content",
            FieldType = "B",
            FieldDescription = "Specifies whether mail body is considered as HTML content. Defaults to false.",
            Required = false)]
        public bool IsBodyHtml { get; set; }

        /// <summary>
        /// Specifies whether the latest workflow object's version should be attached to the mail.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldName = "AttachFirstDocumentVersion", FieldPrompt = "Attach latest document version",
            FieldType = "B",
            FieldDescription = "Specifies whether the latest workflow object's version should be attached to the mail.",
            Required = false)]
        public bool AttachFirstDocumentVersion { get; set; }

        /// <summary>
        /// Attach the latest document version of the document specified by it's object ID.
        /// </summary>
        /// <remarks>Comma or semicolon separated list.</remarks>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldName = "AttachDocumentObjectIds", FieldPrompt = "Document mail attachements by Object-ID",
            FieldType = "S",
            FieldDescription =
                "Attach the latest document version of the document specified by it's object ID. Multiple object Ids can be listed in a comma seperated list (object ID 1, object ID 2, object ID 3, etc.) ",
            Required = false)]
        public string AttachDocumentObjectIds { get; set; }

        /// <summary>
        /// Attach the specified document version.
        /// </summary>
        /// <remarks>Comma or semicolon separated list.</remarks>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldName = "AttachDocumentVersionIds", FieldPrompt = "Document mail attachments by Version-ID",
            FieldType = "S",
            FieldDescription =
                "Attach the specified document version. Multiple document versions can be listed in a comma seperated list (version 1, version 2, version 3, etc.)",
            Required = false)]
        public string AttachDocumentVersionIds { get; set; }

        /// <summary>
        /// Single-ID form of AttachDocumentObjectIds; only values above zero trigger an attachment.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldType = "N",
            FieldName = "AttachDocumentObjectId", FieldPrompt = "AttachDocumentObjectId (deprecated)",
            FieldDescription = "Attach the first document version of the document specified by it's object ID",
            Required = false, Visible = true)]
        public int AttachDocumentObjectId { get; set; }

        /// <summary>
        /// Single-ID form of AttachDocumentVersionIds; only values above zero trigger an
        /// attachment.
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldType = "N",
            FieldName = "AttachDocumentVersionId", FieldPrompt = "AttachDocumentVersionId (deprecated)",
            FieldDescription = "Attach the specified document version",
            Required = false, Visible = true)]
        public int AttachDocumentVersionId { get; set; }

        /// <summary>
        /// If true, the email will be sent even if some documents could not be attached (logged as WARN). If false (default), missing attachments will cause the action to fail and no email will be sent (logged as ERROR).
        /// </summary>
        [WorkflowActionConfigurationAttribute(Category = "&SYS3 Mail content settings",
            FieldType = "B",
            FieldName = "AllowSendingPartialAttachments", FieldPrompt = "Allow sending partial attachments",
            FieldDescription = "If true, the email will be sent even if some documents could not be attached (logged as WARN). If false (default), missing attachments will cause the action to fail and no email will be sent (logged as ERROR).",
            Required = false)]
        public bool AllowSendingPartialAttachments { get; set; }

        #endregion mail special mail


        #region IWorkflowAction implementation

        /// <summary>
        /// Returns Failure when attachments fail beyond what AllowSendingPartialAttachments
        /// permits, when an exception escapes the sending block, or when any send reports false;
        /// otherwise it returns Success. With separate mails, one failed recipient makes the whole
        /// result Failure, but the remaining recipients are still mailed.
        /// </summary>
        public WorkflowActionResult RunAction()
        {
            #region obtain mail settings from server configuration

            // Server values overwrite this instance's configured fields, including credentials and
            // provider, so everything later in RunAction sees only the resolved values.
            if (UseSmtpSettingsFromServer)
            {
                // Without a server configuration the action keeps its own values and only logs a
                // warning.
                if (WorkflowActionHost.CurrentMailConfiguration != null)
                {
                    // Host and port are copied unconditionally, so an empty server value replaces
                    // a configured one.
                    SmtpHost = WorkflowActionHost.CurrentMailConfiguration.SmtpHost;
                    SmtpPort = WorkflowActionHost.CurrentMailConfiguration.SmtpPort;
                    SmtpSecure = WorkflowActionHost.CurrentMailConfiguration.SmtpSecure;
                    // Converts the server's security enum into one of this action's lookup
                    // strings, which is then parsed again below like a user-entered value.
                    SmtpSecurity =
                        new Func<string>(() =>
                        {
                            switch (WorkflowActionHost.CurrentMailConfiguration.SmtpSecurity)
                            {
                                // The Auto case depends on the SmtpSecure flag that was just
                                // copied from the server.
                                case dvMailConfiguration.dvSmtpSecurity.Auto:
                                    {
                                        if (SmtpSecure)
                                            return SmtpSecuritySetting.Automatic_Best_Encryption.ToString();
                                        return SmtpSecuritySetting.No_Encryption.ToString();
                                    }
                                // StartTlsWhenAvailable maps to No_Encryption, so SendEMail
                                // connects with SecureSocketOptions.None in this case.
                                case dvMailConfiguration.dvSmtpSecurity.StartTlsWhenAvailable:
                                    return SmtpSecuritySetting.No_Encryption.ToString();
                                case dvMailConfiguration.dvSmtpSecurity.SslTls:
                                    return SmtpSecuritySetting.Automatic_Best_Encryption.ToString();
                                case dvMailConfiguration.dvSmtpSecurity.StartTls:
                                    return SmtpSecuritySetting.Enforce_TLS1_2.ToString();
                                default:
                                    break;
                            }
                            // Reached for any server value not listed in the cases above.
                            return SmtpSecuritySetting.Automatic_Best_Encryption.ToString();
                        })
                        .Invoke();
                    // Server credentials replace the action's own, even when the server values are
                    // empty.
                    SmtpAuthUsername = WorkflowActionHost.CurrentMailConfiguration.SmtpAuthUsername;
                    SmtpAuthPassword = WorkflowActionHost.CurrentMailConfiguration.SmtpAuthPassword;
                    // Any unlisted server authentication value falls back to Default.
                    SmtpAuthentication =
                        new Func<string>(() =>
                        {
                            switch (WorkflowActionHost.CurrentMailConfiguration.SmtpAuthentication)
                            {
                                case dvMailConfiguration.dvSmtpAuthentication.Default:
                                    return SmtpAuthenticationSetting.Default.ToString();
                                case dvMailConfiguration.dvSmtpAuthentication.Ntlm:
                                    return SmtpAuthenticationSetting.NTLM.ToString();
                                default:
                                    break;
                            }
                            return SmtpAuthenticationSetting.Default.ToString();
                        })
                        .Invoke();
                    // Only the sender address is taken from the server; ReplyToAddress, the
                    // recipients and the content stay as configured.
                    FromAddress = WorkflowActionHost.CurrentMailConfiguration.FromAddress;
                    SmtpIgnoreInvalidCertificate = WorkflowActionHost.CurrentMailConfiguration.SmtpIgnoreInvalidCertificate;
                    // Every provider other than GraphExchangeOnline, including unknown ones,
                    // resolves to SMTP.
                    MailProvider =
                        new Func<string>(() =>
                            {
                                switch (WorkflowActionHost.CurrentMailConfiguration.MailProvider)
                                {
                                    case dvMailConfiguration.dvMailProvider.LocalNetwork:
                                        return dvMailProvider.SMTP.ToString();
                                    case dvMailConfiguration.dvMailProvider.GraphExchangeOnline:
                                        return dvMailProvider.Microsoft.ToString();
                                    default:
                                        return dvMailProvider.SMTP.ToString();
                                }
                            }).Invoke();

                    // OAuth settings are copied even when the provider is SMTP. MicrosoftOAuthUri
                    // is not taken from the server and keeps the action's own value.
                    TenantId = WorkflowActionHost.CurrentMailConfiguration.OAuthTenantId;
                    ClientId = WorkflowActionHost.CurrentMailConfiguration.OAuthClientId;
                    ClientSecret = WorkflowActionHost.CurrentMailConfiguration.OAuthClientSecret;

                }
                else
                {
                    // The run continues with the action's own settings after this warning.
                    WorkflowActionHost.Log.Warn(Resources.ServerMailConfigurationMissing);
                }
            }
            #endregion

            #region SMTP properties

            // A non-empty SmtpSecurity wins over the older SmtpSecure flag. Example:
            // "enforce_tls1.2" upper-cases to ENFORCE_TLS1.2 and selects Enforce_TLS1_2.
            if (!string.IsNullOrEmpty(SmtpSecurity))
            {
                // Upper-casing makes the lookup names match however the value was typed.
                switch (SmtpSecurity.ToUpper())
                {
                    case "NO_ENCRYPTION":
                        {
                            _selectedSecuritySetting = SmtpSecuritySetting.No_Encryption;
                            break;
                        }
                    case "AUTOMATIC_BEST_ENCRYPTION":
                        {
                            _selectedSecuritySetting = SmtpSecuritySetting.Automatic_Best_Encryption;
                            break;
                        }
                    case "ENFORCE_TLS1_2":
                    case "ENFORCE_TLS1.2":
                        {
                            _selectedSecuritySetting = SmtpSecuritySetting.Enforce_TLS1_2;
                            break;
                        }
                    // Any unrecognised text selects No_Encryption rather than failing.
                    default:
                        {
                            _selectedSecuritySetting = SmtpSecuritySetting.No_Encryption;
                            break;
                        }
                }
            }
            else
            {
                if (SmtpSecure)
                    _selectedSecuritySetting = SmtpSecuritySetting.Automatic_Best_Encryption;
                else
                    _selectedSecuritySetting = SmtpSecuritySetting.No_Encryption;
            }

            // Enum.Parse ignores case but throws for any text that is not a member name. RunAction
            // does not catch that exception, so it leaves the method before any attachment is
            // downloaded.
            if (!string.IsNullOrEmpty(SmtpAuthentication))
            {
                _selectedAuthenticationSetting = (SmtpAuthenticationSetting) System.Enum.Parse(typeof (SmtpAuthenticationSetting), SmtpAuthentication,true);
            }
            else
            {
                _selectedAuthenticationSetting = SmtpAuthenticationSetting.Default;
            }
            #endregion SMTP properties

            // Each attachment attempt adds exactly one entry: the attachment, or null when the
            // attempt threw. A null returned without an exception also counts as a failure below,
            // but it adds no message.
            List<EmailAttachment> attachedDocuments = new List<EmailAttachment>();
            // Exception messages of the failed attempts, joined into the server log entry when
            // attachments fail.
            List<string> attachmentFailureMessages = new List<string>();

            if (AttachFirstDocumentVersion && WorkflowActionHost.WorkflowObjects != null && WorkflowActionHost.WorkflowObjects.Count > 0)
            {
                // Only the first workflow object is attached under this option, through
                // AttachFileByObjectId.
                var objectId = WorkflowActionHost.WorkflowObjects[0].ObjectId;
                try
                {
                    attachedDocuments.Add(AttachFileByObjectId(objectId));
                }
                catch (Exception exceptionAttachingFile)
                {
                    attachmentFailureMessages.Add(exceptionAttachingFile.Message);
                    // The null placeholder keeps this attempt in the count used for the failure
                    // ratio below.
                    attachedDocuments.Add(null);
                }
            }

            // Handled independently of the list field, so an ID given in both places is downloaded
            // and attached twice.
            if (AttachDocumentObjectId > 0)
            {
                try
                {
                    attachedDocuments.Add(AttachFileByObjectId(AttachDocumentObjectId));
                }
                catch (Exception exceptionAttachingFile)
                {
                    attachmentFailureMessages.Add(exceptionAttachingFile.Message);
                    attachedDocuments.Add(null);
                }
            }

            if (!string.IsNullOrWhiteSpace(AttachDocumentObjectIds))
            {
                // Splits on commas and semicolons. Int32.TryParse accepts surrounding white space,
                // so "12, 15" yields 12 and 15.
                var objectIDs = AttachDocumentObjectIds.Split(new char[] { ',', ';' }).ToList();

                foreach (var oidString in objectIDs)
                {
                    int oid = 0;
                    // Non-numeric, zero or negative entries, including the empty entry left by a
                    // trailing separator, are only logged. They add nothing to attachedDocuments
                    // and never count as failed attachments.
                    if (Int32.TryParse(oidString, out oid) && oid > 0)
                    {
                        try
                        {
                            attachedDocuments.Add(AttachFileByObjectId(oid));
                        }
                        catch (Exception exceptionAttachingFile)
                        {
                            attachmentFailureMessages.Add(exceptionAttachingFile.Message);
                            attachedDocuments.Add(null);
                        }
                    }
                    else
                    {
                        // Logged as an error in the workflow log, but the run continues and the
                        // mail may still be sent.
                        WorkflowActionHost.Log.ErrorFormat("The specified document object ID '{0}' was not a valid number.", oidString);
                    }
                }
            }

            // Single version ID, handled like the single object ID above but passed to
            // AttachFileByVersionId.
            if (AttachDocumentVersionId > 0)
            {
                try
                {
                    attachedDocuments.Add(AttachFileByVersionId(AttachDocumentVersionId));
                }
                catch (Exception exceptionAttachingFile)
                {
                    attachmentFailureMessages.Add(exceptionAttachingFile.Message);
                    attachedDocuments.Add(null);
                }
            }

            // Same parsing rules as the object ID list, but each value is a version ID passed to
            // AttachFileByVersionId.
            if (!string.IsNullOrWhiteSpace(AttachDocumentVersionIds))
            {
                var objectIDs = AttachDocumentVersionIds.Split(new char[] { ',', ';' }).ToList();

                foreach (var oidString in objectIDs)
                {
                    int oid = 0;
                    if (Int32.TryParse(oidString, out oid) && oid > 0)
                    {
                        try
                        {
                            attachedDocuments.Add(AttachFileByVersionId(oid));
                        }
                        catch (Exception exceptionAttachingFile)
                        {
                            attachmentFailureMessages.Add(exceptionAttachingFile.Message);
                            attachedDocuments.Add(null);
                        }
                    }
                    else
                    {
                        WorkflowActionHost.Log.ErrorFormat("The specified document version ID '{0}' was not a valid number.", oidString);
                    }
                }
            }

            // Decides whether to send despite failed attachments. Example: three attempts with one
            // null gives 1 of 3 failed. With AllowSendingPartialAttachments the two good files are
            // sent with a warning; without it the action fails. If all three fail, the action
            // fails even when partial sending is allowed.
            int failedAttachments = attachedDocuments.Count(x => x == null);
            if (failedAttachments > 0)
            {
                // Resources.AttachmentFailureSummary receives the failed count and the total
                // attempt count as its two arguments.
                string failureSummary = string.Format(Resources.AttachmentFailureSummary, failedAttachments, attachedDocuments.Count);
                string messageFromFailedServer = string.Join("; ", attachmentFailureMessages);
                if (AllowSendingPartialAttachments && failedAttachments < attachedDocuments.Count)
                {
                    WorkflowActionHost.Log.Warn(failureSummary);
                    WorkflowActionHost.ServerLog.WarnFormat(Resources.PartialAttachmentsWillBeSent, failureSummary, messageFromFailedServer);
                }
                else
                {
                    // This return happens before the send block's finally clause is entered, so
                    // the temp files already written are deleted by the loop below instead.
                    WorkflowActionHost.Log.Error(failureSummary);
                    WorkflowActionHost.ServerLog.ErrorFormat(Resources.EmailAbortedDueToAttachments, failureSummary, messageFromFailedServer);
                    // Cleanup any successfully created temp files before aborting
                    foreach (var att in attachedDocuments.Where(x => x != null))
                    {
                        try
                        {
                            // Deletion errors are swallowed, so cleanup never turns the failure
                            // result into an exception.
                            if (File.Exists(att.DocumentFileName))
                                File.Delete(att.DocumentFileName);
                        }
                        catch { }
                    }
                    // Returns before any recipient is resolved, so no mail at all is sent.
                    return WorkflowActionResult.Failure;
                }
            }

            // Keyed by lower-cased address, so each mailbox is mailed once regardless of letter
            // case; the value supplies the name and ID used for placeholders. Assigning through
            // the indexer means a later source overwrites an earlier entry for the same address.
            var recipients = new Dictionary<string, dtoObjectsBase>();

            if (SendToAllAssignedUsers || SendToAllPendingAssignedUsers)
            {
                // The result is treated as a user list. Entries without a Mailfrom value are
                // skipped, and addresses are trimmed and lower-cased for the key.
                IList<dtoObjectsBase> usersAssignedDirectly = WorkflowActionHost.TaskAssignments.ResolveUsersForAssignedRoles(null);
                if (usersAssignedDirectly != null)
                {

                    foreach (var user in usersAssignedDirectly.Where(x => !string.IsNullOrEmpty(x.Mailfrom)))
                    {
                        string emailLowerCase = user.Mailfrom.Trim().ToLowerInvariant();
                        if (!string.IsNullOrEmpty(emailLowerCase))
                        {
                            recipients[emailLowerCase] = user;
                        }
                    }
                }

                // Direct assignments may be users or groups. Each one with its own address is
                // added, and groups are also expanded into their member users below.
                IList<dtoObjectsBase> groupsAssigedDirectly = WorkflowActionHost.TaskAssignments.GetAssignedGroupsAndUsers();
                if (groupsAssigedDirectly != null)
                {
                    foreach (var assigment in groupsAssigedDirectly)
                    {
                        if (!string.IsNullOrEmpty(assigment.Mailfrom))
                        {
                            string emailLowerCase = assigment.Mailfrom.Trim();
                            if (!string.IsNullOrEmpty(emailLowerCase))
                            {
                                recipients[assigment.Mailfrom.ToLowerInvariant()] = assigment;
                            }
                        }


                        // These locals name object type 2 as group and 1 as user; only groups are
                        // expanded.
                        int objectTypeIdGroup = 2;
                        int objectTypeIdUser = 1;
                        if (assigment.Objecttype == objectTypeIdGroup)
                        {
                            // group
                            int page = 0;
                            int pageSize = 50;
                            int totalPages;

                            // Pages through the group's child objects, filtered to users, 50 at a
                            // time and sorted by object name. page starts at 0 and the loop runs
                            // while it stays below TotalPageCount: a reported count of 3 fetches
                            // pages 0, 1 and 2, and a count of 0 still fetches page 0 once.
                            do
                            {
                                GetList listChildUser = new GetList()
                                {
                                    BrowseMode = dvBrowseMode.Default,
                                    FilterByObjectTypeIds = new List<int>() { objectTypeIdUser },
                                    PageNumber = page,
                                    PageSize = pageSize,
                                    ResultSortConditions = new List<dvSort>() { new dvSort() { SortOrder = dvSortOrder.Asc, SortProperty = dvStandardField.Object_Name } },
                                    Root = assigment.Objectid,
                                };
                                // The response is used without a null check; ResultList members
                                // without an address are skipped.
                                GetListResponse response = WorkflowActionHost.RunApiMethod<GetListResponse>(listChildUser);
                                totalPages = response.TotalPageCount;
                                foreach (dtoObjectsBase u in response.ResultList.Where(x => !string.IsNullOrEmpty(x.Mailfrom)))
                                {
                                    // A group member overwrites any existing entry for the same
                                    // address with the object from the group listing.
                                    recipients[u.Mailfrom.Trim().ToLowerInvariant()] = u;
                                }

                                page++;
                            } while (page < totalPages);
                        }
                    }
                }
                // Removes everyone who already resolved one of the task's assignments, leaving
                // only pending users. This runs before ToAddress entries are added, so explicit
                // recipients are never removed.
                if (SendToAllPendingAssignedUsers)
                {
                    IList<dtoTaskassignment> taskAssignments = WorkflowActionHost.TaskAssignments.GetTaskAssignments();
                    foreach (var taskAssignment in taskAssignments)
                    {
                        // Resolvedbyuser holds the ID of the user who resolved the assignment;
                        // unresolved assignments are skipped.
                        if (taskAssignment.Resolvedbyuser != null)
                        {
                            // Users who cannot be found or have no address are skipped without
                            // affecting the others.
                            dtoObjectsBase user = WorkflowActionHost.GetUserById(taskAssignment.Resolvedbyuser.Value);
                            if (user == null || string.IsNullOrEmpty(user.Mailfrom))
                                continue;
                            var emailLower = user.Mailfrom.ToLower();
                            if (recipients.ContainsKey(emailLower))
                            {
                                recipients.Remove(emailLower);
                            }
                        }
                    }

                }
            }

            // Explicit addresses are split on commas and semicolons, trimmed, and added only when
            // absent, so an assigned user's entry with its name and ID is kept for placeholder
            // replacement.
            if (!string.IsNullOrEmpty(ToAddress))
            {
                string[] addressSplit = ToAddress.Split(new char[] { ',', ';' });
                foreach (var a in addressSplit)
                {
                    var trimmedAddress = a.Trim();
                    if (!string.IsNullOrEmpty(trimmedAddress))
                    {
                        if (!recipients.ContainsKey(trimmedAddress.ToLowerInvariant()))
                        {
                            // A bare object that carries only the address. In separate-mail mode
                            // its unset Name and Description are what the placeholders receive.
                            var dummy = new dtoObjectsBase() { Mailfrom = trimmedAddress };
                            recipients[trimmedAddress.ToLowerInvariant()] = dummy;
                        }
                    }
                }
            }

            // Starts as true, so separate-mail mode with no recipients reports success without
            // sending anything.
            bool result = true;
            try
            {
                // With an empty recipient set, joined mode passes an empty string to TrySendEMail.
                // The SMTP branch then throws "No recipients defined!" and Graph rejects the empty
                // list.
                if (SendSeparateMailToEachRecipient)
                {
                    foreach (var rec in recipients.Values)
                    {
                        // Placeholders are replaced ignoring case. CcAddress and BccAddress still
                        // apply to each of these mails, so those recipients get one copy per
                        // entry.
                        var subject = Subject.Replace("##USERNAME##", rec.Name, StringComparison.CurrentCultureIgnoreCase).Replace("##USERFULLNAME##", rec.Description, StringComparison.CurrentCultureIgnoreCase).Replace("##USERID##", rec.Objectid.ToString(), StringComparison.CurrentCultureIgnoreCase);
                        var body = Body.Replace("##USERNAME##", rec.Name, StringComparison.CurrentCultureIgnoreCase).Replace("##USERFULLNAME##", rec.Description, StringComparison.CurrentCultureIgnoreCase).Replace("##USERID##", rec.Objectid.ToString(), StringComparison.CurrentCultureIgnoreCase);
                        // A failed recipient does not stop the loop; the remaining recipients are
                        // still tried.
                        if (!TrySendEMail(rec.Mailfrom, subject, body, attachedDocuments))
                            result = false;
                    }
                }
                else
                {
                    // Joins all addresses with commas into one To list; the send methods add
                    // CcAddress and BccAddress separately.
                    var recDouble = string.Join(",", recipients.Values.Select(x => x.Mailfrom));
                    result = TrySendEMail(recDouble, Subject, Body, attachedDocuments);
                }
            }
            catch (Exception e)
            {
                // TrySendEMail catches exceptions from SendEMail itself, so this handler covers
                // the rest of the block, such as the placeholder replacements.
                WorkflowActionHost.Log.ErrorFormat(Resources.EMailActionGeneralErrorMessage, e.Message);
                WorkflowActionHost.ServerLog.ErrorFormat("Unhandled exception in EmailAction.RunAction: {0}", e);
                return WorkflowActionResult.Failure;
            }
            finally
            {
                // Runs after success, failure or exception, so each temp file written by
                // CreateAttachmentForVersionId is removed once sending is over; null placeholders
                // are skipped.
                foreach (var att in attachedDocuments.Where(x => x != null))
                {
                    try
                    {
                        if (File.Exists(att.DocumentFileName))
                            File.Delete(att.DocumentFileName);
                    }
                    catch { }
                }
            }
            return result ? WorkflowActionResult.Success : WorkflowActionResult.Failure;
        }
        #endregion IWorkflowAction implementation

        /// <summary>
        /// Run wrapper to try sending multiple times
        /// </summary>
        private bool TrySendEMail(string recipients, string subject, string body, List<EmailAction.EmailAttachment> attachments)
        {
            bool sent = false;
            // Base unit, in seconds, of every wait: the pre-send pause, the gap after a false
            // return and the gap after a limit error.
            int waitCyles = 3; // seconds
            int pause = 0;
            // Pre-send pause based on the shared counter from the last successful send; for
            // example, 2 cycles give 6 seconds and 0 skips the pause.
            if (_lastDeterminedWaitCycles > 0)
            {
                pause = waitCyles * _lastDeterminedWaitCycles;
                WorkflowActionHost.ServerLog.WarnFormat("EmailAction: Pausing for {0}sec before attempting to send E-Mail to {1}", pause, recipients);
                Thread.Sleep(pause * 1000);
            }


            // The local copy starts from the shared value, so limit errors seen by this call keep
            // counting from where earlier calls left off.
            int myWaittinCycles = _lastDeterminedWaitCycles;
            int tries = 0;
            // Loops until the mail is sent. It exits by break after ten attempts that returned
            // false, when the counter reaches 10 after limit errors, or on any other exception.
            do
            {
                tries++;
                try
                {
                    // SendEMail returns true, returns false, or, in the SMTP branch, throws.
                    sent = SendEMail(recipients, subject, body, attachments);
                    if (!sent)
                    {
                        // False returns come from the Graph branch, which catches its own
                        // exceptions, and from an unmatched MailProvider. Each is retried three
                        // seconds apart for ten attempts in all, so up to 27 seconds of waiting.
                        if (tries >= 10)
                        {
                            WorkflowActionHost.ServerLog.ErrorFormat("Failed to send E-Mail after {0} attempts (no exception thrown).", tries);
                            WorkflowActionHost.Log.ErrorFormat(Resources.EMailSendingError, recipients, "Failed without exception");
                            break;
                        }
                        Thread.Sleep(waitCyles * 1000);
                    }
                }
                catch (Exception ex) // Exceeded service limits
                {
                    // Only exceptions whose message contains "limit exceeded", in any case, are
                    // retried. These reach this point from the SMTP branch, which lets MailKit
                    // exceptions through.
                    if (!string.IsNullOrEmpty(ex.Message) && ex.Message.IndexOf("limit exceeded", StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        myWaittinCycles++;
                        // Equality check against the running count: starting from a shared value
                        // of 0, the tenth limit error gives up; starting from 3, the seventh does.
                        if (myWaittinCycles == 10)
                        {
                            WorkflowActionHost.ServerLog.ErrorFormat("Failed to send E-Mail due to connection limits. Server error message: {0}", ex.Message);
                            WorkflowActionHost.Log.ErrorFormat(Resources.EMailSendingError, recipients, ex.Message);
                            break;
                        }
                        else
                        {
                            // Warns in the server log and waits three seconds before trying the
                            // same mail again; the pre-send pause is not repeated.
                            WorkflowActionHost.ServerLog.WarnFormat("EmailAction: Pausing to send E-Mail due to connection limits. Server message is: {0}", ex.Message);
                            Thread.Sleep(waitCyles * 1000);
                        }
                    }
                    else
                    {
                        // Any other exception ends the attempts at once, after logging it to the
                        // workflow log.
                        WorkflowActionHost.Log.ErrorFormat(Resources.EMailSendingError, recipients, ex.Message);
                        break;
                    }
                }
            }
            while (!sent);

            // Only a successful send updates the shared counter, and the local count never
            // decreases. A send that needed waits therefore makes later sends pause longer, and a
            // run with no new limit errors keeps the old value.
            if (sent)
                _lastDeterminedWaitCycles = myWaittinCycles;

            return sent;
        }

        /// <summary>
        /// Create and send E-Mail
        /// </summary>
        /// <param name="recipients">one address or multiple addresses, comma separated</param>
        /// <param name="subject">The subject of the mail</param>
        /// <param name="body">The body of the mail</param>
        /// <param name="attachments">A list of attachments, null if not required</param>
        /// <returns>true, if E-Mail could be sent, false otherwise</returns>
        private bool SendEMail(string recipients, string subject, string body, List<EmailAttachment> attachments)
        {
            // Returns true only after the provider reported success. Graph failures are logged and
            // returned as false, while SMTP exceptions propagate to the caller after the client is
            // cleaned up.
            bool rc = false;

            // Provider names are compared ignoring case, so "microsoft" also selects Graph.
            if (string.Equals(MailProvider, dvMailProvider.Microsoft.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // Send via Microsoft Graph using OAuth 2.0 Client Credentials
                try
                {
                    SendMailViaMicrosoftGraph(recipients, subject, body, attachments);
                    // The proxy subject, when set, replaces the real one only in this log line.
                    string internalSubject = (!string.IsNullOrEmpty(ProxySubjectForLog)) ? ProxySubjectForLog : subject;
                    WorkflowActionHost.Log.InfoFormat(Resources.EMailInfoMessage, recipients, internalSubject);
                    rc = true;
                }
                catch (Exception exE)
                {
                    // The full exception goes to the server log and only its message to the
                    // workflow log.
                    WorkflowActionHost.ServerLog.ErrorFormat("Microsoft Graph mail send failed. Error: {0}", exE);
                    WorkflowActionHost.Log.ErrorFormat("E-Mail send failed (see server log for details): {0}", exE.Message);
                }
                return rc;
            }
            else if (string.IsNullOrEmpty(MailProvider) || string.Equals(MailProvider, dvMailProvider.SMTP.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // Default SMTP via MailKit
                SmtpClient client = new SmtpClient();
                // With this flag every server certificate is accepted and revocation is not
                // checked. Both settings are applied before Connect, where the handshake happens.
                if (SmtpIgnoreInvalidCertificate)
                {
                    client.ServerCertificateValidationCallback = (s, c, ch, e) => true;
                    client.CheckCertificateRevocation = false;
                }
                try
                {
                    // No_Encryption keeps SecureSocketOptions.None; the other two settings choose
                    // both the option and the allowed protocol versions.
                    SecureSocketOptions secureOption = SecureSocketOptions.None;
                    if (_selectedSecuritySetting == SmtpSecuritySetting.Automatic_Best_Encryption)
                    {
                        // Auto lets MailKit choose between SSL on connect and STARTTLS, based on
                        // the port and what the server offers.
                        secureOption = SecureSocketOptions.Auto;
                        client.SslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Default;
                    }
                    else if (_selectedSecuritySetting == SmtpSecuritySetting.Enforce_TLS1_2)
                    {
                        // With StartTls, Connect fails if the server does not offer STARTTLS.
                        secureOption = SecureSocketOptions.StartTls;
                        client.SslProtocols = SslProtocols.Tls12;
                    }
                    // Connect, authentication, parsing and Send all throw on failure; the finally
                    // block below still disconnects and disposes the client.
                    client.Connect(SmtpHost, SmtpPort, secureOption);

                    // Credentials are used only when both the user name and the password are
                    // non-empty; otherwise the mail is sent without authenticating.
                    if (_selectedAuthenticationSetting == SmtpAuthenticationSetting.NTLM && (!string.IsNullOrEmpty(SmtpAuthUsername) && !string.IsNullOrEmpty(SmtpAuthPassword)))
                    {
                        MailKit.Security.SaslMechanismNtlm ntlmTokenProvider = new MailKit.Security.SaslMechanismNtlm(SmtpAuthUsername, SmtpAuthPassword);
                        client.Authenticate(ntlmTokenProvider);
                    }
                    else if (_selectedAuthenticationSetting == SmtpAuthenticationSetting.Default && (!string.IsNullOrEmpty(SmtpAuthUsername) && !string.IsNullOrEmpty(SmtpAuthPassword)))
                    {
                        client.Authenticate(SmtpAuthUsername, SmtpAuthPassword);
                    }

                    MimeMessage msg = new MimeMessage();
                    // The from address is also used as its own display name, as is the reply-to
                    // address below.
                    msg.From.Add(new MailboxAddress(FromAddress, FromAddress));
                    if (!string.IsNullOrWhiteSpace(ReplyToAddress))
                    {
                        msg.ReplyTo.Add(new MailboxAddress(ReplyToAddress, ReplyToAddress));
                    }
                    // Thrown after the connection is already open; the finally block closes it,
                    // and TrySendEMail stops at once because this is not a limit error.
                    if (string.IsNullOrWhiteSpace(recipients)) throw new Exception("No recipients defined!");
                    // InternetAddressList.Parse reads a comma-separated list and throws a parse
                    // exception on malformed input.
                    msg.To.AddRange(InternetAddressList.Parse(recipients));
                    if (!string.IsNullOrWhiteSpace(CcAddress))
                        msg.Cc.AddRange(InternetAddressList.Parse(CcAddress));
                    if (!string.IsNullOrWhiteSpace(BccAddress))
                        msg.Bcc.AddRange(InternetAddressList.Parse(BccAddress));
                    msg.Subject = subject;
                    var builder = new BodyBuilder();
                    // For HTML, a plain-text alternative is made by stripping everything between
                    // angle brackets: "<p>Hi</p>" becomes "Hi". Entities are left as they are.
                    if (IsBodyHtml)
                    {
                        builder.HtmlBody = body;
                        builder.TextBody = Regex.Replace(body, "<[^>]*>", "");
                    }
                    else
                        builder.TextBody = body;

                    // Attaches each temp file by its path; the content type is rebuilt from the
                    // System.Net.Mime form through its string.
                    foreach (var doc in attachments.Where(x => x != null))
                        builder.Attachments.Add(doc.DocumentFileName, MimeKit.ContentType.Parse(doc.HttpContentType.ToString()));

                    // ToMessageBody assembles the text part, the HTML part and the attachments
                    // into the final MIME body.
                    msg.Body = builder.ToMessageBody();

                    // Success is logged to the workflow log only after Send has returned.
                    client.Send(msg);
                    string internalSubject = (!string.IsNullOrEmpty(ProxySubjectForLog)) ? ProxySubjectForLog : subject;
                    WorkflowActionHost.Log.InfoFormat(Resources.EMailInfoMessage, recipients, internalSubject);
                    rc = true;
                }
                finally
                {
                    // Disconnect(true) ends the session politely, and Dispose follows in every
                    // case, even when Connect failed.
                    if (client.IsConnected)
                        client.Disconnect(true);
                    client.Dispose();
                }
                return rc;
            }

            // Unknown MailProvider
            return rc;
        }

        /// <summary>
        /// Sends one message as the FromAddress mailbox through Microsoft Graph, using the OAuth
        /// client-credential flow. Each missing setting, or an empty recipient string, throws
        /// InvalidOperationException, which SendEMail turns into false. Recipients, Cc and Bcc are
        /// split on commas and semicolons with empty entries dropped, and attachments are read
        /// fully into memory. The async Graph call is awaited synchronously, so Graph errors
        /// surface as exceptions from this method.
        /// </summary>
        private void SendMailViaMicrosoftGraph(string recipients, string subject, string body, List<EmailAttachment> attachments)
        {
            // Validate OAuth settings
            if (string.IsNullOrEmpty(TenantId)) throw new System.InvalidOperationException("OAuthTenantId must be specified for Microsoft OAuth.");
            if (string.IsNullOrEmpty(ClientId)) throw new System.InvalidOperationException("OAuthClientId must be specified for Microsoft OAuth.");
            if (string.IsNullOrEmpty(ClientSecret)) throw new System.InvalidOperationException("OAuthClientSecret must be specified for Microsoft OAuth.");
            if (string.IsNullOrEmpty(FromAddress)) throw new System.InvalidOperationException("FromAddress must be specified for Microsoft Graph mail send.");
            if (string.IsNullOrEmpty(recipients)) throw new System.InvalidOperationException("Recipients must be specified for Microsoft Graph mail send.");

            // Determine scope: prefer custom URI if provided else default graph scope
            string scope = string.IsNullOrEmpty(MicrosoftOAuthUri) ? "https://graph.microsoft.com/.default" : MicrosoftOAuthUri;

            // ClientSecretCredential obtains tokens for the application identity. The
            // GraphServiceClient requests them for the single scope chosen above, which is the
            // Graph default scope unless MicrosoftOAuthUri is set.
            var credential = new ClientSecretCredential(TenantId, ClientId, ClientSecret);
            var scopes = new[] { scope };
            var graphClient = new GraphServiceClient(credential, scopes);

            // Build recipients
            var toRecipients = recipients.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                                        .Select(r => new Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = r.Trim() } })
                                        .ToList();
            // Cc and Bcc come from the action fields, not from the recipients argument, so they
            // are the same for every message sent in one run.
            var ccRecipients = string.IsNullOrEmpty(CcAddress) ? new List<Recipient>() :
                               CcAddress.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                                        .Select(r => new Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = r.Trim() } })
                                        .ToList();
            var bccRecipients = string.IsNullOrEmpty(BccAddress) ? new List<Recipient>() :
                                BccAddress.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                                          .Select(r => new Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = r.Trim() } })
                                          .ToList();

            // Build attachments (file attachments - synchronous read)
            var graphAttachments = new List<Microsoft.Graph.Models.Attachment>();
            // Null placeholders left by partial attachment failures are skipped.
            foreach (var att in attachments.Where(a => a != null))
            {
                // File.ReadAllBytes loads the whole document, because the Graph file attachment
                // carries its content inline.
                var bytes = File.ReadAllBytes(att.DocumentFileName);
                // The temp file's own name, as chosen when it was written, becomes the attachment
                // name. Without a media type the content type falls back to
                // application/octet-stream.
                graphAttachments.Add(new Microsoft.Graph.Models.FileAttachment
                {
                    OdataType = "#microsoft.graph.fileAttachment",
                    Name = Path.GetFileName(att.DocumentFileName),
                    ContentType = att.HttpContentType?.MediaType ?? "application/octet-stream",
                    ContentBytes = bytes
                });
            }

            // From and Sender are both FromAddress. The body type follows IsBodyHtml, and unlike
            // the SMTP path no plain-text alternative is added.
            var msg = new Microsoft.Graph.Models.Message
            {
                Subject = subject,
                Body = new Microsoft.Graph.Models.ItemBody { ContentType = IsBodyHtml ? Microsoft.Graph.Models.BodyType.Html : Microsoft.Graph.Models.BodyType.Text, Content = body },
                From = new Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = FromAddress } },
                Sender = new Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = FromAddress } },
                ToRecipients = toRecipients,
                CcRecipients = ccRecipients,
                BccRecipients = bccRecipients,
                Attachments = graphAttachments
            };

            // SaveToSentItems keeps a copy in the sending mailbox's Sent Items.
            var sendMailRequest = new SendMailPostRequestBody
            {
                Message = msg,
                SaveToSentItems = true
            };

            // Users[FromAddress] addresses the sending mailbox by its address.
            // GetAwaiter().GetResult() blocks the thread and rethrows the original exception
            // rather than an AggregateException.
            graphClient.Users[FromAddress].SendMail.PostAsync(sendMailRequest).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets a document's first version file and makes it available as E-Mail attachment
        /// </summary>
        /// <param name="objectId">the object ID</param>
        /// <returns>Attachment object, or null if not required</returns>
        private EmailAttachment AttachFileByObjectId(int objectId)
        {
            // Returns null when either API response is null or the version list is empty;
            // RunAction then counts the attempt as failed.
            EmailAttachment rc = null;
            GetObjectProperties requestObj = new GetObjectProperties()
            {
                ObjectId = objectId,
                Purpose = GetObjectProperties.RequestPurpose.DisplayObject,
            };
            // The object lookup supplies only the file name; the download itself is done by
            // version.
            GetObjectPropertiesResponse response = WorkflowActionHost.RunApiMethod<GetObjectPropertiesResponse>(requestObj);
            if (response != null)
            {
                // The attachment name is the last element of the object's path, passed through
                // clsHelper.CleanString; without path elements a new GUID is used instead.
                string fileName = (response.ObjectPathElements != null && response.ObjectPathElements.Count > 0) ? (clsHelper.CleanString(response.ObjectPathElements.Last().Name)) : (Guid.NewGuid().ToString());

                GetVersionList getVersions = new GetVersionList()
                {
                    FilterByObjectId = objectId,
                };
                GetVersionListResponse getVersionResponse = WorkflowActionHost.RunApiMethod<GetVersionListResponse>(getVersions);
                if (getVersionResponse != null && getVersionResponse.ResultList != null && getVersionResponse.ResultList.Count > 0)
                {
                    // Uses the first entry of the version list, in the order the API returned it.
                    rc = CreateAttachmentForVersionId(getVersionResponse.ResultList.First(), fileName);
                }
            }
            return rc;
        }

        /// <summary>
        /// Gets a document's version file and makes it available as E-Mail attachment
        /// </summary>
        /// <param name="versionId">the version ID</param>
        /// <returns>Attachment object, or null if not required</returns>
        private EmailAttachment AttachFileByVersionId(int versionId)
        {
            // Looks up the version first and then its owning object for the file name; returns
            // null when either lookup yields nothing.
            EmailAttachment rc = null;

            GetVersionList getVersions = new GetVersionList()
            {
                FilterByVersionId = versionId,
            };
            GetVersionListResponse response = WorkflowActionHost.RunApiMethod<GetVersionListResponse>(getVersions);
            if (response != null && response.ResultList != null && response.ResultList.Count > 0)
            {
                // Only the first match is used; version.Object is the ID of the object that owns
                // the version.
                var version = response.ResultList[0];
                GetObjectProperties requestObj = new GetObjectProperties()
                {
                    ObjectId = version.Object,
                    Purpose = GetObjectProperties.RequestPurpose.DisplayObject,
                };
                GetObjectPropertiesResponse response2 = WorkflowActionHost.RunApiMethod<GetObjectPropertiesResponse>(requestObj);
                if (response2 != null)
                {
                    string fileName = null;
                    // Same naming rule as AttachFileByObjectId: the cleaned last path element, or
                    // else a new GUID.
                    if (response2.ObjectPathElements != null && response2.ObjectPathElements.Count > 0)
                    {
                        fileName = (clsHelper.CleanString(response2.ObjectPathElements.Last().Name));
                    }
                    else
                    {
                        fileName = (Guid.NewGuid().ToString());
                    }
                    rc = CreateAttachmentForVersionId(version, fileName);
                }
            }
            return rc;
        }

        /// <summary>
        /// Downloads one version's content into a new file in the temp directory and returns its
        /// path and content type. A non-OK status throws WebException, which RunAction records as a
        /// failed attachment. The response, stream and reader are disposed in every case.
        /// </summary>
        private EmailAttachment CreateAttachmentForVersionId(dtoVersions v, string objectName)
        {
            EmailAttachment rc = null;

            // Budget for the whole path length. uniqueness is subtracted from it as extra room
            // beside the temp path and the extension.
            int maxLength = 255;
            int uniqueness = 5;

            // CheckOut false requests the content without checking the document out.
            GetDocument requestObj = new GetDocument()
            {
                VersionId = v.Versionid,
                CheckOut = false,
                DownloadAsAttachment = true
            };

            using (HttpWebResponse resp = WorkflowActionHost.GetDocumentForWorkflow(requestObj))
            {
                using (Stream stream = resp.GetResponseStream())
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        // Checked before any file is created, so a rejected download leaves no
                        // temp file behind.
                        if (resp.StatusCode != HttpStatusCode.OK)
                            throw new WebException("Got response status code: " + resp.StatusCode.ToString());

                        // Example: a temp path of 40 characters and the extension pdf give 255 - 5
                        // - 40 - 3 = 207 characters for the object name. The extension length
                        // excludes the dot added below.
                        maxLength = maxLength - uniqueness - System.IO.Path.GetTempPath().Length - v.Fileextension.Length;

                        rc = new EmailAttachment();
                        // The cut object name, the temp directory and the dotted extension go to
                        // clsHelper.GetUniqueFileName, whose result is the path written below.
                        rc.DocumentFileName = clsHelper.GetUniqueFileName(Path.GetTempPath(),
                                                                                                clsHelper.CutToSize(
                                                                                                    objectName,
                                                                                                    maxLength),
                                                                                                "." + v.Fileextension);
                        // FileMode.Create overwrites a file of that name, and FileShare.None keeps
                        // other handles out while writing.
                        using (FileStream fs = new FileStream(rc.DocumentFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // Copies in 64 KiB chunks, so large documents are never held in memory
                            // at once.
                            byte[] content = new byte[65536];
                            int bytesRead = 0;
                            while ((bytesRead = reader.Read(content, 0, content.Length)) > 0)
                            {
                                fs.Write(content, 0, bytesRead);
                            }
                        }
                        // The content type comes from the download's response header and is reused
                        // later by both send paths.
                        rc.HttpContentType = new System.Net.Mime.ContentType(resp.ContentType);
                    }
                }
            }

            // Not null when the method returns normally; download and file errors surface as
            // exceptions instead.
            return rc;
        }

        /// <summary>
        /// Reference to executing workflow action host
        /// </summary>
        public IWorkflowActionHost WorkflowActionHost { get; set; }
    }
}
