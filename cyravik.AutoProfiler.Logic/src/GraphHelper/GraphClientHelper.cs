using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Azure.Identity;
using cyravik.AutoProfiler.Logic;
using cyravik.Tools.GraphHelper.Models;
using Microsoft.Graph;
using Microsoft.Graph.Models;

namespace cyravik.Tools.GraphHelper.Logic
{
    /// <summary>
    /// Reads, downloads and deletes messages of a Microsoft 365 mailbox folder through Microsoft Graph
    /// (application permissions, client credentials).
    /// </summary>
    public class GraphClientHelper
    {
        private readonly GraphApplicationConnectionInfo _connectionInfo;
        private GraphServiceClient _graphClient;

        public GraphClientHelper(GraphApplicationConnectionInfo connectionInfo)
        {
            _connectionInfo = connectionInfo;
        }

        public void InitializeGraphClient()
        {
            var credential = new ClientSecretCredential(_connectionInfo.AzureTenantId, _connectionInfo.ApplicationClientId, _connectionInfo.ClientSecret);
            _graphClient = new GraphServiceClient(credential, new[] { "https://graph.microsoft.com/.default" });
        }

        /// <summary>
        /// The folder is found by display name; a well-known name (inbox, …) or an id is used as given.
        /// With countOnly only the item count is read.
        /// </summary>
        public async Task<GraphMailFolderResultSet> FetchMailFolderContents(string userId, string folderName, int batchSize, bool countOnly)
        {
            if (string.IsNullOrEmpty(folderName))
                folderName = "inbox";

            var folders = await _graphClient.Users[userId].MailFolders.GetAsync(r => r.QueryParameters.Filter = $"displayName eq '{folderName.Replace("'", "''")}'").ConfigureAwait(false);
            MailFolder folder = folders?.Value?.FirstOrDefault() ?? await _graphClient.Users[userId].MailFolders[folderName].GetAsync().ConfigureAwait(false);

            var result = new GraphMailFolderResultSet { TotalItemCount = folder?.TotalItemCount ?? 0 };
            if (countOnly || folder == null)
                return result;

            var messages = await _graphClient.Users[userId].MailFolders[folder.Id].Messages.GetAsync(r =>
            {
                r.QueryParameters.Top = batchSize;
                r.QueryParameters.Select = new[] { "id", "subject", "from" };
                r.QueryParameters.Orderby = new[] { "receivedDateTime" };
            }).ConfigureAwait(false);

            foreach (Message m in messages?.Value ?? new List<Message>())
            {
                result.Elements.Add(new GraphMailElement
                {
                    Id = m.Id,
                    Subject = m.Subject,
                    From = m.From?.EmailAddress?.Address
                });
            }
            return result;
        }

        public async Task DownloadMailToEmlFile(string userId, string messageId, string fileName)
        {
            using (Stream mime = await _graphClient.Users[userId].Messages[messageId].Content.GetAsync().ConfigureAwait(false))
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                await mime.CopyToAsync(fs).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Saves the file attachments of a message. With unifyNames every file is named after
        /// baseName (made unique); otherwise after the attachment's own name.
        /// </summary>
        public async Task<List<GraphMailAttachmentElement>> DownloadAttachmentsToFiles(string userId, string messageId, string downloadFolder, string baseName, bool unifyNames)
        {
            var result = new List<GraphMailAttachmentElement>();
            var attachments = await _graphClient.Users[userId].Messages[messageId].Attachments.GetAsync().ConfigureAwait(false);

            foreach (FileAttachment att in (attachments?.Value ?? new List<Attachment>()).OfType<FileAttachment>())
            {
                bool signedContent = string.Equals(att.ContentType, "multipart/signed", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(att.Name, "smime.p7m", StringComparison.OrdinalIgnoreCase);

                string ext = signedContent ? ".eml" : Path.GetExtension(att.Name ?? string.Empty);
                string name = unifyNames || string.IsNullOrEmpty(att.Name) ? baseName : Path.GetFileNameWithoutExtension(att.Name);
                name = Regex.Replace(name ?? Guid.NewGuid().ToString(), "[^a-zA-Z0-9äöüÄÖÜß\\-_()!. ]", "");

                string fileName = clsHelper.GetUniqueFileName(downloadFolder, name, ext);
                File.WriteAllBytes(fileName, att.ContentBytes ?? new byte[0]);

                result.Add(new GraphMailAttachmentElement
                {
                    Name = att.Name,
                    FullDownloadFileName = fileName,
                    IsContentAttachmentFromSignedMessage = signedContent
                });
            }
            return result;
        }

        public async Task DeleteMailOnServer(string userId, string messageId)
        {
            await _graphClient.Users[userId].Messages[messageId].DeleteAsync().ConfigureAwait(false);
        }
    }
}
