using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Data.Crypt;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.History;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.Documents
{
    /// <summary>
    /// Imports uploaded files as document versions of objects.
    /// </summary>
    internal class BusinessDocumentUpload : BusinessBase
    {
        internal BusinessDocumentUpload(BusinessContext context) : base(context)
        {
        }

        /// <summary>
        /// Stores the file as the file of the upload's preliminary version (AES encrypted where
        /// the registered system says so), makes it the object's latest version and logs it. The
        /// source file is left where it is.
        /// </summary>
        internal void ImportFile(string fileName, DocumentUploadCacheObject upload)
        {
            // The version must already exist; it is the preliminary record created by SetVersion
            // for this upload.
            Versions ver = Session.Get<Versions>(upload.VersionId);
            if (ver == null)
            {
                throw new ApplicationException(string.Format("ImportFile: version {0} not found", upload.VersionId));
            }
            Objects obj = Session.Get<Objects>(ver.Object);

            FileInfo fi = new FileInfo(fileName);
            // The hash is computed only when the upload does not already carry one.
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            if (string.IsNullOrEmpty(upload.FileHash))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    upload.FileHash = CryptoHelper.GetMD5HashFromStream(fs);
                }
            }

            string targetDir = Path.Combine(ver.Server, ver.Path);
            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }
            string targetFile = Path.Combine(targetDir, ver.Filename);
            // File.Copy without overwrite throws when the target exists, so any earlier file under
            // this name is removed first.
            if (File.Exists(targetFile))
            {
                File.Delete(targetFile);
            }

            if (ver.Crypttype == (int)Registeredsystems.dvFileCryptType.AES)
            {
                AesFileEncryption.AesEncryptFile(ver, fileName, targetFile);
            }
            else
            {
                File.Copy(fileName, targetFile);
            }

            // This is the plain size of the source file, not of the encrypted copy;
            // OpenVersionStream reports it as the length of AES streams.
            ver.Filesize = (int)fi.Length;
            ver.Filehash = upload.FileHash;
            ver.Versionstatus = (int)dvVersionStatus.Default;
            ver.Needsindexing = 1;
            Session.Update(ver);

            IList<Versions> versions = Session.CreateCriteria<Versions>()
                .Add(Restrictions.Eq("Object", obj.Objectid))
                .Add(Restrictions.Not(Restrictions.Eq("Versionstatus", (int)dvVersionStatus.Preliminary)))
                .List<Versions>();
            // Added when the query does not return it, so the imported version always counts
            // toward the object's latest version.
            if (!versions.Any(x => x.Versionid == ver.Versionid)) versions.Add(ver);
            BusinessVersions.UpdateObjectFromVersions(obj, versions);

            obj.Dateedited = DateTime.Now;
            obj.Useredited = ActiveUserSession.User;
            obj.Editedusername = ActiveUserSession.Userloginname;
            if (upload.CheckIn)
            {
                // Only the CheckedOut bit is cleared; other status flags stay.
                obj.Status &= ~(int)dvObjectStatus.CheckedOut;
                obj.Checkoutuser = null;
                obj.Checkoutlocation = null;
            }
            Session.Update(obj);

            // The creation event is logged first; a check-in adds a second event.
            EventLogger.LogEvent(Session, obj, ver.Versionid, null, ver.Versioncomment, ActiveUserSession,
                upload.IsFirstVersion ? dvEvent.CreateNewDocument : dvEvent.CreateNewVersion);
            if (upload.CheckIn)
            {
                EventLogger.LogEvent(Session, obj, ver.Versionid, null, ver.Versioncomment, ActiveUserSession, dvEvent.CheckInDocument);
            }

            upload.ResultObject = StaticObjects.AutoMapperInstance.Map<Objects, dtoObjects>(obj);
            upload.ResultVersion = StaticObjects.AutoMapperInstance.Map<Versions, dtoVersions>(ver);

            aku.InfoFormat("DocumentUpload: Stored version {0} of object {1} ({2} bytes)", ver.Versionid, obj.Objectid, ver.Filesize);
        }
    }
}
