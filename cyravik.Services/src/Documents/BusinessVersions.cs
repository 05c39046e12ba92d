using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Documents;
using cyravik.Data.Crypt;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.History;
using cyravik.Client.Viewer.MailParser;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack.Host;

namespace cyravik.Services.Documents
{
    /// <summary>
    /// Document versions of objects: listing, storing, delete flags, version numbers, full text
    /// and the stored files.
    /// </summary>
    internal class BusinessVersions : BusinessBase
    {
        /// <summary>
        /// Bounding box in pixels for generated thumbnails.
        /// </summary>
        private const int _thumbnailSize = 200;

        internal BusinessVersions(BusinessContext context) : base(context)
        {
        }

        #region SetVersion
        /// <summary>
        /// Creates a preliminary version record for an object and an upload cache entry for its
        /// file. The file follows by /fileupload?guid= or by ImportFile; only then the version
        /// becomes the object's latest version. Returns the new version id.
        /// </summary>
        internal int SetVersion(SetVersion request, bool isNewObject, out string docUploadGuid)
        {
            Objects obj = null;
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(request.ObjectId, out obj);
            if (obj == null || !rights.EditDocument)
            {
                Throw<InsufficientAccessRightsException>("SetVersion", null);
            }

            if (!Business.ObjectTypes.IsDocumentType(obj.Objecttype))
            {
                Throw<InvalidDocumentOperationException>("SetVersion", "NonDocType");
            }

            if (string.IsNullOrEmpty(request.VersionOriginalFilename))
            {
                Throw<InvalidDocumentOperationException>("SetVersion", "DocFileNameMissing");
            }

            if ((obj.Status & (int)dvObjectStatus.System) != 0)
            {
                Throw<InvalidDocumentOperationException>("SetVersion", "SystemLockedDocument");
            }

            bool checkedOut = (obj.Status & (int)dvObjectStatus.CheckedOut) != 0;
            // A checkout without a recorded user does not block the upload.
            if (checkedOut && obj.Checkoutuser.HasValue && obj.Checkoutuser.Value != ActiveUserSession.User)
            {
                Throw<InvalidDocumentOperationException>("SetVersion", "CheckedOutByDifferentUser");
            }

            if (request.CheckIn && !checkedOut)
            {
                Throw<InvalidDocumentOperationException>("SetVersion", "CheckInWithoutCheckOut");
            }

            // Extension without the dot, case kept: "Report.PDF" gives "PDF".
            string fileExtension = Path.GetExtension(request.VersionOriginalFilename).Trim('.');
            // Pages appended to the previous version must be of the same file format.
            if (request.AppendToPrevious && obj.Latestversion.HasValue && !string.IsNullOrEmpty(obj.Fileextension)
                && !obj.Fileextension.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase))
            {
                Throw<InvalidDocumentOperationException>("SetVersion", "WrongFileExtension");
            }

            Registeredsystems regSys = Session.Get<Registeredsystems>(obj.Systemreference);
            Versions previous = obj.Latestversion.HasValue ? Session.Get<Versions>(obj.Latestversion.Value) : null;

            string subFolder;
            clsHelper.CheckAndCreateDocumentSubFolder(regSys.Filestoreaddress, out subFolder);

            Versions ver = new Versions()
            {
                Object = obj.Objectid,
                Versioncomment = request.VersionComment,
                Extmetadata = request.VersionExternalMetadata,
                Originalfilename = Path.GetFileName(request.VersionOriginalFilename),
                Fileextension = fileExtension,
                Storedindb = false,
                Server = regSys.Filestoreaddress,
                Path = subFolder,
                Filename = "n/a",
                Usercreated = ActiveUserSession.User,
                Datecreated = DateTime.Now,
                Versionstatus = (int)dvVersionStatus.Preliminary,
                Crypttype = regSys.Crypttype
            };

            // Each AES-stored version gets its own random 32-byte (256-bit) key, kept on the
            // version record.
            if (regSys.Crypttype == (int)Registeredsystems.dvFileCryptType.AES)
            {
                byte[] key = new byte[32];
                using (var rng = new RNGCryptoServiceProvider())
                {
                    rng.GetBytes(key);
                }
                ver.Cryptkey = key;
            }

