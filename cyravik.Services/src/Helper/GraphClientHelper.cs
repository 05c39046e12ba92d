using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Services.Helper.GraphModels;
using Azure.Identity;
using Microsoft.Graph;
using Microsoft.Graph.Models; // Correct namespace for Graph v5+
using Microsoft.Graph.Users.Item.SendMail; // Correct namespace for v5+
using Microsoft.Graph.Models.ODataErrors;
using Microsoft.Identity.Client;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Provides methods for authenticating and sending mail using Microsoft Graph with OAuth 2.0 credentials.
    /// </summary>
    /// <remarks>GraphClientHelper encapsulates the logic required to acquire access tokens and send email
    /// messages through the Microsoft Graph API. It is typically used to automate email notifications or integrate mail
    /// functionality into applications that require secure, cloud-based mail delivery. The class is not thread-safe;
    /// callers should ensure appropriate synchronization if used concurrently. All API calls require valid tenant, client,
    /// and user credentials supplied by the caller.</remarks>
    public class GraphClientHelper
    {
        private dvMailConfiguration _connectionInfo = null;
        /// <summary>
        /// Static, so it is shared by every instance and replaced whenever any instance calls
        /// InitializeGraphClient, whichever configuration that instance holds.
        /// </summary>
        private static GraphServiceClient _graphClient;
        private Uri _azureAuthority = null;

        public GraphClientHelper(dvMailConfiguration connectionInfo)
        {
            this._connectionInfo = connectionInfo;
            _azureAuthority = new Uri("https://login.microsoftonline.com/" + _connectionInfo.OAuthTenantId);
        }

        public void InitializeGraphClient()
        {
            var app = ConfidentialClientApplicationBuilder.Create(_connectionInfo.OAuthClientId)
                .WithAuthority(_azureAuthority, true)
                .WithClientSecret(_connectionInfo.OAuthClientSecret)
                .Build();

            // The ".default" scope requests the application permissions granted to the app
            // registration, which the client credentials flow requires.
            string[] scopes = { "https://graph.microsoft.com/.default" };
            // The credential acquires and renews its own tokens for the Graph client, so no token
            // is passed in by hand.
            var credential = new ClientSecretCredential(
                _connectionInfo.OAuthTenantId,
                _connectionInfo.OAuthClientId,
                _connectionInfo.OAuthClientSecret);

            _graphClient = new GraphServiceClient(credential, scopes);
        }

        /// <summary>
        /// Retrieves an OAuth 2.0 access token for the configured client using client credentials flow.
        /// </summary>
        /// <remarks>This method uses the client credentials grant type to obtain an access token for
        /// accessing Microsoft Graph API resources. The returned token should be used in the Authorization header of
        /// subsequent API requests.</remarks>
        /// <param name="config">The configuration settings containing the OAuth client ID, client secret, and tenant ID used to request the
        /// access token.</param>
        /// <returns>A string containing the access token that can be used to authenticate requests to Microsoft Graph API.</returns>
        public string GetOAuth2AccessToken(dvMailConfiguration config)
        {
            // This uses the config argument, not the configuration given to the constructor.
            var app = ConfidentialClientApplicationBuilder
                .Create(config.OAuthClientId)
                .WithClientSecret(config.OAuthClientSecret)
                .WithTenantId(config.OAuthTenantId)
                .Build();

            // This token is issued for the Exchange Online resource and is not meant for Graph
            // calls.
            string[] scopes = new[] { "https://outlook.office365.com/.default" };

            var tokenRequest = app.AcquireTokenForClient(scopes);
            // A new application is built on every call, so no token cached by an earlier call is
            // reused. The call blocks the thread until the token arrives.
            var tokenResult = tokenRequest.ExecuteAsync().GetAwaiter().GetResult();

            return tokenResult.AccessToken;
        }

        /// <summary>
        /// Sends an email message using the authenticated Microsoft Graph client and the specified email configuration.
        /// </summary>
        /// <remarks>This method initializes the Microsoft Graph client and sends the specified email
        /// message. The message is sent as the user identified by the sender's email address. If sending fails due to
        /// network issues, authentication problems, or invalid configuration, an exception is thrown.</remarks>
        /// <param name="mail">The email message to send, including sender, recipients, subject, and body. Cannot be null.</param>
        /// <param name="config">The email configuration settings used to authenticate and send the message. Cannot be null.</param>
        public void SendMail(GraphMailElement mail, dvMailConfiguration config)
        {
            // The client is rebuilt on every send from the constructor's configuration. The config
            // argument does not take part in sending.
            InitializeGraphClient();

            // Compose the message
            var message = new Message
            {
                Subject = mail.Subject,
                Body = new ItemBody
                {
                    ContentType = mail.IsHtml ? BodyType.Html : BodyType.Text,
                    Content = mail.Body
                },
                From = new Recipient
                {
                    EmailAddress = new EmailAddress { Address = mail.From }
                },
                Sender = new Recipient
                {
                    EmailAddress = new EmailAddress { Address = mail.From }
                },
                ToRecipients = mail.To?.Any() == true
                    ? mail.To.ConvertAll(addr => new Recipient { EmailAddress = new EmailAddress { Address = addr } })
                    : new List<Recipient>(),
                CcRecipients = mail.Cc?.Any() == true
                    ? mail.Cc.ConvertAll(addr => new Recipient { EmailAddress = new EmailAddress { Address = addr } })
                    : new List<Recipient>()
            };

            // SaveToSentItems keeps a copy in the sending mailbox's Sent Items.
            var requestBody = new SendMailPostRequestBody
            {
                Message = message,
                SaveToSentItems = true
            };

            // The mail is sent from the mailbox named by mail.From, so the app registration needs
            // send permission for that mailbox. Graph errors surface here as exceptions on the
            // blocking call.
            _graphClient.Users[mail.From].SendMail
                .PostAsync(requestBody)
                .GetAwaiter()
                .GetResult();
        }
    }
}
