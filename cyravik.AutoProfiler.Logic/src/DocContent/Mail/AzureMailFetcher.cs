/*
 * Downloads mail from one Microsoft 365 mailbox folder through the Graph helper and writes each
 * message into a download folder, either as a single mail file or as its attachments only,
 * optionally deleting it on the server afterwards. Connect must run first: it builds the Graph
 * client from the Azure settings, loads the folder contents into _mailResultSet and prepares the
 * folder. RetrieveMails then walks only the elements held in that result set, reusing the same
 * client and settings. Every remote call is retried up to ten times with short pauses, and
 * deletion is attempted only for messages whose download succeeded.
 */
using cyravik.Contract.Configuration.AutoProfiler;
using cyravik.Tools.GraphHelper.Logic;
using cyravik.Tools.GraphHelper.Models;
using log4net;
using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace cyravik.AutoProfiler.Logic.DocContent.Mail
{
    public class AzureMailFetcher
    {
		#region Private Members

		static readonly log4net.ILog log = log4net.LogManager.GetLogger("AUTOPROFILER_M365");

        private MailParserSettings _mailParserSettings;
		private MimeHelper _mimeHelper = null;
		private GraphClientHelper _graphHelper = null;
		/// <summary>
		/// Filled by Connect and read by RetrieveMails; while it is null, RetrieveMails returns
		/// without doing anything.
		/// </summary>
		private GraphMailFolderResultSet _mailResultSet = null;
        private string _downloadFolder;
        private MailContentParser.MailRetrievalMode _retrievalMode;
        /// <summary>
        /// Passed to FetchMailFolderContents as the batch size, and also used as the pause in
        /// milliseconds after a failed attempt in every retry loop.
        /// </summary>
        private const int _batchSize = 500;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Only stores the settings; no connection is opened here. In RetrieveMailCountForTest mode
        /// it also logs the app and mailbox IDs being polled.
        /// </summary>
        public AzureMailFetcher(MailParserSettings mailParserSettings, string downloadFolder, MailContentParser.MailRetrievalMode retrievalMode)
        {
            _mailParserSettings = mailParserSettings;
			_mimeHelper = new MimeHelper(log, mailParserSettings);
			_downloadFolder = downloadFolder;
            _retrievalMode = retrievalMode;
            if (_retrievalMode == MailContentParser.MailRetrievalMode.RetrieveMailCountForTest)
            {
                log.DebugFormat("Polling Microsoft 365 (Azure) app ID {0} with mailbox {1}", _mailParserSettings.AzureMailRetrieval.AzureApplicationClientId, _mailParserSettings.AzureMailRetrieval.AzureMailboxUserId);
            }
        }
        #endregion Constructor

        #region Public Methods
        public async Task Connect()
		{
			// Cleared first so that a failed connection leaves no result set from an earlier call
			// for RetrieveMails to process.
			_mailResultSet = null;
			// Both the settings object and its Azure section are required, because every later
			// step reads the client ID, tenant, secret, mailbox and folder from it.
			if (_mailParserSettings == null || _mailParserSettings.AzureMailRetrieval == null)
				throw new AutoProfilerConfigurationException("Azure settings not found.");

			GraphApplicationConnectionInfo connectionInfo = new GraphApplicationConnectionInfo()
			{
				ApplicationClientId = _mailParserSettings.AzureMailRetrieval.AzureApplicationClientId,
				AzureTenantId = _mailParserSettings.AzureMailRetrieval.AzureTenantId,
				ClientSecret = _mailParserSettings.AzureMailRetrieval.AzureClientSecret
			};
			_graphHelper = new GraphClientHelper(connectionInfo);
			bool countOnly = false;
			// In test mode the fetch below is called with countOnly set, and the connection
			// details are logged.
			if (_retrievalMode == MailContentParser.MailRetrievalMode.RetrieveMailCountForTest)
			{
				log.DebugFormat("Connecting to Microsoft 365 (Azure) with Application registration ID {0} and mailbox (User ID) {1}", _mailParserSettings.AzureMailRetrieval.AzureApplicationClientId, _mailParserSettings.AzureMailRetrieval.AzureMailboxUserId);
				countOnly = true;
			}
            _graphHelper.InitializeGraphClient();
			// RetrieveMails logs Elements.Count against TotalItemCount, so one call may hold fewer
			// elements than the folder contains.
			_mailResultSet = await _graphHelper.FetchMailFolderContents(_mailParserSettings.AzureMailRetrieval.AzureMailboxUserId, 
                _mailParserSettings.AzureMailRetrieval.AzureMailboxFolderName, _batchSize, countOnly).ConfigureAwait(false);
			if (_mailResultSet != null) {
				log.DebugFormat("Connected to Microsoft 365 (Azure) service. Found {0} E-mails in mail folder {1}", _mailResultSet.TotalItemCount, _mailParserSettings.AzureMailRetrieval.AzureMailboxFolderName);
			}
			// An empty folder setting skips creation; otherwise the folder exists before any
			// download writes to it.
			if (!string.IsNullOrEmpty(_downloadFolder))
				if (!Directory.Exists(_downloadFolder))
					Directory.CreateDirectory(_downloadFolder);
		}

		/// <summary>
		/// Retrieve messages from the mailbox (Azure Application Client App) and
		/// save either individual .eml files per message or save the attachments only to the destination folder.
		/// </summary>
		public async Task RetrieveMails()
		{
			if (_mailResultSet == null || _mailResultSet.Elements == null || _mailResultSet.Elements.Count == 0)
			{
				return; // Nothing to do here
			}
			log.DebugFormat("Processing batch: {0} of {1} mails.", _mailResultSet.Elements.Count, _mailResultSet.TotalItemCount);
			foreach (GraphMailElement m in _mailResultSet.Elements)
			{
                // successDownloading gates the deletion step below; tryCounter is shared by
                // whichever download loop runs.
                bool successDownloading = false;
				int tryCounter = 0;
				if (_mailParserSettings.AttachmentsOnly)
				{
					// The subject is the naming base both for the downloaded attachments and for
					// those extracted from signed content below.
					string attachmentUnifiedName = m.Subject;
					List<GraphMailAttachmentElement> tAttachments = null;
                    // Each attempt waits 150 ms first; on an exception it waits another 500 ms and
                    // tries again, for at most ten attempts. If all fail, tAttachments stays null
                    // and only the error below is logged.
                    while (tryCounter < 10)
                    {
                        try
                        {
                            ++tryCounter;
                            Thread.Sleep(150);
                            tAttachments = await _graphHelper.DownloadAttachmentsToFiles(_mailParserSettings.AzureMailRetrieval.AzureMailboxUserId, m.Id, _downloadFolder, attachmentUnifiedName, _mailParserSettings.UnifyAttachmentNames).ConfigureAwait(false);
                            successDownloading = true;
                            if (tryCounter > 1)
                            {
                                log.WarnFormat("Download of E-mail attachments succeeded after {0} retries", tryCounter);
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            Thread.Sleep(_batchSize);
                        }
                    }
					if (tAttachments != null && tAttachments.Count > 0)
					{
						log.DebugFormat("Retrieving attachments for message {0} (From: {1} / Subject: {2})", m.Id.Truncate(15, "…"), m.From, m.Subject);
						foreach(GraphMailAttachmentElement a in tAttachments)
						{
							// Such an attachment is a saved inner message. It is reopened from
							// disk as MIME, its own attachments are written to the download
							// folder, and the intermediate file is deleted. A failure is logged,
							// and the loop continues with the next attachment.
							if (a.IsContentAttachmentFromSignedMessage) {
								// Need to treat attachment of content attachment of type eml that is part of a signed message
								// (which itself is an attachment of the parent Microsoft message, but we need to get the attachments of this content attachment)
								MimeHelper mh = new MimeHelper(log, _mailParserSettings);
								try {
								using (FileStream fsSignedMailContents = new FileStream(a.FullDownloadFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
								{
									MimeMessage mimeMessage = MimeMessage.Load(fsSignedMailContents);
									mh.SaveAllMailAttachmentsToFolder (mimeMessage, _downloadFolder, attachmentUnifiedName);
									fsSignedMailContents.Close();
								}
								// Reached only after extraction succeeded; if an exception is
								// thrown first, the intermediate file stays in the download
								// folder.
								File.Delete(a.FullDownloadFileName);
								} catch (Exception ex) {
									log.ErrorFormat("Extraction of signed content attachment {0} failed for message {1}: {2}", a.FullDownloadFileName, m.Id.Truncate(15, "…"), ex.Message);
								}
							}
						}
					}
                    if (!successDownloading)
                    {
                        log.ErrorFormat("Retrieval of E-mail attachments failed after 10 retries for message {0} (From: {1} / Subject: {2})", m.Id.Truncate(15, "…"), m.From, m.Subject);
                    }
					tAttachments = null;
				} else {
					// Normalizes the configured extension: null or empty becomes ".eml", "msg"
					// becomes ".msg", and ".msg" stays as given.
					string fileExt = _mailParserSettings.MailFileExtension;
					if (string.IsNullOrEmpty(fileExt)) {
						fileExt = ".eml";
					} else {
						if (!fileExt.StartsWith(".")) fileExt = "." + fileExt;
					}
					// One unique name is chosen per message and reused by every retry attempt.
					string strFile = clsHelper.GetUniqueFileName(_downloadFolder, fileExt);
					log.DebugFormat("Retrieving message {0} (From: {1} / Subject: {2}) to file {3}", m.Id.Truncate(15, "…"), m.From, m.Subject, strFile);
                    while (tryCounter < 10)
                    {
                        try
                        {
                            ++tryCounter;
                            Thread.Sleep(150);
                            // GetResult blocks until the download finishes, so a failure surfaces
                            // here as an exception and the catch below can retry.
                            _graphHelper.DownloadMailToEmlFile(_mailParserSettings.AzureMailRetrieval.AzureMailboxUserId, m.Id, strFile).GetAwaiter().GetResult();
							successDownloading = true;
							if (tryCounter > 1) {
								log.WarnFormat("Download of E-mail succeeded after {0} retries", tryCounter);
							}
                            break;
                        }
                        catch (System.Exception ex)
                        {
                            Thread.Sleep(_batchSize);
                        }
                    }
                    if (!successDownloading) {
                        log.Error("Retrieval for E-mail failed after 10 retries");
                    }
                }
				// A message that could not be saved is never deleted, so it stays on the server.
				if (successDownloading && _mailParserSettings.DeleteMail)
				{
					// Reset so that the deletion gets its own ten attempts, however many the
					// download used.
					tryCounter = 0;
					bool successDeletion = false;
                    while (tryCounter < 10)
					{
						try
						{
							++tryCounter;
							Thread.Sleep(150);
							_graphHelper.DeleteMailOnServer(_mailParserSettings.AzureMailRetrieval.AzureMailboxUserId, m.Id).GetAwaiter().GetResult();
							successDeletion = true;
							if (tryCounter > 1) {
								log.WarnFormat("Deletion for E-mail succeeded after {0} retries", tryCounter);
							}
							break;
						}
						catch (Exception ex) {
							Thread.Sleep(_batchSize);
							// A reply containing ErrorItemNotFound means the message is already
							// gone, so it counts as deleted and the retries stop.
							if (ex.Message.Contains("ErrorItemNotFound")) {
								// Consider deletion successful, since reason is missing item on server
								successDeletion = true;
								break;
							}
						}
					}
					if (!successDeletion) {
						log.Error("Deletion for E-mail failed after 10 retries");
					}
				}
			}
		}
        #endregion Public Methods
    }
}