            Objecttypes ot = Session.Get<Objecttypes>(obj.Objecttype);
            // Without an object type, numbers do not count on.
            ApplyVersionNumber(ver, previous, request.VersionNumber, ot != null ? (dvVersionIncrementStyle)ot.Versionincrementstyle : dvVersionIncrementStyle.NoVersionIncrement);

            // Save assigns Versionid, which the stored file name is built from. Version 4711
            // becomes "4711.aes" when AES encrypted, "4711.pdf" for extension "PDF", or "4711.bin"
            // without an extension.
            Session.Save(ver);

            // The file name is known once the version has its id.
            ver.Filename = string.Format("{0}.{1}", ver.Versionid,
                ver.Crypttype == (int)Registeredsystems.dvFileCryptType.AES ? "aes" : (string.IsNullOrEmpty(fileExtension) ? "bin" : fileExtension.ToLowerInvariant()));
            Session.Update(ver);

            // IsFirstVersion is also true when every earlier version carries a delete flag, since
            // the object then has no latest version.
            DocumentUploadCacheObject upload = new DocumentUploadCacheObject()
            {
                UploadGuid = Guid.NewGuid().ToString(),
                ActiveUserSession = ActiveUserSession,
                ObjectId = obj.Objectid,
                VersionId = ver.Versionid,
                CheckIn = request.CheckIn,
                IsFirstVersion = isNewObject || previous == null
            };

            string cacheKey = ConstValues.CACHEITEM_FILEUPLOAD_BY_GUID(upload.UploadGuid);
            CacheHelper.Remove(cacheKey, "CACHEREGION_FILEUPLOAD");
            // Until the file is imported, the version stays preliminary. Version lists,
            // GetDocument and the delete flag treat it as not found.
            CacheHelper.Set(cacheKey, upload, ConstValues.FileUploadCacheItemPolicy, "CACHEREGION_FILEUPLOAD");
            aku.DebugFormat("DocumentUpload: Created document upload object for GUID {0} (object {1}, version {2})", upload.UploadGuid, obj.Objectid, ver.Versionid);

            docUploadGuid = upload.UploadGuid;
            return ver.Versionid;
        }

        /// <summary>
        /// Sets the numbers of a new version: a given number wins; otherwise the increment style
        /// of the object type counts on from the previous version (first version: 1.0.0).
        /// </summary>
        private static void ApplyVersionNumber(Versions ver, Versions previous, dvVersionNumber number, dvVersionIncrementStyle typeStyle)
        {
            int major = previous != null ? previous.Versionmajor : 0;
            int minor = previous != null ? previous.Versionminor : 0;
            int revision = previous != null ? previous.Versionrevision : 0;
            string label = null;

            // A style given with the request wins over the object type's style, even when its
            // numbers are all zero.
            dvVersionIncrementStyle style = number != null ? number.VersionIncrementStyle : typeStyle;
            // Any non-zero part makes the given number explicit. All zeros means counting on from
            // the previous version.
            if (number != null && (number.Versionmajor > 0 || number.Versionminor > 0 || number.Versionrevision > 0))
            {
                major = number.Versionmajor;
                minor = number.Versionminor;
                revision = number.Versionrevision;
            }
            else if (previous == null)
            {
                major = 1; minor = 0; revision = 0;
            }
            else
            {
                // From previous 2.3.1: IncrementMinor gives 2.4.0, IncrementRevision 2.3.2,
                // NoVersionIncrement repeats 2.3.1.
                switch (style)
                {
                    case dvVersionIncrementStyle.NoVersionIncrement:
                        break;
                    case dvVersionIncrementStyle.IncrementMinor:
                        minor++; revision = 0;
                        break;
                    case dvVersionIncrementStyle.IncrementRevision:
                        revision++;
                        break;
                    default:
                        // Every other style, including STRING, NUMERIC and LETTER_IN_BRACKETS,
                        // counts on the major number: 2.3.1 gives 3.0.0.
                        major++; minor = 0; revision = 0;
                        break;
                }
            }

            // The label comes only from the request and is never inherited from the previous
            // version.
            if (number != null) label = number.Versionlabel;

            ver.Versionmajor = major;
            ver.Versionminor = minor;
            ver.Versionrevision = revision;
            ver.Versionlabel = label;
            ver.Versioncompletenumber = FormatVersionNumber(major, minor, revision, label, style);
        }

