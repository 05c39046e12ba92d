/*
 * Manages shared-document download links: creating them and mailing recipients, listing, deleting,
 * and serving the file behind a link. SetDownload checks the ShareDocument right and the mail
 * settings, gives each recipient a random 32-hex-character link key, mails private recipients and
 * saves the Downloads record with its recipients. GetDownloadDocEntry resolves a link key to its
 * system and download type. GetDownloadDocumentToken puts a fresh token in the download-document
 * cache region under that key, and VerifyDownload reads and removes the entry, so each token can
 * be checked only once. DownloadDoc enforces expiry and quantity limits, records a
 * Downloadoperations row, logs the event and returns the file stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Download;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.History;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;

namespace cyravik.Services.DownloadFunctions
{
    /// <summary>
    /// Business logic for external downloads, built on BusinessBase, which supplies the NHibernate
    /// Session, the ActiveUserSession and the Business facade used for security, user and relation
    /// lookups.
    /// </summary>
    internal class BusinessDownloads: BusinessBase
    {
        internal BusinessDownloads(BusinessContext context) : base(context) { }

        /// <summary>
        /// Returns one page of download records that match the request filters, and gives the
        /// unpaged match count through totalItemCount. Non-admin callers are limited to downloads
        /// they created.
        /// </summary>
        public IList<Downloads> GetDownloads(GetDownloads request, out int totalItemCount)
        {
            // Clamps the date range. DateFrom never goes below 1753-01-01, and an unset DateTo
            // (MinValue) means no upper bound. An inverted range collapses to the single instant
            // DateFrom, so DateFrom 2020-05-01 with DateTo 2020-04-01 matches only records created
            // exactly at 2020-05-01 00:00.
            if (request.DateFrom < new DateTime(1753, 1, 1)) request.DateFrom = new DateTime(1753, 1, 1);
            if (request.DateTo == DateTime.MinValue) request.DateTo = DateTime.MaxValue;
            if (request.DateTo < request.DateFrom) request.DateTo = request.DateFrom;

            // Filtering by object needs the ShareDocument right on that object. A zero or negative
            // object id skips this check and the object filter.
            if (request.FilterByObjectId > 0)
            {
                Data.Dal.Objects oObject;
                var rights = Business.RuleBasedSecurity.GetAccessRightsForObject(request.FilterByObjectId, out oObject);

                if (!rights.ShareDocument)
                {
                    LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetDownloads", "GetDownloads_InsufficientAccessRightsException", request.FilterByObjectId);
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
                }
            }

            // A non-admin who asks for another user, or for all users (0), is silently switched to
            // their own id. An admin keeps their value, and 0 then means no user restriction
            // below.
            if (request.FilterByUserId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                //normal users can only get their own downloads
                request.FilterByUserId = ActiveUserSession.User;
            }

            // A download id takes precedence over an object id, so when both are given the object
            // filter is dropped. The access check above has still run for that object.
            var detQuery = DetachedCriteria.For<Downloads>("d");
            if (request.FilterByDownloadId > 0) detQuery.Add(Restrictions.Eq("d.Downloadid", request.FilterByDownloadId));
            else if (request.FilterByObjectId > 0) detQuery.Add(Restrictions.Eq("d.Object", request.FilterByObjectId));

            if (request.FilterByUserId > 0) detQuery.Add(Restrictions.Eq("d.Usercreated", request.FilterByUserId));

            // Both date bounds are inclusive.
            detQuery.Add(Restrictions.Ge("Datecreated", request.DateFrom));
            detQuery.Add(Restrictions.Le("Datecreated", request.DateTo));

            // The criteria is cloned so that the count projection does not change detQuery, which
            // is cloned again for the page query.
            var cntQuery = CriteriaTransformer.Clone(detQuery).GetExecutableCriteria(Session);
            cntQuery.SetProjection(Projections.Count("d.Downloadid"));
            totalItemCount = cntQuery.UniqueResult<int>();

            // PageNumber is zero-based. With PageNumber 2 and PageSize 10 the page starts at row
            // 20. If only 15 rows match, 20 is not below 15, so the start resets to 0 and the
            // first page comes back instead of an empty list.
            int queryStartKey = request.PageNumber * request.PageSize;
            if (!(queryStartKey < totalItemCount)) queryStartKey = 0;

            var query = CriteriaTransformer.Clone(detQuery).GetExecutableCriteria(Session);
            query.SetMaxResults(request.PageSize);
            query.SetFirstResult(queryStartKey);
            IList<Downloads> resultData = query.List<Downloads>();

            return resultData;
        }

        /// <summary>
        /// Checks a download token against the cache entry that GetDownloadDocumentToken created.
        /// An identifier that is not a GUID makes Guid.Parse throw FormatException.
        /// </summary>
        internal bool VerifyDownload(string downloadDocIdentifier, string downloadDocToken)
        {
            // Parsing and reformatting the GUID normalises the key. The 32-hex link key and its
            // dashed or upper-case forms all map to the same cache item.
            string cacheItem = ConstValues.CACHEITEM_DOWNLOADDOC_BY_GUID(Guid.Parse(downloadDocIdentifier).ToString());

            DownloadDocumentCacheObject doc = null;
            // The entry is removed as soon as it is read, whether or not the token matches, so
            // each issued token gets exactly one verification attempt.
            if (CacheHelper.Exists(cacheItem, "CACHEREGION_DOWNLOADDOC"))
            {
                doc = CacheHelper.Get(cacheItem, "CACHEREGION_DOWNLOADDOC") as DownloadDocumentCacheObject;
                CacheHelper.Remove(cacheItem, "CACHEREGION_DOWNLOADDOC");
            }
            
            // An entry that expired, was never issued or was already consumed throws, rather than
            // returning false.
            if (doc == null)
            {
                var msg = $"DownloadDocument: Unknown download document identifer {downloadDocIdentifier}";
                aku.Error(msg);
                throw new ApplicationException(msg);
            }

            // Ordinal, case-sensitive comparison with the token that was issued.
            return doc.DownloadDocumentToken == downloadDocToken;
        }

        /// <summary>
        /// Validates and creates a new download share for an object, gives each recipient a link
        /// key, mails private recipients, saves the record and logs a CreateExternalDownload event.
        /// Returns the saved entity.
        /// </summary>
        internal Downloads SetDownload(Data.Dal.Downloads newDownload, string callerUrl)
        {
            // The registered system of the current session. It supplies the external user group
            // used for recipient checks and the optional Systemurl for links.
            Data.Dal.Registeredsystems internalRegisteredSystem = Session.Get<Data.Dal.Registeredsystems>(ActiveUserSession.Systemreference);

            Data.Dal.Objects o;
            // The object being shared comes back in o. It is used later for the mail
            // configuration, the recipients' system check and the event log.
            var rights = Business.RuleBasedSecurity.GetAccessRightsForObject(newDownload.Object, out o);

            if (!rights.ShareDocument)
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_InsufficientAccessRightsException");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
            }

            // An unset Validuntil is stored as 1753-01-01, which DownloadDoc treats as no expiry.
            // Any other date earlier than the creation time just set is rejected.
            newDownload.Datecreated = DateTime.Now;
            if (newDownload.Validuntil == DateTime.MinValue)
            {
                newDownload.Validuntil = new DateTime(1753,1,1);
            } 
            else if (newDownload.Validuntil < newDownload.Datecreated)
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_InvalidDataFormatException_ValidUntilInPast");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
            }

            // Only new records can be created here; an existing id is rejected.
            if (newDownload.Downloadid != 0)
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "InvalidOperationException");
                throw new cyravik.Contract.Exceptions.InvalidOperationException(ActiveUserSession.Userloginname, msg);
            }

            // The mailer is configured for the shared object's registered system, not for the
            // session's system.
            var mailer = new MailHelper(Session, o.Systemreference);
            // Every type other than Public must have a mail configuration, a sender address on the
            // session, a subject, a body and at least one recipient.
            if (newDownload.Dltype != (int)dvExternalDownloadType.Public) 
            {
                if (mailer.CurrentMailConfiguration == null || string.IsNullOrEmpty(ActiveUserSession.Useremail) || string.IsNullOrEmpty(newDownload.Mailbody) ||
                    string.IsNullOrEmpty(newDownload.Mailsubject))
                {
                    //At least some mail options weren't provided
                    LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_InvalidConfigurationException");
                    throw new InvalidConfigurationException(ActiveUserSession.Userloginname, msg);
                }

                // The link placeholder may appear in either the subject or the body.
                if (!(newDownload.Mailsubject + newDownload.Mailbody).Contains("##link##"))
                {
                    //At least some mail options weren't provided
                    LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_MissingLinkException");
                    throw new InvalidConfigurationException(ActiveUserSession.Userloginname, msg);
                }

                if (newDownload.DownloadRecipients == null || newDownload.DownloadRecipients.Count == 0)
                {
                    //At least some mail options weren't provided
                    LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_InvalidDataFormatException_NoRecipients");
                    throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
                }
                
                //if a mail recipient is specified by user it must be in external users object of this registered system
                var relQuery = new Contract.Operations.ObjectRelations.GetObjectRelations();
                relQuery.ObjectId = internalRegisteredSystem.Externalusergroup;
                relQuery.IncludeLinksToObject = false;
                relQuery.IncludeLinksFromObject = true;
                relQuery.IncludeRealParentObject = false;
                // cnt receives the relation count and is tested below together with the list.
                int cnt = 0;
                var aliens = Business.ObjectRelationFunctions.GetObjectRelations(relQuery, out cnt);

                foreach (var recipient in newDownload.DownloadRecipients)
                {
                    // Each recipient is tied back to the new download before saving.
                    recipient.Download = newDownload;
                    // A recipient with no positive user id skips all user checks and is only
                    // marked Created.
                    if (recipient.Recipientuser > 0)
                    {
                        // A user is accepted only with a mail address (Mailfrom) and a display
                        // name (Description), which the ##name## placeholder uses later.
                        Data.Dal.Objects recipientUser = Business.UserManagement.GetUser(ActiveUserSession.Systemreference, recipient.Recipientuser);
                        if (recipientUser != null)
                        {
                            if (string.IsNullOrEmpty(recipientUser.Mailfrom))
                            {
                                //not mail address specified
                                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_InvalidDataFormatException_NoMailAddress", recipientUser.Name);
                                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
                            }

                            if (string.IsNullOrEmpty(recipientUser.Description))
                            {
                                //no name specified
                                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_InvalidDataFormatException_NoMailUserName", recipientUser.Name);
                                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
                            }

                            // The external user group is taken from the shared object's system
                            // here, while the relation list came from the session's system.
                            Data.Dal.Registeredsystems workSystem = Session.Get<Data.Dal.Registeredsystems>(o.Systemreference);
                            if (recipientUser.Parentobject != workSystem.Externalusergroup)
                            {
                                //user which was chosen isn't an external user
                                if (aliens == null || !(cnt>0))
                                {
                                    // No linked external users at all means no indirect recipient
                                    // can qualify.
                                    throw new NoExternalUserException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_NoExternalUserException", recipientUser.Name));
                                }

                                // Linear scan of the relation list for the recipient's object id.
                                bool found = false;
                                foreach (var alien in aliens)
                                {
                                    if (alien.Objectid == recipientUser.Objectid)
                                    {
                                        found = true;
                                    }
                                }
                                if (!found)
                                {
                                    throw new NoExternalUserException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_NoExternalUserException", recipientUser.Name));
                                }
                            }
                        }
                        else
                        {
                            //no user found
                            LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDownload", "SetDownload_UserNotFoundException");
                            throw new cyravik.Contract.Exceptions.ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
                        }
                    }
                    // Every recipient starts as Created. Mailing below moves it to Sent or Error.
                    recipient.Recipientuserstatus = (int)dvExternalDownloadStatus.Created;
                }


            }

            //caller is able to adapt the mail base url so it points to the right app server
            if (!string.IsNullOrEmpty(internalRegisteredSystem.Systemurl))
            {
                // A configured Systemurl replaces the URL passed by the caller as the base of
                // every link.
                callerUrl = internalRegisteredSystem.Systemurl;
            }

            // Failures from here on, including the save, are logged and passed on to the caller.
            try
            {
                // Collects the names of recipients mailed successfully, for the event description.
                List<string> mailRecipientsName = new List<string>();
                // Public shares replace any supplied recipients with a single recipient whose user
                // id is -1.
                if (newDownload.Dltype == (int)dvExternalDownloadType.Public)
                {
                    //set file for public download
                    newDownload.DownloadRecipients =
                        new List<Downloadrecipients>()
                        {
                            new Downloadrecipients
                            {
                                Download = newDownload,
                                Recipientuser = -1,
                                Url = Guid.NewGuid().ToString().Replace("-", "")
                            }
                        };
                }

                foreach (var recipient in newDownload.DownloadRecipients)
                {
                    // Every recipient, including the public one, gets a fresh key: a GUID without
                    // dashes, 32 hex characters. The link is callerUrl + "/downloaddoc/" + key.
                    recipient.Url = Guid.NewGuid().ToString().Replace("-", "");
                    string link = callerUrl + "/downloaddoc/" + recipient.Url;

                    // Only Private sends mail. Every other type goes to the else branch and is
                    // marked Sent without mail.
                    if (newDownload.Dltype == (int)dvExternalDownloadType.Private)
                    {
                        Data.Dal.Objects recipientUser = Business.UserManagement.GetUser(ActiveUserSession.Systemreference, recipient.Recipientuser);

                        try
                        {
                            string mailSubject = newDownload.Mailsubject;
                            string mailBody = newDownload.Mailbody;

                            //set url placeholder
                            mailSubject = mailSubject.Replace("##link##", link);
                            // The subject gets the bare link, the body an HTML anchor whose text
                            // is also the link.
                            mailBody = mailBody.Replace("##link##", "<a href=\"" + link + "\">" + link + "</a>");

                            //set username placeholder
                            mailSubject = mailSubject.Replace("##username##", recipientUser.Name);
                            mailBody = mailBody.Replace("##username##", recipientUser.Name);

                            //set name placeholder
                            mailSubject = mailSubject.Replace("##name##", recipientUser.Description);
                            mailBody = mailBody.Replace("##name##", recipientUser.Description);

                            //set carriage return for HTML mail
                            mailBody = mailBody.Replace("\n", "<br/>");

                            // The mail goes only to the recipient user's Mailfrom address.
                            mailer.SendMail(null, new List<string>() { recipientUser.Mailfrom }, null, mailSubject,  mailBody, true, null);
                            // Sent is set only after SendMail returns. Recipients reach the
                            // download only in Sent state, as GetDownloadDocEntry checks.
                            recipient.Recipientuserstatus = (int)dvExternalDownloadStatus.Sent;
                            mailRecipientsName.Add(recipientUser.Name);
                        }
                        catch (Exception ex)
                        {
                            // A failed mail does not stop the others or the save. The recipient is
                            // stored with Error status, and its link is then refused by
                            // GetDownloadDocEntry.
                            aku.ErrorFormat("Error sending mail with external download link (Downloadrecipientid:{2}) to user {0} with E-Mail address {1}. Details: {3}", recipientUser.Name, recipientUser.Mailfrom, recipient.Downloadrecipientid, ex);
                            recipient.Recipientuserstatus = (int)dvExternalDownloadStatus.Error;
                        }
                    }
                    else
                    {
                        //handle public download
                        recipient.Recipientuserstatus = (int)dvExternalDownloadStatus.Sent;
                        mailRecipientsName.Add("Public");
                        // For non-private shares the link key is also stored in Mailbody on the
                        // download itself.
                        newDownload.Mailbody = recipient.Url;
                    }
                }

                // Ownership fields are filled just before the save. The non-admin checks in the
                // listing methods compare against Usercreated.
                newDownload.Usercreated = ActiveUserSession.User;
                newDownload.Downloadstatus = (int)dvDownloadstatus.Valid;
                newDownload.Createdusername = ActiveUserSession.Userloginname;
                Session.Save(newDownload);

                // The event text is the comma-joined names of recipients mailed successfully (e.g.
                // "u1, u2"), "Public" for public shares, and empty for any other type.
                string userDesc = "";
                if (newDownload.Dltype == (int)dvExternalDownloadType.Private)
                {
                    userDesc = String.Join(", ", mailRecipientsName);
                } else if (newDownload.Dltype == (int)dvExternalDownloadType.Public)
                {
                    userDesc = "Public";
                }
                EventLogger.LogEvent(Session, o, 0, null, userDesc, ActiveUserSession, dvEvent.CreateExternalDownload); 
            }
            catch (Exception ex)
            {

                aku.Error("Could not create download permission record and send e-mails.", ex);
                // Rethrows the original exception after logging, keeping its stack trace.
                throw;
            }

            return newDownload;
        }

        /// <summary>
        /// Issues a token for a recipient link, but only when the link was issued to the given
        /// user. Otherwise returns null.
        /// </summary>
        internal string GetDownloadDocumentToken(Data.Dal.Objects userObject, string downloadDocumentIdentifier)
        {
            // The key is matched case-insensitively. UniqueResult throws if more than one
            // recipient matches.
            ICriteria recipientCrtiteria = Session.CreateCriteria<Downloadrecipients>()
                .Add(Restrictions.Eq("Url", downloadDocumentIdentifier).IgnoreCase());

            Downloadrecipients recipient = recipientCrtiteria.UniqueResult<Downloadrecipients>();

            if (recipient != null && userObject != null && recipient.Recipientuser == userObject.Objectid)
            {
                // Same normalised cache key as VerifyDownload. The identifier must parse as a GUID
                // or Guid.Parse throws.
                string cacheItem = ConstValues.CACHEITEM_DOWNLOADDOC_BY_GUID(Guid.Parse(downloadDocumentIdentifier).ToString());
                string token = Guid.NewGuid().ToString();
                var doc = new DownloadDocumentCacheObject() {DownloadDocumentIdentifier = downloadDocumentIdentifier, DownloadDocumentToken = token};

                // Removing before setting replaces any earlier token for this link, so only the
                // newest token can verify.
                CacheHelper.Remove(cacheItem, "CACHEREGION_DOWNLOADDOC");
                // The lifetime of the entry comes from ConstValues.DownloadDocCacheItemPolicy.
                CacheHelper.Set(cacheItem, doc, ConstValues.DownloadDocCacheItemPolicy, "CACHEREGION_DOWNLOADDOC");

                aku.DebugFormat("DownloadDoc: Created download token for downloaddocument {0}", doc.DownloadDocumentIdentifier);

                return token;
            } else
            {
                // Reached for an unknown link, a null user or another user's link. The
                // null-conditional access keeps the warning from failing when userObject is null.
                aku.WarnFormat("External user {0}:{1} requested wrong url.", userObject?.Name, userObject?.Objectid);
                //User not found or user requested unallowed link
                return null;
            }
        }

        /// <summary>
        /// Deletes downloads together with their recipients and download operations, and logs a
        /// DeletedExternalDownload event for each one. Ids that do not exist are skipped.
        /// </summary>
        internal void DeleteDownloads(List<int> downloadIds)
        {
            List<int> foundObjectIds = new List<int>();
            // Deleting needs at least the ShareDocument permission on the download's object.
            AccessRights rightRequired = new AccessRights((int)cyravik.Contract.Common.AccessPermission.ShareDocument);
            foreach (var downloadId in downloadIds)
            {
                var download = Session.Get<Downloads>(downloadId);
                if (download == null) continue;
                Data.Dal.Objects o = null;

                // Rights are checked once per object; later downloads of the same object reuse the
                // positive result. A missing right throws at once. Downloads earlier in the list
                // have already had their delete statements run.
                if (!foundObjectIds.Contains(download.Object))
                {
                    var userRights = Business.RuleBasedSecurity.GetAccessRightsForObject(download.Object, out o);
                    if (userRights.HasAtLeast(rightRequired)) foundObjectIds.Add(o.Objectid);
                    else
                    {
                        LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteDownloads", "GetDownloads_InsufficientAccessRightsException", o.Name, o.Objectid);
                        throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
                    }
                }
                
                // Operations are deleted first, then recipients, then the download. Rows that
                // point at a recipient or download go before the row they point at.
                int sucessCnt = 0;
                foreach (var rec in download.DownloadRecipients)
                {
                    var id = rec.Downloadrecipientid;
                    var qryDl1 = Session.CreateQuery("DELETE FROM Downloadoperations WHERE downloadrecipient=:recipientId")
                        .SetInt32("recipientId", id);
                    // The per-recipient count is overwritten on each pass and not checked, since a
                    // recipient with no operations is normal.
                    sucessCnt = qryDl1.ExecuteUpdate();
                }

                var qryDl2 = Session.CreateQuery("DELETE FROM Downloadrecipients WHERE download=:downloadId")
                    .SetParameter("downloadId", downloadId);
                // A download without recipients only produces a warning; the download row is still
                // deleted.
                sucessCnt = qryDl2.ExecuteUpdate();
                if (sucessCnt == 0)
                {
                    aku.WarnFormat("Deleting external download recipients for download ID {0}: row count was {1} (should be > 0)", downloadId, sucessCnt);
                }

                var qryDl = Session.CreateQuery("DELETE FROM Downloads WHERE downloadid=:downloadId")
                    .SetInt32("downloadId", downloadId);
                // Exactly one row is expected; any other count is logged, not thrown.
                sucessCnt = qryDl.ExecuteUpdate();
                if (sucessCnt != 1)
                {
                    aku.WarnFormat("Deleting external download with ID {0}: row count was {1} (should be 1)", downloadId, sucessCnt);
                }
                EventLogger.LogEvent(Session, o, 0, null, null, ActiveUserSession, dvEvent.DeletedExternalDownload);
            }
        }

        /// <summary>
        /// Returns the recipients of one download. A missing id throws InvalidDataFormatException.
        /// Non-admins must have created the download, and every caller, admins included, needs
        /// ShareDocument on the object.
        /// </summary>
        public IList<Downloadrecipients> GetDownloadRecipients(int downloadId)
        {
            var download = Session.Get<Downloads>(downloadId);

            if (download == null)
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetDownloadRecipients", "InvalidDataFormatException");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
            }

            if (ActiveUserSession.IsAdmin == 0 && !(download.Usercreated == ActiveUserSession.User))
            //normal users can only get their own downloads
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetDownloadRecipients", "InsufficientAccessRightsException");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
            }

            Data.Dal.Objects o = null;
            var rights = Business.RuleBasedSecurity.GetAccessRightsForObject(download.Object, out o);

            if (!rights.ShareDocument)
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetDownloadRecipients", "InsufficientAccessRightsException");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
            }

            return download.DownloadRecipients;
        }

        /// <summary>
        /// Returns all download operations for one recipient, with their count. A recipient id that
        /// is not positive is rejected.
        /// </summary>
        public IList<Downloadoperations> GetDownloadOperations(GetDownloadOperations request, out int totalItemCount)
        {
            if (request.Downloadrecipientid <= 0)
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetDownloadOperations", "InvalidDataFormatException");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
            }

            // The null test comes first, so a missing recipient is reported as an access-rights
            // error, not as not found.
            var recipient = Session.Get<Downloadrecipients>(request.Downloadrecipientid);

            var currentUser = ActiveUserSession.User;
            //normal users can only get their own downloads
            if (recipient == null || recipient.Download.Usercreated != currentUser && ActiveUserSession.IsAdmin == 0)
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetDownloadOperations", "InsufficientAccessRightsException");
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
            }

            var detQuery = DetachedCriteria.For<Downloadoperations>("d");
            if (request.Downloadrecipientid > 0) detQuery.Add(Restrictions.Eq("d.Downloadrecipient.Downloadrecipientid", request.Downloadrecipientid));

            var cntQuery = CriteriaTransformer.Clone(detQuery).GetExecutableCriteria(Session);
            cntQuery.SetProjection(Projections.Count("d.Downloadrecipient.Downloadrecipientid"));
            totalItemCount = cntQuery.UniqueResult<int>();

            //empty result is valid

            var query = CriteriaTransformer.Clone(detQuery).GetExecutableCriteria(Session);
            // No paging is applied, so totalItemCount equals the number of rows returned.
            IList<Downloadoperations> resultData = query.List<Downloadoperations>();

            return resultData;
        }

        /// <summary>
        /// Resolves a link key. It succeeds only when the recipient is Sent and the download is
        /// Valid, and then reports the system GUID of the shared object's system and the download
        /// type. Expiry and quantity limits are left to DownloadDoc.
        /// </summary>
        internal bool GetDownloadDocEntry(string downloadDocIdentifier, out bool isInternalUser,
            out dvExternalDownloadType dlType, out string system)
        {
            ICriteria recipientCrtiteria = Session.CreateCriteria<Downloadrecipients>()
                .Add(Restrictions.Eq("Url", downloadDocIdentifier).IgnoreCase());

            Downloadrecipients recipient = recipientCrtiteria.UniqueResult<Downloadrecipients>();
            if (recipient != null && recipient.Recipientuserstatus == (int)dvExternalDownloadStatus.Sent && recipient.Download.Downloadstatus == (int)dvDownloadstatus.Valid)
            {
            } else
            {
                // On failure every out value gets a neutral value: false, null and Undefined.
                isInternalUser = false;
                system = null;
                dlType = dvExternalDownloadType.Undefined;
                return false;
            }


            var download = recipient.Download;
            Data.Dal.Objects oObject = Session.Get<Data.Dal.Objects>(download.Object); 
            Data.Dal.Registeredsystems rSystem = Session.Get<Data.Dal.Registeredsystems>(oObject.Systemreference);

            system = rSystem.Systemguid;
            dlType = (dvExternalDownloadType)download.Dltype;
            // Any type other than Public counts as an internal-user download, one that needs a
            // known user.
            isInternalUser = download.Dltype != (int)dvExternalDownloadType.Public;

            return true;
        }
        
        /// <summary>
        /// Serves the latest version of the shared document for a link key and fills the out values
        /// with its size, content type, file name and the new operation record. The caller gets an
        /// open stream and owns it.
        /// </summary>
        internal Stream DownloadDoc(DownloadDoc request, string ip, String agent, out long fileSize, out string contentType, out string fileName, out bool asAttachment, out Downloadoperations downloadOperation)
        {
            string identifier = request.DownloadDocIdentifier;
            ICriteria recipientCrtiteria = Session.CreateCriteria<Downloadrecipients>()
                .Add(Restrictions.Eq("Url", identifier).IgnoreCase());

            Downloadrecipients recipient = recipientCrtiteria.UniqueResult<Downloadrecipients>();
            // Delivery is always as an attachment.
            asAttachment = true;

            // A Validuntil of exactly 1753-01-01, SetDownload's marker for no limit, never
            // expires. Any later date in the past rejects the request before anything is recorded.
            if (recipient.Download.Validuntil > new DateTime(1753,1,1) && recipient.Download.Validuntil < DateTime.Now)
            {
                //Don't count downloads if download has expired
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DownloadDoc", "DownloadDoc_ExpiredException");
                throw new ExpiredException(ActiveUserSession.Userloginname, msg);
            }

            // An Alloweddlqty of 0 or less is unlimited. With Alloweddlqty 3 and Downloadquantity
            // 3, a fourth request is refused.
            if (recipient.Download.Alloweddlqty > 0 && recipient.Downloadquantity >= recipient.Download.Alloweddlqty)
            {
                //Don't count downloads if quantity has expired
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DownloadDoc", "DownloadDoc_ExpiredException");
                throw new ExpiredException(ActiveUserSession.Userloginname, msg);
            }

            Downloads d = recipient.Download;
            Data.Dal.Objects dOb = Session.Get<Data.Dal.Objects>(d.Object);

            // Always the latest version. A null Latestversion makes .Value throw
            // InvalidOperationException.
            Data.Dal.Versions docVersion = Session.Get<Data.Dal.Versions>(dOb.Latestversion.Value);

            contentType = clsHelper.GetContentTypeForFileExtension(docVersion.Fileextension);
            fileName = clsHelper.GetDownloadFileName(dOb.Objectid, dOb.Name, docVersion.Fileextension);

            // The operation row is saved with Undefined status before the file is opened, so a
            // request that fails later can still leave a record in the session.
            downloadOperation = new Downloadoperations();
            downloadOperation.Agent = agent;
            downloadOperation.Ip = ip;
            downloadOperation.Datedownloaded = DateTime.Now;
            downloadOperation.Downloadrecipient = recipient;
            downloadOperation.Downloadoperationstatus = (int)dvDownloadoperationstatus.Undefined;
            Session.Save(downloadOperation);

            // Only private downloads use this user. A public recipient has user id -1.
            Data.Dal.Objects recipientUser = Session.Get<Data.Dal.Objects>(recipient.Recipientuser);
            if (d.Dltype == (int)dvExternalDownloadType.Public)
            {
                //Public download
                //Userloginname isn't passed to the name pattern
                //Necessary for sharing to a non-owner external registered system (the login name might conflict with an internal user login name)
                ActiveUserSession.Userloginname = "Public";
            }
            else
            {
                // The session login name is overwritten so the event below, and any exception
                // thrown after this, carry the recipient's name or "Public".
                ActiveUserSession.Userloginname = recipientUser.Name;
            }

            // Logged with the version id and the text "EXT".
            EventLogger.LogEvent(Session, dOb, docVersion.Versionid, null, "EXT", ActiveUserSession, dvEvent.DownloadedExternalDownload); 

            Stream result = null;
            if (docVersion.Storedindb.Value)
            {
                // Versions stored in the database are served from memory, and the size is the
                // byte-array length.
                MemoryStream memoryDataStream = new MemoryStream(docVersion.Data);
                fileSize = memoryDataStream.Length;
                result = memoryDataStream;
            }
            else
            {
                bool previewRequested = false && !string.IsNullOrEmpty(docVersion.Previewfilename);
                string docFileName = previewRequested ? docVersion.Previewfilename : docVersion.Filename;

                // The file path is Server, then Path, then the file name.
                var docFile = new System.IO.FileInfo(System.IO.Path.Combine(System.IO.Path.Combine(docVersion.Server,
                    docVersion.Path), docFileName));
                if (docFile.Exists)
                {
                    // A plain file reports its size on disk.
                    if (docVersion.Crypttype == (int)cyravik.Data.Dal.Registeredsystems.dvFileCryptType.NoEncryption)
                    {
                        fileSize = docFile.Length;
                        result = System.IO.File.OpenRead(docFile.FullName);
                    }
                    else if (docVersion.Crypttype == (int)cyravik.Data.Dal.Registeredsystems.dvFileCryptType.AES)
                    {
                        // For AES the size comes from the stored value, because the decrypted
                        // stream's length differs from the encrypted file on disk.
                        fileSize = previewRequested ? docVersion.Previewfilesize : docVersion.Filesize;
                        result = Data.Crypt.AesFileEncryption.GetAesDecryptStream(docVersion, docFile.FullName);
                    }
                    else
                    {
                        // Any other crypt type is not supported and throws.
                        throw new NotImplementedException("No implementation for crypt type " + docVersion.Crypttype);
                    }
                }
                else
                {
                    // No file found
                    LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DownloadDoc", "GetDocument_FileNotFoundException",
                        dOb.Name, dOb.Objectid, docVersion.Versionid);
                    // The contract exception carries the object name, object id and version id in
                    // its localised message.
                    throw new cyravik.Contract.Exceptions.FileNotFoundException(ActiveUserSession.Userloginname, msg); //Exception from *.Contract to notify Angular
                }
            }

            // The count rises only after a stream has been obtained, so requests that failed
            // earlier do not use up the allowed quantity.
            recipient.Downloadquantity++;
            Session.Update(recipient);
            return result;
        }
    }
}
