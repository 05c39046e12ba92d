/*
 * Sends e-mail for one registered system, either through a Graph client helper or over SMTP with
 * MailKit, as chosen by MailProvider. A helper is built in one of two ways: from a session and
 * system reference, which reads and normalises the system's JSON configuration, or from a ready
 * configuration. SendMail parses the addresses, returns early when there are no recipients or no
 * configuration, and then picks the transport. Sending failures are logged as warnings unless the
 * caller asks for them to be thrown.
 */
using cyravik.Contract.Common;
using cyravik.Services.UserManagement;
using log4net;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using MimeKit.Text;
using NHibernate;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace cyravik.Services.Helper
{
    internal class MailHelper
    {
        private GraphClientHelper _graphClientHelper;
        private int _systemReference = 0;
        protected ILog _log = LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// Stays null when the system has no configuration or its JSON cannot be read. SendMail
        /// then only logs a warning.
        /// </summary>
        private dvMailConfiguration _mailConfig = null;

        internal MailHelper(ISession session, int systemReference)
        {
            _systemReference = systemReference;
            BusinessRegisteredSystemsManagement brs = new BusinessRegisteredSystemsManagement(session);
            var system = brs.RegisteredSystemsList[_systemReference];

            if (!string.IsNullOrEmpty(system.Mailconfiguration))
            {
                try
                {
                    _mailConfig = system.Mailconfiguration.FromJson<dvMailConfiguration>();
                    // Auto is resolved once here: SmtpSecure true becomes SslTls, otherwise
                    // StartTlsWhenAvailable. Configurations loaded by this constructor therefore
                    // never reach SendMail as Auto.
                    if(_mailConfig.SmtpSecurity == dvMailConfiguration.dvSmtpSecurity.Auto)
                    {
                        if (_mailConfig.SmtpSecure) _mailConfig.SmtpSecurity = dvMailConfiguration.dvSmtpSecurity.SslTls;
                        else _mailConfig.SmtpSecurity = dvMailConfiguration.dvSmtpSecurity.StartTlsWhenAvailable;
                    }

                }
                catch(Exception ex)
                {
                    _log.Error("SendMail: Error loading mail configuration", ex);
                }

                if (_mailConfig != null)
                {
                    // The Graph helper gets a copy carrying only the tenant id, client id and
                    // client secret, without the SMTP settings.
                    dvMailConfiguration auth = new dvMailConfiguration()
                    {
                        OAuthTenantId = _mailConfig.OAuthTenantId,
                        OAuthClientId = _mailConfig.OAuthClientId,
                        OAuthClientSecret = _mailConfig.OAuthClientSecret
                    };
                    _graphClientHelper = new GraphClientHelper(auth);
                }
            }
        }

        internal MailHelper(dvMailConfiguration dvMailConfiguration)
        {
            _mailConfig = dvMailConfiguration;
            // Unlike the session constructor, the whole configuration is passed on unchanged, and
            // an Auto SmtpSecurity is not resolved.
            _graphClientHelper = new GraphClientHelper(dvMailConfiguration);
        }

        internal dvMailConfiguration CurrentMailConfiguration => _mailConfig;

        internal void SendMail(string fromAddress, List<string> recipientList, List<string> ccRecipientList, string subject, string mailBody, bool isHtmlBody, List<FileInfo> attachmentList, bool throwError = false)
        {
            int attachments = (attachmentList == null) ? 0 : attachmentList.Count;

            // An empty fromAddress falls back to the configured sender. from is left null only
            // when there is no configuration and no sender, and that case returns before SMTP is
            // used.
            string sendFrom = string.IsNullOrEmpty(fromAddress) ? _mailConfig?.FromAddress : fromAddress;
            MailboxAddress from = (_mailConfig == null && string.IsNullOrEmpty(sendFrom)) ? null : MailboxAddress.Parse(sendFrom);
            InternetAddressList recipients = new InternetAddressList();
            string toReceivers = string.Empty;
            // Addresses are parsed outside any try block, so a malformed address throws MimeKit's
            // ParseException to the caller whatever throwError is. A null or empty recipient list
            // logs a warning and sends nothing.
            if (recipientList != null && recipientList.Count > 0)
            {
                toReceivers = string.Join(", ", recipientList);
                foreach (var rec in recipientList)
                {
                    recipients.Add(MailboxAddress.Parse(rec));
                }
            }
            else
            {
                _log.WarnFormat("SendMail: No recipients for mail with subject {0} and {1} attachments",subject, attachments);
                return;
            }
            InternetAddressList ccRecipients = new InternetAddressList();
            if (ccRecipientList != null && ccRecipientList.Count > 0)
            {
                foreach (var rec in ccRecipientList)
                {
                    ccRecipients.Add(MailboxAddress.Parse(rec));
                }
            }

            if (_mailConfig == null)
            {
                _log.WarnFormat("SendMail: Could not send E-Mail to {0} with subject: {1} and {2} attachments. Please check this system's mail configuration.", toReceivers, subject, attachments);
                return;
            }
            // The Graph path receives the original string lists and FileInfo objects, not the
            // parsed MimeKit addresses.
            if (_mailConfig.MailProvider == dvMailConfiguration.dvMailProvider.GraphExchangeOnline)
            {
                try
                {
                    GraphModels.GraphMailElement graphMail = new GraphModels.GraphMailElement
                    {
                        From = sendFrom,
                        To = recipientList,
                        Cc = ccRecipientList,
                        Subject = subject,
                        Body = mailBody,
                        IsHtml = isHtmlBody,
                        Attachments = attachmentList,
                    };
                    _graphClientHelper.SendMail(graphMail, _mailConfig);

                    _log.InfoFormat("SendMail: E-Mail (Graph) sent to {0} with subject {1} and {2} attachments.", toReceivers, subject, attachments);
                }
                catch(Exception ex)
                {
                    if (throwError) throw;
                    _log.Warn(string.Format("SendMail: Error sending E-Mail (Graph) to {0} with subject: {1} and {2} attachments.", toReceivers, subject, attachments),ex);
                }
            }
            else if ((_mailConfig.MailProvider == dvMailConfiguration.dvMailProvider.LocalNetwork && !string.IsNullOrEmpty(_mailConfig.SmtpHost)) ||
                _mailConfig.MailProvider == dvMailConfiguration.dvMailProvider.ExchangeOnPremise)
            {
                var client = new MailKit.Net.Smtp.SmtpClient();
                if (_mailConfig.SmtpIgnoreInvalidCertificate)
                {
                    // When the configuration allows it, every server certificate is accepted and
                    // revocation is not checked, so the TLS handshake succeeds with self-signed or
                    // expired certificates.
                    client.ServerCertificateValidationCallback = (mysender, certificate, chain, sslPolicyErrors) =>
                    {
                        return true; //allow all certificates, otherwise errors would occur
                    };
                    client.CheckCertificateRevocation = false; //https may not be always available
                }
                try
                {
                    // SslTls maps to MailKit's Auto, which picks implicit TLS or STARTTLS from the
                    // port. StartTls requires STARTTLS over TLS 1.2, and StartTlsWhenAvailable
                    // upgrades only if the server offers it. Any other value, including an
                    // unresolved Auto, connects unencrypted.
                    SecureSocketOptions secureSocketOptions = MailKit.Security.SecureSocketOptions.None;
                    if (_mailConfig.SmtpSecurity == dvMailConfiguration.dvSmtpSecurity.SslTls)
                    {
                        secureSocketOptions = SecureSocketOptions.Auto;
                        client.SslProtocols = SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Default;
                    }
                    else if (_mailConfig.SmtpSecurity == dvMailConfiguration.dvSmtpSecurity.StartTls)
                    {
                        secureSocketOptions = SecureSocketOptions.StartTls;
                        client.SslProtocols = SslProtocols.Tls12;
                    }
                    else if (_mailConfig.SmtpSecurity == dvMailConfiguration.dvSmtpSecurity.StartTlsWhenAvailable)
                    {
                        secureSocketOptions = SecureSocketOptions.StartTlsWhenAvailable;
                    }

                    client.Connect(_mailConfig.SmtpHost, _mailConfig.SmtpPort, secureSocketOptions);
                    // Authentication happens only when both user name and password are set. NTLM
                    // is chosen explicitly; otherwise MailKit picks a mechanism the server
                    // advertises.
                    if (!string.IsNullOrEmpty(_mailConfig.SmtpAuthUsername) && !string.IsNullOrEmpty(_mailConfig.SmtpAuthPassword))
                    {
                        if (_mailConfig.SmtpAuthentication == dvMailConfiguration.dvSmtpAuthentication.Ntlm)
                        {
                            var ntlm = new SaslMechanismNtlm(_mailConfig.SmtpAuthUsername, _mailConfig.SmtpAuthPassword);
                            client.Authenticate(ntlm);
                        }
                        else
                        {
                            client.Authenticate(_mailConfig.SmtpAuthUsername, _mailConfig.SmtpAuthPassword);
                        }
                    }

                    MimeMessage mailMessage = new MimeMessage();

                    mailMessage.From.Add(from);
                    mailMessage.To.AddRange(recipients);
                    if (ccRecipients != null && ccRecipients.Count > 0)
                        mailMessage.Cc.AddRange(ccRecipients);
                    mailMessage.Subject = subject;

                    BodyBuilder builder = new BodyBuilder();
                    if (isHtmlBody)
                    {
                        builder.HtmlBody = mailBody;
                        // HTML mail also gets a plain-text alternative derived from the HTML.
                        builder.TextBody = new HtmlHelper().GetPlainTextFromHtml(mailBody);
                    }
                    else
                    {
                        builder.TextBody = mailBody;
                    }
                    if (attachments > 0)
                    {
                        foreach (var attach in attachmentList)
                        {
                            // Attachments are added by path, so each file must still exist when
                            // the message is built.
                            builder.Attachments.Add(attach.FullName);
                        }
                    }
                    mailMessage.Body = builder.ToMessageBody();

                    client.Send(mailMessage);
                    _log.InfoFormat("SendMail: E-Mail sent to {0} with subject {1} and {2} attachments.", toReceivers, subject, attachments);
                }
                catch (Exception ex)
                {
                    // With throwError the exception reaches the caller; otherwise only a warning
                    // is logged. Either way, the finally block disconnects and disposes the
                    // client.
                    if (throwError)
                    {
                        throw ex;
                    }

                    string errorMessage = string.Format("SendMail: Error sending E-Mail to {0} with subject: {1} and {2} attachments.", toReceivers, subject, attachments);
                    _log.Warn(errorMessage, ex);
                }
                finally
                {
                    // ensure to disconnect so the connection will be returned to the connection pool (even on error).
                    if (client.IsConnected) client.Disconnect(true);

                    // SMTP client is now disposed of.
                    client.Dispose();
                    client = null;
                }
            }
        }
    }
}