        private static string FormatVersionNumber(int major, int minor, int revision, string label, dvVersionIncrementStyle style)
        {
            switch (style)
            {
                case dvVersionIncrementStyle.STRING:
                    // The label, or the major number when there is no label.
                    return string.IsNullOrEmpty(label) ? major.ToString() : label;
                case dvVersionIncrementStyle.NUMERIC:
                    return major.ToString();
                case dvVersionIncrementStyle.LETTER_IN_BRACKETS:
                    // Minor 1 gives "3 (a)" and minor 26 "3 (z)"; minor 27 wraps to "3 (a)". Minor
                    // 0 gives "3". Revision and label are not shown.
                    return minor > 0 ? string.Format("{0} ({1})", major, (char)('a' + ((minor - 1) % 26))) : major.ToString();
                default:
                    // For example "2.4.0", or "2.4.0 draft" with a label.
                    string result = string.Format("{0}.{1}.{2}", major, minor, revision);
                    return string.IsNullOrEmpty(label) ? result : string.Format("{0} {1}", result, label);
            }
        }
        #endregion

        #region Version list
        /// <summary>
        /// Returns the stored (not preliminary) versions of an object, newest first, or a single
        /// version by id.
        /// </summary>
        internal IList<Versions> GetVersionList(GetVersionList request, out int totalCount)
        {
            int objectId = request.FilterByObjectId;
            // A version id alone resolves its object. An unknown version leaves objectId at 0.
            if (objectId <= 0 && request.FilterByVersionId > 0)
            {
                Versions v = Session.Get<Versions>(request.FilterByVersionId);
                objectId = v != null ? v.Object : 0;
            }

            Objects obj = null;
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out obj);
            if (obj == null || !rights.ShowVersionList)
            {
                Throw<InsufficientAccessRightsException>("GetVersionList", null);
            }

            ICriteria crit = Session.CreateCriteria<Versions>()
                .Add(Restrictions.Eq("Object", objectId))
                .Add(Restrictions.Not(Restrictions.Eq("Versionstatus", (int)dvVersionStatus.Preliminary)));
            if (request.FilterByVersionId > 0)
            {
                crit.Add(Restrictions.Eq("Versionid", request.FilterByVersionId));
            }

            IList<Versions> all = crit.AddOrder(Order.Desc("Versionid")).List<Versions>();
            if (request.LatestOnly)
            {
                // The newest version without a delete flag, or an empty list when all are flagged.
                all = all.Where(x => x.Deleteflag == 0).Take(1).ToList();
            }

            // The count is taken before paging.
            totalCount = all.Count;
            if (request.PageSize > 0)
            {
                // PageNumber is 1-based; 0 or less means the first page. PageSize 10 with
                // PageNumber 3 skips 20 and takes 10.
                int page = request.PageNumber > 0 ? request.PageNumber - 1 : 0;
                all = all.Skip(page * request.PageSize).Take(request.PageSize).ToList();
            }

            return all;
        }
        #endregion

        #region Documents
        /// <summary>
        /// Opens the file of a version (decrypted) for reading, optionally checking the object out.
        /// The caller owns the returned stream.
        /// </summary>
        internal Stream GetDocument(int versionId, bool checkOut, bool downloadPreviewDocument, dvGetDocumentPurpose purpose,
            out string contentType, out string fileName, out long fileLength, string comment)
        {
            Versions ver = Session.Get<Versions>(versionId);
            // Preliminary versions are treated as not found.
            if (ver == null || ver.Versionstatus == (int)dvVersionStatus.Preliminary)
            {
                Throw<VersionNotFoundException>("GetDocument", null);
            }

            Objects obj = null;
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(ver.Object, out obj);
            if (obj == null || !rights.ShowDocumentPreview)
            {
                Throw<InsufficientAccessRightsException>("GetDocument", null);
            }

            if (checkOut)
            {
                // A checkout needs EditDocument on top of the preview right. The same user may
                // check out again, which overwrites the location with the new comment.
                if (!rights.EditDocument)
                {
                    Throw<InsufficientAccessRightsException>("GetDocument", "CheckOut");
                }

                if ((obj.Status & (int)dvObjectStatus.CheckedOut) != 0 && obj.Checkoutuser.HasValue && obj.Checkoutuser.Value != ActiveUserSession.User)
                {
                    Throw<InvalidDocumentOperationException>("GetDocument", "CheckOut");
                }

                obj.Status |= (int)dvObjectStatus.CheckedOut;
                obj.Checkoutuser = ActiveUserSession.User;
                obj.Checkoutlocation = comment;
                Session.Update(obj);
                EventLogger.LogEvent(Session, obj, ver.Versionid, null, comment, ActiveUserSession, dvEvent.CheckOutDocument);
            }
            else
            {
                // Any purpose other than Export or Mail is logged as ShowDocument.
                dvEvent ev = purpose == dvGetDocumentPurpose.Export ? dvEvent.DocumentExported
                    : purpose == dvGetDocumentPurpose.Mail ? dvEvent.DocumentMailed
                    : dvEvent.ShowDocument;
                EventLogger.LogEvent(Session, obj, ver.Versionid, null, comment, ActiveUserSession, ev);
            }

            contentType = clsHelper.GetContentTypeForFileExtension(ver.Fileextension);
            fileName = clsHelper.GetDownloadFileName(obj.Objectid, obj.Name, ver.Fileextension);

            // The checkout and the event are written before the file is opened, so a missing file
            // throws after them.
            return OpenVersionStream(ver, obj, downloadPreviewDocument, out fileLength);
        }

        /// <summary>
        /// Opens the stored file (or its preview) of a version, decrypting AES stored files.
        /// </summary>
        private Stream OpenVersionStream(Versions ver, Objects obj, bool preview, out long fileLength)
        {
            // Data stored in the database ignores the preview request.
            if (ver.Storedindb == true)
            {
                fileLength = ver.Data.Length;
                return new MemoryStream(ver.Data);
            }

            // A preview request without a preview file falls back to the main file.
            bool previewRequested = preview && !string.IsNullOrEmpty(ver.Previewfilename);
            string docFile = Path.Combine(Path.Combine(ver.Server, ver.Path), previewRequested ? ver.Previewfilename : ver.Filename);
            if (!File.Exists(docFile))
            {
                LocalizedServerMessage msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetDocument", "GetDocument_FileNotFoundException", obj.Name, obj.Objectid, ver.Versionid);
                throw new cyravik.Contract.Exceptions.FileNotFoundException(ActiveUserSession.Userloginname, msg);
            }

            if (ver.Crypttype == (int)Registeredsystems.dvFileCryptType.NoEncryption)
            {
                // For unencrypted files the length comes from the file on disk.
                fileLength = new FileInfo(docFile).Length;
                return File.OpenRead(docFile);
            }
            else if (ver.Crypttype == (int)Registeredsystems.dvFileCryptType.AES)
            {
                // The file on disk is the encrypted form, so the recorded plain size is used
                // instead.
                fileLength = previewRequested ? ver.Previewfilesize : ver.Filesize;
                return AesFileEncryption.GetAesDecryptStream(ver, docFile);
            }

            throw new NotImplementedException("No implementation for crypt type " + ver.Crypttype);
        }
        #endregion

        #region Delete flag
        /// <summary>
        /// Sets or removes the delete flag of a version. The last version of an object keeps
        /// its flag off unless forced. The object's latest version follows the change.
        /// </summary>
        internal void ToggleVersionDeleteFlag(int versionId, bool setDeleteFlag, bool forceLastVersionDelete)
        {
            Versions ver = Session.Get<Versions>(versionId);
            if (ver == null || ver.Versionstatus == (int)dvVersionStatus.Preliminary)
            {
                Throw<VersionNotFoundException>("ToggleVersionDeleteFlag", null);
            }

            Objects obj = null;
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(ver.Object, out obj);
            if (obj == null || !rights.DeleteObject)
            {
                Throw<InsufficientAccessRightsException>("ToggleVersionDeleteFlag", null);
            }

            IList<Versions> versions = Session.CreateCriteria<Versions>()
                .Add(Restrictions.Eq("Object", obj.Objectid))
                .Add(Restrictions.Not(Restrictions.Eq("Versionstatus", (int)dvVersionStatus.Preliminary)))
                .AddOrder(Order.Desc("Versionid"))
                .List<Versions>();

            // Flagging throws when no other version would remain without a flag. With two
            // versions, one already flagged, flagging the other fails unless forced.
            if (setDeleteFlag && !forceLastVersionDelete && versions.Count(x => x.Deleteflag == 0 && x.Versionid != ver.Versionid) == 0)
            {
                Throw<DeleteVersionException>("ToggleVersionDeleteFlag", "AtLeastOneVersionNeeded");
            }

            if (setDeleteFlag)
            {
                ver.Deleteflag = 1;
                ver.Deleteflagsetby = ActiveUserSession.User;
                ver.Deleteflagsetdate = DateTime.Now;
            }
            else
            {
                ver.Deleteflag = 0;
                ver.Deleteflagsetby = null;
                ver.Deleteflagsetdate = null;
            }
            Session.Update(ver);

            // The list holds the same ver instance the session loaded, so the flag just changed is
            // counted.
            UpdateObjectFromVersions(obj, versions);
            Session.Update(obj);

            EventLogger.LogEvent(Session, obj, ver.Versionid, null, null, ActiveUserSession,
                setDeleteFlag ? dvEvent.SetVersionDeleteFlag : dvEvent.RemoveVersionDeleteFlag);
        }

        /// <summary>
        /// The newest version without delete flag is the object's latest version.
        /// </summary>
        internal static void UpdateObjectFromVersions(Objects obj, IList<Versions> versions)
        {
            // "Newest" means highest Versionid, not highest version number.
            Versions latest = versions.Where(x => x.Deleteflag == 0).OrderByDescending(x => x.Versionid).FirstOrDefault();
            obj.Versioncount = versions.Count(x => x.Deleteflag == 0);
            obj.Latestversion = latest?.Versionid;
            // When every version is flagged, Latestversion becomes null and Versioncount 0.
            // Extension, size and hash keep their previous values.
            if (latest != null)
            {
                obj.Fileextension = latest.Fileextension;
                obj.Filesize = latest.Filesize;
                obj.Filehash = latest.Filehash;
            }
        }
        #endregion

        #region Version number and full text
        internal void SetVersionNumber(SetVersionNumber request)
        {
            Versions ver = Session.Get<Versions>(request.VersionId);
            if (ver == null)
            {
                Throw<VersionNotFoundException>("SetVersionNumber", null);
            }

            Objects obj = null;
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(ver.Object, out obj);
            if (obj == null || !rights.EditDocument)
            {
                Throw<InsufficientAccessRightsException>("SetVersion", null);
            }

            // Without a number in the request, all parts become zero and the label is cleared.
            // Preliminary versions are accepted here.
            dvVersionNumber number = request.VersionNumber ?? new dvVersionNumber();
            ver.Versionmajor = number.Versionmajor;
            ver.Versionminor = number.Versionminor;
            ver.Versionrevision = number.Versionrevision;
            ver.Versionlabel = number.Versionlabel;
            ver.Versioncompletenumber = FormatVersionNumber(number.Versionmajor, number.Versionminor, number.Versionrevision, number.Versionlabel, number.VersionIncrementStyle);
            Session.Update(ver);
        }

        internal string GetVersionFulltext(int versionId)
        {
            Versions ver = GetVersionWithRights(versionId, "GetVersionFulltext", r => r.ShowObjectDetails);
            return FulltextHelper.ReadFulltextFromFile(Session, ver);
        }

        internal void SetVersionFulltext(int versionId, string fulltext)
        {
            Versions ver = GetVersionWithRights(versionId, "SetVersionFulltext", r => r.EditDocument);
            FulltextHelper.WriteFulltextToFile(Session, ver, fulltext);
            Session.Update(ver);
        }

        /// <summary>
        /// Preliminary versions count as not found; the caller picks the right that is required.
        /// </summary>
        private Versions GetVersionWithRights(int versionId, string method, Func<AccessRights, bool> allowed)
        {
            Versions ver = Session.Get<Versions>(versionId);
            if (ver == null || ver.Versionstatus == (int)dvVersionStatus.Preliminary)
            {
                Throw<VersionNotFoundException>("GetDocument", null);
            }

            Objects obj = null;
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(ver.Object, out obj);
            if (obj == null || !allowed(rights))
            {
                Throw<InsufficientAccessRightsException>("GetDocument", null);
            }
            return ver;
        }
        #endregion

        #region Thumbnail
        /// <summary>
        /// PNG thumbnail of an object: the preview the document services stored with the object
        /// (objects.thumbnailpreview); without one, an image document's latest version scaled
        /// down here. Null where there is none.
        /// </summary>
        internal byte[] GetThumbnail(int objectId)
        {
            Objects obj = null;
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out obj);
            // Missing rights return null, the same as having no thumbnail.
            if (obj == null || !rights.ShowDocumentPreview)
            {
                return null;
            }

            ObjectsThumbnail stored = Session.Get<ObjectsThumbnail>(objectId);
            // A stored preview wins; an empty array counts as none.
            if (stored != null && stored.Thumbnailpreview != null && stored.Thumbnailpreview.Length > 0)
            {
                return stored.Thumbnailpreview;
            }

            if (!obj.Latestversion.HasValue)
            {
                return null;
            }

            Versions ver = Session.Get<Versions>(obj.Latestversion.Value);
            // Only the latest version, and only when it has an image extension.
            if (ver == null || !IsImageExtension(ver.Fileextension))
            {
                return null;
            }

            try
            {
                long len;
                using (Stream s = OpenVersionStream(ver, obj, false, out len))
                using (MemoryStream ms = new MemoryStream())
                {
                    // The content is copied into memory because Image.FromStream needs a seekable
                    // stream that stays open as long as the image.
                    s.CopyTo(ms);
                    ms.Position = 0;
                    using (Image img = Image.FromStream(ms))
                    {
                        // Images are only shrunk, never enlarged: 800x400 gives scale 0.25 and
                        // 200x100, while 100x50 stays. Max(1, …) keeps 4000x10 at 200x1 instead of
                        // 0.
                        double scale = Math.Min(1.0, Math.Min((double)_thumbnailSize / img.Width, (double)_thumbnailSize / img.Height));
                        int w = Math.Max(1, (int)(img.Width * scale));
                        int h = Math.Max(1, (int)(img.Height * scale));
                        using (Bitmap thumb = new Bitmap(w, h))
                        {
                            using (Graphics g = Graphics.FromImage(thumb))
                            {
                                g.DrawImage(img, 0, 0, w, h);
                            }
                            using (MemoryStream result = new MemoryStream())
                            {
                                thumb.Save(result, ImageFormat.Png);
                                return result.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file or unreadable image data, yields null and a
                // warning.
                aku.Warn(string.Format("GetThumbnail: no thumbnail for object {0}", objectId), e);
                return null;
            }
        }

        private static bool IsImageExtension(string ext)
        {
            if (string.IsNullOrEmpty(ext)) return false;
            switch (ext.ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                case "png":
                case "gif":
                case "bmp":
                case "tif":
                case "tiff":
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region Mail
        /// <summary>
        /// Header, body and attachment names of an archived e-mail (EML or MSG), or of a posted
        /// mail file, read by the viewer's mail reader.
        /// </summary>
        internal GetMailPreviewResponse GetMailPreview(int versionId, HttpFile mailFile)
        {
            int objectId = 0;
            string format;
            // objectId stays 0 for a posted mail file.
            string mailTempFile = LoadMail(versionId, mailFile, "GetMailPreview", out objectId, out format);
            try
            {
                MailProperties mail = ReadMail(mailTempFile, format, false);
                return new GetMailPreviewResponse()
                {
                    ObjectId = objectId,
                    VersionId = versionId,
                    MailFrom = mail.From,
                    MailTo = mail.To,
                    MailCc = mail.Cc,
                    MailBcc = mail.Bcc,
                    MailSubject = mail.Subject,
                    MailSendDate = mail.Date,
                    MailMessageId = mail.MessageId,
                    MailBodyIsHtml = mail.IsHTML,
                    MailBody = mail.Body,
                    MailAttachments = mail.AttachmentList ?? new List<string>(),
                    FileFormat = format
                };
            }
            finally
            {
                // The temp copy is removed even when reading fails.
                File.Delete(mailTempFile);
            }
        }

        /// <summary>
        /// Writes the named attachment of an archived e-mail to a temp file and returns its path,
        /// or null when the mail has no such attachment.
        /// </summary>
        internal string GetMailAttachment(int versionId, string attachmentName, HttpFile mailFile, out string mimeType, out string fileName)
        {
            int objectId;
            string format;
            mimeType = null;
            fileName = null;
            string mailTempFile = LoadMail(versionId, mailFile, "GetMailAttachment", out objectId, out format);
            try
            {
                MailFileReader reader = new MailFileReader(mailTempFile);
                // A header-only read is enough for the attachment names. The position in this list
                // is the index passed to the save calls.
                List<string> names = ReadMail(mailTempFile, format, true).AttachmentList ?? new List<string>();
                // Names match case-insensitively; with duplicate names the first one is used.
                int index = names.FindIndex(x => string.Equals(x, attachmentName, StringComparison.InvariantCultureIgnoreCase));
                if (index < 0)
                {
                    aku.WarnFormat("GetMailAttachment: attachment {0} not found in version {1}", attachmentName, versionId);
                    return null;
                }

                fileName = names[index];
                mimeType = clsHelper.GetContentTypeForFileExtension(Path.GetExtension(fileName).Trim('.'));
                // The caller owns the returned file, while the mail copy is deleted below.
                string tempFile = Path.GetTempFileName();
                if (format == "MSG")
                {
                    reader.SaveAttachmentFromMSG(index, tempFile);
                }
                else
                {
                    reader.SaveAttachmentFromEML(index, tempFile);
                }
                return tempFile;
            }
            finally
            {
                File.Delete(mailTempFile);
            }
        }

        private static MailProperties ReadMail(string mailTempFile, string format, bool headerOnly)
        {
            MailFileReader reader = new MailFileReader(mailTempFile);
            return format == "MSG" ? reader.GetMSGProperties(headerOnly) : reader.GetEMLProperties(headerOnly);
        }

        /// <summary>
        /// Copies the posted mail file or the file of the version to a temp file for the mail
        /// reader and returns its path; the caller deletes it.
        /// </summary>
        private string LoadMail(int versionId, HttpFile mailFile, string method, out int objectId, out string format)
        {
            objectId = 0;
            string tempFile = Path.GetTempFileName();
            try
            {
                // A posted file takes precedence over versionId; its format comes from its name,
                // so "mail.eml" gives "EML".
                if (mailFile != null)
                {
                    format = Path.GetExtension(mailFile.FileName ?? string.Empty).Trim('.').ToUpperInvariant();
                    CheckMailFormat(format, method);
                    using (FileStream fs = File.Create(tempFile))
                    {
                        mailFile.InputStream.CopyTo(fs);
                    }
                    return tempFile;
                }

                Versions ver = Session.Get<Versions>(versionId);
                if (ver == null)
                {
                    Throw<VersionNotFoundException>("GetMailPreviewResponse", null);
                }
                format = (ver.Fileextension ?? string.Empty).ToUpperInvariant();
                CheckMailFormat(format, method);

                objectId = ver.Object;
                string contentType, fileName;
                long len;
                // GetDocument checks the preview right and logs a ShowDocument event.
                using (Stream s = GetDocument(versionId, false, false, dvGetDocumentPurpose.Default, out contentType, out fileName, out len, null))
                using (FileStream fs = File.Create(tempFile))
                {
                    s.CopyTo(fs);
                }
                return tempFile;
            }
            catch (Exception)
            {
                // The temp file is removed on any failure, including a rejected format, and the
                // exception is rethrown.
                File.Delete(tempFile);
                throw;
            }
        }

        private void CheckMailFormat(string format, string method)
        {
            // Formats arrive upper-cased, so the extension's case does not matter.
            if (format != "EML" && format != "MSG")
            {
                Throw<InvalidDocumentFormatException>("GetMailPreviewResponse", null);
            }
        }
        #endregion

    }
}
