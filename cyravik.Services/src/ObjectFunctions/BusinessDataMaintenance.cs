/*
 * Maintains business objects in bulk for one user session: it merges objects of chosen types that
 * share the same update key values into the lowest-ID object, and it changes type, system
 * reference or field values of many objects at once. Both entry points first gather object types
 * or object IDs in a short read, then work through them in separate units of work, one page or one
 * object at a time. The session given to the constructor is shared and altered: its execution
 * context is set once, and BatchChangeObjects swaps its system reference while it runs. The
 * private converters turn one field value into another field type for the batch changer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Data.Crypt;
using cyravik.Data.Dal;
using cyravik.Licensing;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.History;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.ObjectFunctions
{
    /// <summary>
    /// Holds the user session and the logger that both batch entry points share. An instance
    /// belongs to one session. The logger field can be replaced per request, and a replacement
    /// stays in place for every later call on the same instance.
    /// </summary>
    internal class BusinessDataMaintenance
    {
        #region Fields and properties

        /// <summary>
        /// Default logger. CleanDuplicates and BatchChangeObjects replace it when the request names
        /// its own logger, and the replacement is kept for any later call on this instance.
        /// </summary>
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Session whose user, login name and system reference feed the queries, audit fields and
        /// events below. The constructor changes its execution context, and BatchChangeObjects
        /// changes its system reference for as long as the operations run.
        /// </summary>
        private Usersessions _activeUserSession = null;
        /// <summary>
        /// Page size for CleanDuplicates. Objects of a type are read in pages of at most this many
        /// rows, each page in its own unit of work. For example, 1,234 objects give pages of 500,
        /// 500 and 234.
        /// </summary>
        private const int _BATCH_SIZE = 500;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="activeUserSession"></param>
        internal BusinessDataMaintenance(Usersessions activeUserSession)
        {
            _activeUserSession = activeUserSession;
            // The execution context is set on the passed session object itself, so any other code
            // holding the same session sees the import context from now on.
            _activeUserSession.CurrentExecutionContext = ExecutionContext.DvImportContext;
        }

        #endregion
        
        #region Business object data maintenance functions
        
        /// <summary>
        /// Merges objects of the requested types that share the same update key field values. The
        /// object heading each duplicate group survives. Every other member of the group has its
        /// sub objects, versions and relations moved to the survivor and is flagged deleted with
        /// reason Duplicate. In simulation mode the duplicates are only logged and counted, with no
        /// changes made. The method returns without logging when the request or its type ID list is
        /// null.
        /// </summary>
        internal void CleanDuplicates(LocalAdmin_CleanDuplicates request)
        {
            if (request == null || request.ObjectTypeIds == null) return;
            // The custom logger is taken before the first log line, so all output of this run goes
            // to it.
            if (!string.IsNullOrEmpty(request.LoggerName)) _log = log4net.LogManager.GetLogger(request.LoggerName);

            string simText = (request.Simulation) ? "SIMULATION / " : "";
            _log.InfoFormat("*** {0}Starting CleanDuplicates for object type IDs {1}",
                simText,
                string.Join(", ", request.ObjectTypeIds));

            int processedDuplicatesCount = 0;

            // Object types are looked up and mapped to DTOs in a first read-only unit of work, so
            // the loop below works on detached data. Requested IDs that match no object type are
            // dropped without a message.
            List<dtoObjecttypes> dtoOtList = null;
            var unitOfWork = new UnitOfWork();
            UnitOfWorkHelpers.Run(unitOfWork, session =>
            {
                var bc = new BusinessConnector(session, _activeUserSession);
                var ots = bc.ObjectTypes.GetObjectTypes();

                var otList = ots.Where(x => request.ObjectTypeIds.Contains(x.Objecttypeid)).ToList();
                dtoOtList = StaticObjects.AutoMapperInstance.Map<List<Objecttypes>, List<dtoObjecttypes>>(otList);
            }, IsolationLevel.ReadUncommitted);

            // Each object type is handled in full, through counting, paging and merging, before
            // the next type starts. processedObjectIds is kept per type.
            foreach (var dtoOt in dtoOtList)
            {
                int objCount = 0;
                var processedObjectIds = new List<int>();
                string objTypeText = string.Empty;
                bool isDocumentType = false;
                // The type letter only picks a label for the log lines and decides whether the
                // type counts as a document type in the version statistics. An unknown letter
                // gives an empty label.
                switch (dtoOt.Typeidentifier.ToUpper())
                {
                    case "D": objTypeText = "document "; isDocumentType = true; break;
                    case "L": objTypeText = "list "; break;
                    case "W": objTypeText = "workspace "; break;
                    case "E": objTypeText = "external "; break;
                    case "C": objTypeText = "container "; break;
                    case "U": objTypeText = "user "; break;
                    default: objTypeText = string.Empty; break;
                }

                // Without key fields there is nothing to compare, so the type is skipped with an
                // info message instead of an error.
                if (string.IsNullOrEmpty(dtoOt.Updatekeyfields))
                {
                    _log.InfoFormat("Object type {0} (ID: {1}) has no key fields.",
                        dtoOt.Name, dtoOt.Objecttypeid);
                    continue;
                }

                // Spaces are stripped, the text is upper-cased and then split on commas and
                // semicolons. For example, "Name; DocNo,Ref" becomes NAME, DOCNO and REF.
                List<string> keyFields = dtoOt.Updatekeyfields.Replace(" ", "").ToUpper().Split(new char[] { ',', ';' }).ToList();

                _log.InfoFormat("{0}Starting process for object type {1} (ID: {2})",
                    simText,
                    dtoOt.Name, dtoOt.Objecttypeid);

                UnitOfWorkHelpers.Run(unitOfWork, session =>
                {
                    // The total is counted once, with the same filters as the page query, and this
                    // number alone bounds the paging loop below.
                    objCount = session.CreateCriteria(typeof(Objects))
                        .Add(Restrictions.Eq("Objecttype", dtoOt.Objecttypeid))
                        .Add(Restrictions.Eq("Systemreference", _activeUserSession.Systemreference))
                        .Add(Restrictions.Le("Deleteflag", 2))
                        .SetProjection(Projections.Count("Objectid"))
                        .UniqueResult<int>();
                }, IsolationLevel.ReadUncommitted);

                _log.InfoFormat("Found {0} objects of type {1}", objCount, dtoOt.Name);

                if (objCount > 0)
                {
                    int processedCount = 0;
                    // Paging advances by processedCount, which grows by one for every row read,
                    // including rows skipped as already processed. With objCount 1,200 the pages
                    // start at offsets 0, 500 and 1,000.
                    while (processedCount < objCount)
                    {
                        UnitOfWorkHelpers.Run(unitOfWork, session =>
                        {
                            var bc = new BusinessConnector(session, _activeUserSession);
                            // The object type entity is fetched inside this page's unit of work.
                            // The DTO only supplies its ID, while the query builder and the
                            // location check below use the entity.
                            var ot = bc.ObjectTypes.GetObjectType(dtoOt.Objecttypeid);

                            // The page query uses the same filters as the count and sorts by
                            // ascending Objectid. Within this pass, a lower-ID object is therefore
                            // always read before any higher-ID object.
                            var criteria = session.CreateCriteria(typeof(Objects))
                                .Add(Restrictions.Eq("Objecttype", dtoOt.Objecttypeid))
                                .Add(Restrictions.Eq("Systemreference", _activeUserSession.Systemreference))
                                .Add(Restrictions.Le("Deleteflag", 2))
                                .AddOrder(Order.Asc("Objectid"))
                                .SetFirstResult(processedCount)
                                .SetMaxResults(Math.Min(_BATCH_SIZE, objCount - processedCount));

                            IList<Objects> objs = criteria.List<Objects>();

                            foreach (var o in objs)
                            {
                                processedCount++;
                                // processedObjectIds holds the objects already examined and the
                                // duplicates already merged. A duplicate that shows up later in
                                // the paging is therefore not treated as the head of a new group,
                                // although processedCount still advances for it.
                                if (processedObjectIds.Contains(o.Objectid))
                                {
                                    continue;
                                }
                                else
                                {
                                    processedObjectIds.Add(o.Objectid);
                                    // Full access rights are set on the entity before its key
                                    // field values are read and used for the search.
                                    o.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;
                                    // Example: key fields NAME and DOCNO with values Invoice and
                                    // 42 give a dictionary of two entries and the log text
                                    // "NAME=Invoice, DOCNO=42".
                                    Dictionary<string, string> keyFieldsForObjDict = bc.Browsing.GetKeyFieldsDictionaryForObject(o, keyFields);
                                    string keyFieldsForObj = string.Join(", ", keyFieldsForObjDict.Select(x => string.Format("{0}={1}", x.Key, x.Value)));
                                    // A fresh query builder is created for each object and gets
                                    // one constraint row per key field. Each value is wrapped in
                                    // double quotes before it is added, so 42 becomes "42".
                                    clsQueryBuilder qb = bc.QueryBuilder(ot, null, BatchImportWorker.ImportOperationMode.XmlTemplate);
                                    foreach (var key in keyFieldsForObjDict.Keys)
                                    {
                                        string quotedValue = string.Format("\"{0}\"", keyFieldsForObjDict[key]);
                                        qb.AddConstraintRow(key, quotedValue);
                                    }
                                    // Unless the type disables the location check, the search is
                                    // also limited to the same place. Documents get a SUBELEMENTOF
                                    // constraint, but only when their parent is above zero. All
                                    // other types get a PARENTOBJECT constraint, which is added
                                    // even when the parent is zero.
                                    if (!(ot.Updateloctype.HasValue && ot.Updateloctype.Value == (int)cyravik.Contract.Common.VdkUpdateLocationOptions.NoLocationCheck))
                                    {
                                        // this sets the query below to not allow duplicates on different workspaces, but only if update location setting isn't disabled:
                                        if (ot.Typeidentifier.Equals("D", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            if (o.Parentobject > 0) qb.AddConstraintRow("OBJ.SUBELEMENTOF", o.Parentobject.ToString());
                                        }
                                        else
                                        {
                                            qb.AddConstraintRow("OBJ.PARENTOBJECT", o.Parentobject.ToString());
                                        }
                                    }
                                    // The result should contain the current object itself plus any
                                    // other objects with the same key values. An empty result
                                    // means the object was not found through its own keys, and
                                    // this case is logged in the else branch below.
                                    IList<Objects> duplicates = qb.RunQueryForDuplicates();
                                    if (duplicates.Count > 0)
                                    {
                                        // Merging happens only when the current object heads the
                                        // result list. Otherwise an error is logged and nothing in
                                        // that group is merged from this object.
                                        if (duplicates[0].Objectid != o.Objectid)
                                        {
                                            _log.ErrorFormat("Something went wrong: First result of duplicate search for object {0} (ID: {1}) with key fields {2} does not have the lowest object ID",
                                                o.Name, o.Objectid, keyFieldsForObj);
                                        } else
                                        {
                                            // A single hit is the object itself, so only counts
                                            // above one mean there are duplicates. For example, 3
                                            // results log "Found 2 duplicates".
                                            if (duplicates.Count > 1)
                                            {
                                                _log.InfoFormat("Found {0} duplicate{1} of {2}object '{3}' (ID: {4}) with key fields {5}",
                                                    duplicates.Count - 1, duplicates.Count - 1 > 1 ? "s" : "",
                                                    objTypeText, duplicates[0].Name, duplicates[0].Objectid,
                                                    keyFieldsForObj);
                                                var oFirst = duplicates[0];
                                                // allVersions starts with the survivor's own
                                                // versions and collects every version moved to it
                                                // from any duplicate of this group. The totals
                                                // written to oFirst after each duplicate are
                                                // therefore cumulative for the group.
                                                var allVersions = new List<Versions>();
                                                allVersions.AddRange(oFirst.Versions);
                                                for (int i = 1; i < duplicates.Count; i++)
                                                {
                                                    var oDup = duplicates[i];
                                                    // Each duplicate ID is marked as processed, in
                                                    // simulation too, so that later paging never starts
                                                    // a new group from it. processedDuplicatesCount
                                                    // feeds the final summary.
                                                    processedObjectIds.Add(oDup.Objectid);
                                                    processedDuplicatesCount++;
                                                    if (request.Simulation)
                                                    {
                                                        _log.InfoFormat("Duplicate: '{0}' (ID: {1})", oDup.Name, oDup.Objectid);
                                                    }
                                                    else
                                                    {
                                                        _log.InfoFormat("Processing duplicate '{0}' (ID: {1})", oDup.Name, oDup.Objectid);

                                                        // Relocating sub objects:
                                                        var rq = session.CreateQuery("UPDATE Objects o SET o.Updateabspath=1, o.Parentobject=:firstObjectId WHERE o.Parentobject=:duplicateObjectId")
                                                            .SetInt32("firstObjectId", oFirst.Objectid)
                                                            .SetInt32("duplicateObjectId", oDup.Objectid);
                                                        // Direct children of the duplicate are re-parented
                                                        // to the survivor in one HQL bulk update and flagged
                                                        // with Updateabspath = 1. A bulk update acts in the
                                                        // database and does not change entities already
                                                        // loaded in the session.
                                                        int relocSubObjs = rq.ExecuteUpdate();
                                                        if (relocSubObjs > 0)
                                                        {
                                                            _log.InfoFormat("Relocated {0} sub objects from duplicate {1} to {2}",
                                                                relocSubObjs, oDup.Objectid, oFirst.Objectid);
                                                        }

                                                        // MIGHT BE ADVANTAGEOUS IF ONLY NON-DELETED SUB OBJECTS WOULD HAVE BEEN RELOCATED... BUT THIS HERE WON'T DO ANYTHING IF OBJECTS HAVE BEEN RELOCATED ABOVE
                                                        var pq = session.CreateQuery("UPDATE Objects o SET o.Updateabspath=1 WHERE o.Abspath LIKE :ap")
                                                            .SetString("ap", string.Format("{0}{1}.%", oDup.Abspath, oDup.Objectid));
                                                        // Descendants at any depth are matched by path
                                                        // prefix. For a duplicate with Abspath "1.5." and ID
                                                        // 12 the pattern is "1.5.12.%". Every match is
                                                        // flagged with Updateabspath = 1.
                                                        int changedAbspaths = pq.ExecuteUpdate();
                                                        if (changedAbspaths > 0)
                                                        {
                                                            _log.InfoFormat("Marked {0} sub objects from duplicate {1} for maintenance tasks",
                                                                changedAbspaths, oDup.Objectid);
                                                        }

                                                        // Versions move one by one according to Crypttype.
                                                        // Type 0 only changes the owning object, type 1 also
                                                        // re-encrypts the files, and any other value leaves
                                                        // the version on the duplicate.
                                                        IList<Versions> versions = oDup.Versions;
                                                        int versionCount = 0;

                                                        foreach (var v in versions)
                                                        {
                                                            switch (v.Crypttype)
                                                            {
                                                                // Unencrypted version: the owner is switched to the
                                                                // survivor and the duplicate's version counter is
                                                                // lowered. The version then joins allVersions for
                                                                // the summary rebuilt below.
                                                                case 0:
                                                                    v.Object = oFirst.Objectid;
                                                                    oDup.Versioncount--;
                                                                    session.Update(v);
                                                                    allVersions.Add(v);
                                                                    versionCount++;
                                                                    _log.InfoFormat("Relocated version ID {0} from object {1} to new object {2}", v.Versionid, v.Object, oFirst.Objectid);
                                                                    break;
                                                                case 1:
                                                                    // Encrypted version: each existing file is first
                                                                    // decrypted into its own temp file. These are the
                                                                    // original, plus the preview and fulltext when they
                                                                    // are named. Only then is the version re-pointed,
                                                                    // after which each temp file is encrypted again onto
                                                                    // its original path.
                                                                    _log.InfoFormat("Relocating encrypted version ID {0} from object {1} to new object {2}", v.Versionid, v.Object, oFirst.Objectid);
                                                                    // All files of a version sit in one folder, built
                                                                    // from the version's Server and Path.
                                                                    string basePath = Path.Combine(v.Server, v.Path);
                                                                    // Path.GetTempFileName creates each temp file at
                                                                    // once, empty, which is why the finally block
                                                                    // deletes all three whether or not they were filled.
                                                                    string decryptedOriginal = System.IO.Path.GetTempFileName();
                                                                    string encryptedOriginalPath = null;
                                                                    string decryptedPreview = System.IO.Path.GetTempFileName();
                                                                    string encryptedPreviewPath = null;
                                                                    string decryptedFulltext = System.IO.Path.GetTempFileName();
                                                                    string encryptedFulltextPath = null;
                                                                    try
                                                                    {
                                                                        encryptedOriginalPath = Path.Combine(basePath, v.Filename);
                                                                        // A missing original marks the version with
                                                                        // NEEDSINDEXING.Error, logs it and moves to the next
                                                                        // version, leaving this one on the duplicate. The
                                                                        // continue inside the try still runs the finally
                                                                        // cleanup.
                                                                        if (File.Exists(encryptedOriginalPath))
                                                                        {
                                                                            using (Stream istrm = AesFileEncryption.GetAesDecryptStream(v, encryptedOriginalPath))
                                                                            using (FileStream ostrm = new FileStream(decryptedOriginal, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                                                            {
                                                                                // The decrypted content is copied with a 32 KB
                                                                                // buffer into the temp file.
                                                                                istrm.CopyTo(ostrm, 32768);
                                                                                ostrm.Close();
                                                                                istrm.Close();
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            v.Needsindexing = (int)NEEDSINDEXING.Error;
                                                                            session.Update(v);
                                                                            _log.ErrorFormat("File for version ID {0} / object ID {1} not found: {2}",
                                                                                v.Versionid, v.Object, encryptedOriginalPath);
                                                                            continue;
                                                                        }
                                                                        // Preview and fulltext are optional, and an empty
                                                                        // file name skips them. A named file that is missing
                                                                        // aborts this version in the same way as a missing
                                                                        // original.
                                                                        if (!string.IsNullOrEmpty(v.Previewfilename))
                                                                        {
                                                                            encryptedPreviewPath = Path.Combine(basePath, v.Previewfilename);
                                                                            if (File.Exists(encryptedPreviewPath))
                                                                            {
                                                                                using (Stream istrm = AesFileEncryption.GetAesDecryptStream(v, encryptedPreviewPath))
                                                                                using (FileStream ostrm = new FileStream(decryptedPreview, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                                                                {
                                                                                    istrm.CopyTo(ostrm, 32768);
                                                                                    ostrm.Close();
                                                                                    istrm.Close();
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                v.Needsindexing = (int)NEEDSINDEXING.Error;
                                                                                session.Update(v);
                                                                                _log.ErrorFormat("Preview file for version ID {0} / object ID {1} not found: {2}",
                                                                                    v.Versionid, v.Object, encryptedPreviewPath);
                                                                                continue;
                                                                            }
                                                                        }
                                                                        if (!string.IsNullOrEmpty(v.Fulltextfilename))
                                                                        {
                                                                            encryptedFulltextPath = Path.Combine(basePath, v.Fulltextfilename);
                                                                            if (File.Exists(encryptedFulltextPath))
                                                                            {
                                                                                using (Stream istrm = AesFileEncryption.GetAesDecryptStream(v, encryptedFulltextPath))
                                                                                using (FileStream ostrm = new FileStream(decryptedFulltext, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                                                                {
                                                                                    istrm.CopyTo(ostrm, 32768);
                                                                                    ostrm.Close();
                                                                                    istrm.Close();
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                v.Needsindexing = (int)NEEDSINDEXING.Error;
                                                                                session.Update(v);
                                                                                _log.ErrorFormat("Fulltext file for version ID {0} / object ID {1} not found: {2}",
                                                                                    v.Versionid, v.Object, encryptedFulltextPath);
                                                                                continue;
                                                                            }
                                                                        }
                                                                        if (!File.Exists(decryptedOriginal))
                                                                        {
                                                                            _log.ErrorFormat("Unencrypted original for version ID {0} / object ID {1} not found. Skipping record.", v.Versionid, v.Object);
                                                                            continue;
                                                                        }
                                                                        // The version is re-pointed only after every named
                                                                        // file has been decrypted, so a missing file above
                                                                        // leaves its owner unchanged.
                                                                        v.Object = oFirst.Objectid;
                                                                        oDup.Versioncount--;
                                                                        session.Update(v);
                                                                        allVersions.Add(v);
                                                                        versionCount++;

                                                                        // The original is encrypted again with the version
                                                                        // as it stands now, owned by the survivor, and
                                                                        // overwrites the file at the same path.
                                                                        AesFileEncryption.AesEncryptFile(v, decryptedOriginal, encryptedOriginalPath);
                                                                        // For preview and fulltext, a missing temp file logs
                                                                        // an error and skips only the remaining
                                                                        // re-encryption steps. By this point the version has
                                                                        // already been re-pointed and counted.
                                                                        if (!string.IsNullOrEmpty(v.Previewfilename))
                                                                        {
                                                                            if (!File.Exists(decryptedPreview))
                                                                            {
                                                                                _log.ErrorFormat("Unencrypted preview for version ID {0} / object ID {1} not found. Skipping record.", v.Versionid, v.Object);
                                                                                continue;
                                                                            }
                                                                            AesFileEncryption.AesEncryptFile(v, decryptedPreview, encryptedPreviewPath);
                                                                        }
                                                                        if (!string.IsNullOrEmpty(v.Fulltextfilename))
                                                                        {
                                                                            if (!File.Exists(decryptedFulltext))
                                                                            {
                                                                                _log.ErrorFormat("Unencrypted fulltext for version ID {0} / object ID {1} not found. Skipping record.", v.Versionid, v.Object);
                                                                                continue;
                                                                            }
                                                                            AesFileEncryption.AesEncryptFile(v, decryptedFulltext, encryptedFulltextPath);
                                                                        }
                                                                    }
                                                                    finally
                                                                    {
                                                                        // Temp files are removed on every path out of the
                                                                        // try, including continue and exceptions.
                                                                        if (File.Exists(decryptedOriginal)) File.Delete(decryptedOriginal);
                                                                        if (File.Exists(decryptedPreview)) File.Delete(decryptedPreview);
                                                                        if (File.Exists(decryptedFulltext)) File.Delete(decryptedFulltext);
                                                                    }
                                                                    break;
                                                            }
                                                        }
                                                        // just for statistics:
                                                        if (versionCount > 0)
                                                        {
                                                            // Moving versions is expected for document types. A
                                                            // non-document type that had versions gets a
                                                            // warning, and so does a document duplicate with
                                                            // nothing moved.
                                                            if (isDocumentType)
                                                            {
                                                                _log.InfoFormat("Relocated {0} document versions to new object ID {1} from original object {2}",
                                                                    versionCount, oFirst.Objectid, oDup.Objectid);
                                                            }
                                                            else
                                                            {
                                                                _log.WarnFormat("Relocated {0} document versions to new object ID {1} from original object {2} for NON-DOCUMENT type!",
                                                                    versionCount, oFirst.Objectid, oDup.Objectid);
                                                            }
                                                        } 
                                                        else
                                                        {
                                                            if (isDocumentType)
                                                            {
                                                                _log.WarnFormat("No document versions found to relocate for object ID {0}", oDup.Objectid);
                                                            }
                                                        }
                                                        // The survivor's version summary is rebuilt from
                                                        // allVersions: the count, the latest version by
                                                        // highest Versionid with its extension, size and
                                                        // hash, and the highest-ID approved version.
                                                        // Example: own versions 10 and 11 plus moved version
                                                        // 15 give Versioncount 3 and Latestversion 15. If
                                                        // only 11 is approved, Approvedversion becomes 11.
                                                        if (allVersions.Count > 0)
                                                        {
                                                            oFirst.Versioncount = allVersions.Count;
                                                            var latest = allVersions.OrderBy(v2 => v2.Versionid).Last();
                                                            oFirst.Latestversion = latest.Versionid;
                                                            oFirst.Fileextension = latest.Fileextension;
                                                            oFirst.Filesize = latest.Filesize;
                                                            oFirst.Filehash = latest.Filehash;
                                                            var approved = allVersions.OrderBy(v2 => v2.Versionid).Where(v2 => v2.Versionstatus == (int)cyravik.Contract.Common.dvVersionStatus.Approved).LastOrDefault();
                                                            if (approved != null)
                                                            {
                                                                oFirst.Approvedversion = approved.Versionid;
                                                            }
                                                            // When no approved version exists, the previous
                                                            // Approvedversion is kept. Updateabspath = 1 flags
                                                            // the survivor itself as well.
                                                            oFirst.Updateabspath = 1;
                                                            session.Update(oFirst);
                                                        }
                                                        // All relations touching either object are loaded
                                                        // once, before any change. The checks below
                                                        // therefore compare against the state from before
                                                        // this duplicate was merged.
                                                        var cb = session.CreateCriteria(typeof(Objectrelations))
                                                            .Add(Restrictions.Disjunction()
                                                                .Add(Restrictions.Eq("Sourceobject", oFirst))
                                                                .Add(Restrictions.Eq("Relatedobject", oFirst))
                                                                .Add(Restrictions.Eq("Sourceobject", oDup))
                                                                .Add(Restrictions.Eq("Relatedobject", oDup)));
                                                        var relations = cb.List<Objectrelations>();
                                                        // relation of oDup as source to another object that oFirst is not related to...
                                                        foreach (var oRel in relations.Where(x => x.Sourceobject == oDup))
                                                        {
                                                            // If the survivor already has a relation to the same
                                                            // target, the duplicate's relation would become a
                                                            // second copy and is deleted; otherwise it is
                                                            // re-pointed to the survivor. Example: dup→X
                                                            // together with first→X deletes dup→X, while dup→Y
                                                            // on its own becomes first→Y.
                                                            if (relations.Where(x => x.Sourceobject == oFirst && x.Relatedobject == oRel.Relatedobject).Count() == 0)
                                                            {
                                                                var rq1 = session.CreateQuery("UPDATE Objectrelations SET Sourceobject=:oFirst WHERE Sourceobject=:oDup AND Relatedobject=:oRel")
                                                                    .SetParameter<Objects>("oFirst", oFirst)
                                                                    .SetParameter<Objects>("oDup", oDup)
                                                                    .SetParameter<Objects>("oRel", oRel.Relatedobject);
                                                                rq1.ExecuteUpdate();
                                                            }
                                                            else
                                                            {
                                                                var rq1 = session.CreateQuery("DELETE FROM Objectrelations WHERE Sourceobject=:oDup AND Relatedobject=:oRel")
                                                                    .SetParameter<Objects>("oDup", oDup)
                                                                    .SetParameter<Objects>("oRel", oRel.Relatedobject);
                                                                rq1.ExecuteUpdate();
                                                            }
                                                        }
                                                        // Relations where the duplicate is the target follow
                                                        // the same rule. S→dup is deleted when S→first
                                                        // exists, and otherwise becomes S→first.
                                                        foreach (var oRel in relations.Where(x => x.Relatedobject == oDup))
                                                        {
                                                            if (relations.Where(x => x.Relatedobject == oFirst && x.Sourceobject == oRel.Sourceobject).Count() == 0)
                                                            {
                                                                var rq1 = session.CreateQuery("UPDATE Objectrelations SET Relatedobject=:oFirst WHERE Relatedobject=:oDup AND Sourceobject=:oRel")
                                                                    .SetParameter<Objects>("oFirst", oFirst)
                                                                    .SetParameter<Objects>("oDup", oDup)
                                                                    .SetParameter<Objects>("oRel", oRel.Sourceobject);
                                                                rq1.ExecuteUpdate();
                                                            }
                                                            else
                                                            {
                                                                var rq1 = session.CreateQuery("DELETE FROM Objectrelations WHERE Relatedobject=:oDup AND Sourceobject=:oRel")
                                                                    .SetParameter<Objects>("oDup", oDup)
                                                                    .SetParameter<Objects>("oRel", oRel.Sourceobject);
                                                                rq1.ExecuteUpdate();
                                                            }
                                                        }
                                                        // The duplicate is soft-deleted: the flag, who set
                                                        // it and when, and reason Duplicate are recorded.
                                                        // The edit audit fields are stamped with the
                                                        // session's user and login name.
                                                        oDup.Deleteflag = (int)cyravik.Services.Common.dvDeleteFlag.DeletedSimpleFlag;
                                                        oDup.Deleteflagsetby = _activeUserSession.User;
                                                        oDup.Deleteflagsetdate = DateTime.Now;
                                                        oDup.Deletereason = (int)cyravik.Contract.Common.dvDeleteReason.Duplicate;
                                                        oDup.Dateedited = DateTime.Now;
                                                        oDup.Useredited = _activeUserSession.User;
                                                        oDup.Editedusername = _activeUserSession.Userloginname;
                                                        session.Update(oDup);

                                                        // One localized comment naming both objects is
                                                        // written into two events. The removal event on the
                                                        // duplicate carries a metadata dump taken after the
                                                        // flagging. The providing-record event on the
                                                        // survivor carries none.
                                                        LocalizedServerMessage logComment = LocalizedMessageHelper.GetMessage(_activeUserSession, "CleanDuplicates", "CleanDuplicates_DuplicateComment", new object[] {
                                                            oDup.Name, oDup.Objectid, oFirst.Name, oFirst.Objectid
                                                        });
                                                        var ev = dvEvent.BatchObjectAutomatedDuplicateRemoval;
                                                        string metadata = bc.Browsing.GetObjectMetadataDump(oDup);
                                                        EventLogger.LogEvent(session, oDup, 0, metadata, logComment.LocalizedMessage, _activeUserSession, ev);
                                                        ev = dvEvent.BatchObjectAutomatedDuplicateRemovalProvidingRecord;
                                                        EventLogger.LogEvent(session, oFirst, 0, null, logComment.LocalizedMessage, _activeUserSession, ev);
                                                    }
                                                }
                                            }
                                        }
                                    } else
                                    {
                                        // Reached only when the duplicate search returned no rows
                                        // at all, not even the object itself.
                                        _log.ErrorFormat("Error retrieving duplicates for object {0} (ID: {1}) with key fields {2}",
                                            o.Name, o.Objectid, keyFieldsForObj);
                                    }
                                }
                            }
                        }, IsolationLevel.ReadUncommitted);
                    }
                }
            }

            _log.InfoFormat("*** CleanDuplicates finished for object type IDs {0}",
                string.Join(", ", request.ObjectTypeIds));
            // The count line is written only when duplicates were found. It reads "Found" in
            // simulation and "Processed" otherwise.
            if (processedDuplicatesCount > 0)
            {
                string actionText = (request.Simulation) ? "Found" : "Processed";
                _log.InfoFormat("{0} {1} duplicates.",
                    actionText, processedDuplicatesCount);
            }
        }

        /// <summary>
        /// Applies a list of change operations. Each operation takes the objects of one source type
        /// and system, or an explicit ID list or a subtree. It can change their type, move them to
        /// another system, and copy field values between fields with type conversion. A validation
        /// pass checks every operation first and stops the whole request if any check fails. After
        /// that, each object is changed and saved in its own unit of work, so an error on one
        /// object is logged and counted without stopping the others.
        /// </summary>
        internal void BatchChangeObjects(LocalAdmin_BatchObjectChanger request)
        {
            // A null or empty operation list ends the call with a warning before anything is read.
            if (request.BatchObjectChangeOperations == null || request.BatchObjectChangeOperations.Count == 0)
            {
                _log.Warn("LocalAdmin_BatchObjectChanger: No batch change operations submitted!");
                return;
            }
            // passedTests gathers the outcome of every check. All problems in all operations are
            // logged in one pass before the request is rejected.
            bool passedTests = true;
            var unitOfWork = new UnitOfWork();
            UnitOfWorkHelpers.Run(unitOfWork, session =>
            {
                var bc = new BusinessConnector(session, _activeUserSession);
                foreach (var cOp in request.BatchObjectChangeOperations)
                {
                    /* OBJECT TYPE CHECKS */
                    if (!bc.ObjectTypes.ObjectTypesDictionary.ContainsKey(cOp.SourceObjectTypeId))
                    {
                        _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Source object type ID {0} not found!", cOp.SourceObjectTypeId);
                        passedTests = false;
                    }
                    var sourceOt = bc.ObjectTypes.GetObjectType(cOp.SourceObjectTypeId);
                    bool sourceOtIsDocument = sourceOt.Typeidentifier.Equals("D", StringComparison.CurrentCultureIgnoreCase);

                    // A destination type of 0 means the type is kept. The default is written back
                    // into the request, and the processing phase below depends on that.
                    if (cOp.DestinationObjectTypeId == 0) cOp.DestinationObjectTypeId = cOp.SourceObjectTypeId;
                    if (!bc.ObjectTypes.ObjectTypesDictionary.ContainsKey(cOp.DestinationObjectTypeId))
                    {
                        _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Destination object type ID {0} not found!", cOp.DestinationObjectTypeId);
                        passedTests = false;
                    }
                    var destinationOt = bc.ObjectTypes.GetObjectType(cOp.DestinationObjectTypeId);
                    bool destinationOtIsDocument = destinationOt.Typeidentifier.Equals("D", StringComparison.CurrentCultureIgnoreCase);

                    // Any operation that would switch between a document and a non-document type
                    // fails validation for the whole request.
                    if (sourceOtIsDocument != destinationOtIsDocument)
                    {
                        // we cannot process this stuff anyway!
                        _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Change from object type ID {0} to ID {1}: Cannot change from non-document to document type and vice versa!",
                            sourceOt.Objecttypeid, destinationOt.Objecttypeid);
                        passedTests = false;
                    }

                    /* SYSTEM REFERENCE CHECKS */
                    if (cOp.SourceSystemReferenceId > 0)
                    {
                        if (!bc.RegisteredSystemsManagement.RegisteredSystemsList.ContainsKey(cOp.SourceSystemReferenceId))
                        {
                            _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Source system reference ID {0} not found!", cOp.SourceSystemReferenceId);
                            passedTests = false;
                        }
                        // Sessions outside the global admin system may only address their own
                        // system. For example, a session on system 3 asking for source system 4
                        // fails validation.
                        if (_activeUserSession.Systemreference != (int)SystemReferences.GlobalAdmin)
                        {
                            // only global admin users can see and update other registered systems
                            if (cOp.SourceSystemReferenceId != _activeUserSession.Systemreference)
                            {
                                _log.Error("LocalAdmin_BatchObjectChanger: Changing objects for other systems is only allowed for global admin users!");
                                passedTests = false;
                            }
                        }
                    }

                    // A destination system of 0 means the objects stay on the source system. Like
                    // the type default, this is stored in the request. Registration and permission
                    // are checked only when the destination differs from the source.
                    if (cOp.DestinationSystemReferenceId == 0) cOp.DestinationSystemReferenceId = cOp.SourceSystemReferenceId;
                    if (cOp.DestinationSystemReferenceId != cOp.SourceSystemReferenceId)
                    {
                        // only check registered systems if systems are different
                        if (!bc.RegisteredSystemsManagement.RegisteredSystemsList.ContainsKey(cOp.DestinationSystemReferenceId))
                        {
                            _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Destination system reference ID {0} not found!", cOp.DestinationSystemReferenceId);
                            passedTests = false;
                        }
                        if (_activeUserSession.Systemreference != (int)SystemReferences.GlobalAdmin)
                        {
                            // only global admin users can see and update other registered systems
                            if (cOp.DestinationSystemReferenceId != _activeUserSession.Systemreference)
                            {
                                _log.Error("LocalAdmin_BatchObjectChanger: Moving objects to other systems is only allowed for global admin users!");
                                passedTests = false;
                            }
                        }
                    }

                    /* OBJECT TYPE FIELD CHANGE CHECKS */
                    if (cOp.ObjectTypeDefinitionChangeOperations != null && cOp.ObjectTypeDefinitionChangeOperations.Count > 0)
                    {
                        foreach (var fieldChangeOp in cOp.ObjectTypeDefinitionChangeOperations)
                        {
                            // Negative definition IDs stand for standard fields and are cast to
                            // dvStandardField. Non-negative IDs are looked up as user defined
                            // fields, which must belong to the source type.
                            if (fieldChangeOp.SourceObjectTypeDefinitionId < 0)
                            {
                                try
                                {
                                    dvStandardField sourceField = (dvStandardField)fieldChangeOp.SourceObjectTypeDefinitionId;
                                }
                                catch
                                {
                                    _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Unknown standard field {0}", fieldChangeOp.SourceObjectTypeDefinitionId);
                                    passedTests = false;
                                }
                            }
                            else
                            {
                                var objTypeDef = bc.ObjecttypeDefinition.GetObjectTypeDefinitionById(fieldChangeOp.SourceObjectTypeDefinitionId);
                                if (objTypeDef == null)
                                {
                                    _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Unknown user defined field {0}", fieldChangeOp.SourceObjectTypeDefinitionId);
                                    passedTests = false;
                                }
                                else
                                {
                                    if (objTypeDef.Objecttype.Objecttypeid != cOp.SourceObjectTypeId)
                                    {
                                        _log.ErrorFormat("LocalAdmin_BatchObjectChanger: User defined field {0}: Please check that it belongs to object type ID {1}",
                                            fieldChangeOp.SourceObjectTypeDefinitionId, cOp.SourceObjectTypeId);
                                        passedTests = false;
                                    }
                                }
                            }
                            // Copying a field onto itself is rejected.
                            if (fieldChangeOp.SourceObjectTypeDefinitionId == fieldChangeOp.DestinationObjectTypeDefinitionId)
                            {
                                _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Source and destination fields are identical (object type definition ID {0})",
                                    fieldChangeOp.SourceObjectTypeDefinitionId);
                                passedTests = false;
                            }
                            // The destination field follows the same rules, except that a user
                            // defined field must belong to the destination type.
                            if (fieldChangeOp.DestinationObjectTypeDefinitionId < 0)
                            {
                                try
                                {
                                    dvStandardField destField = (dvStandardField)fieldChangeOp.DestinationObjectTypeDefinitionId;
                                }
                                catch
                                {
                                    _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Unknown standard field {0}", fieldChangeOp.DestinationObjectTypeDefinitionId);
                                    passedTests = false;
                                }
                            }
                            else
                            {
                                var objTypeDef = bc.ObjecttypeDefinition.GetObjectTypeDefinitionById(fieldChangeOp.DestinationObjectTypeDefinitionId);
                                if (objTypeDef == null)
                                {
                                    _log.ErrorFormat("LocalAdmin_BatchObjectChanger: Unknown user defined field {0}", fieldChangeOp.DestinationObjectTypeDefinitionId);
                                    passedTests = false;
                                }
                                else
                                {
                                    if (objTypeDef.Objecttype.Objecttypeid != cOp.DestinationObjectTypeId)
                                    {
                                        _log.ErrorFormat("LocalAdmin_BatchObjectChanger: User defined field {0}: Please check that it belongs to object type ID {1}",
                                            fieldChangeOp.DestinationObjectTypeDefinitionId, cOp.DestinationObjectTypeId);
                                        passedTests = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }, IsolationLevel.ReadUncommitted);

            if (!passedTests)
            {
                _log.Info("*** LocalAdmin_BatchObjectChanger terminated with error during validation.");
                return;
            }
            // The request's logger is switched only after validation has passed, so validation
            // errors go to the logger this instance already had.
            if (!string.IsNullOrEmpty(request.LoggerName)) _log = log4net.LogManager.GetLogger(request.LoggerName);

            string simText = (request.Simulation) ? "SIMULATION / " : "";
            _log.InfoFormat("*** {0}Starting BatchChangeObjects", simText);

            if (request.RestrictToObjectIds != null && request.RestrictToObjectIds.Count > 0)
            {
                _log.InfoFormat("Running on restricted object set with IDs: {0}", string.Join(",", request.RestrictToObjectIds));
            }

            int processedObjectsCount = 0;
            int errorCount = 0;

            // Each operation runs with the session's system reference set to its source system.
            // The value saved here is put back once every operation has finished.
            int savedSystemReference = _activeUserSession.Systemreference;

            foreach (var cOp in request.BatchObjectChangeOperations)
            {
                IList<int> processList = null;
                int currentBatchCount = 0;
                UnitOfWorkHelpers.Run(unitOfWork, session =>
                {
                    var bc = new BusinessConnector(session, _activeUserSession);

                    // This is set before any object is read, so all code using this session during
                    // the operation sees the source system.
                    _activeUserSession.Systemreference = cOp.SourceSystemReferenceId;

                    var sourceOt = bc.ObjectTypes.GetObjectType(cOp.SourceObjectTypeId);
                    var destinationOt = bc.ObjectTypes.GetObjectType(cOp.DestinationObjectTypeId);

                    _log.InfoFormat("Starting batch change operation for type {0} (ID:{1})", 
                        sourceOt.Name, sourceOt.Objecttypeid);
                    if (cOp.SourceObjectTypeId != cOp.DestinationObjectTypeId)
                    {
                        _log.InfoFormat("Change type to {0} (ID:{1})",
                            destinationOt.Name, destinationOt.Objecttypeid);
                    }

                    // Explicit IDs take precedence over the type and subtree query. They are
                    // checked again for each object below, because they need not match the
                    // operation.
                    if (request.RestrictToObjectIds != null &&  request.RestrictToObjectIds.Count > 0)
                        processList = request.RestrictToObjectIds;
                    else
                    {
                        string abspathFilter = null;
                        // When a subtree root is given, only its descendants are selected, by path
                        // prefix. If the root ID does not exist, no path filter is applied and
                        // every object of the type is processed.
                        if (cOp.OnlyProcessSubElementsOf > 0)
                        {
                            var subOfObj = session.Get<Objects>(cOp.OnlyProcessSubElementsOf);
                            if (subOfObj != null) abspathFilter = string.Format("{0}{1}.%", subOfObj.Abspath, subOfObj.Objectid);
                        }

                        var criteriaObj = session.CreateCriteria(typeof(Objects))
                            .Add(Restrictions.Eq("Systemreference", cOp.SourceSystemReferenceId))
                            .Add(Restrictions.Eq("Objecttype", cOp.SourceObjectTypeId))
                            .Add(Restrictions.Le("Deleteflag", 2))
                            .SetProjection(Projections.Property("Objectid"));
                        if (!string.IsNullOrEmpty(abspathFilter))
                        {
                            criteriaObj.Add(Restrictions.Like("Abspath", abspathFilter));
                        }
                        processList = criteriaObj.List<int>();
                    }
                }, IsolationLevel.ReadUncommitted);
                
                _log.InfoFormat("Found {0} objects", processList.Count);

                foreach (int objectId in processList)
                {
                    // Limit caps the objects per operation, because currentBatchCount restarts for
                    // each operation. It counts only objects that passed the checks below.
                    // Example: Limit 100 with 250 valid IDs processes 100 and logs 150 as skipped.
                    if (request.Limit > 0 && currentBatchCount == request.Limit)
                    {
                        _log.InfoFormat("Limited batch to {0} items, skipping the rest of {1} items", currentBatchCount, processList.Count - currentBatchCount);
                        break;
                    }
                    // Each object gets its own unit of work. The early returns below end only the
                    // work for this object, and the loop continues.
                    UnitOfWorkHelpers.Run(unitOfWork, session =>
                    {
                        var bc = new BusinessConnector(session, _activeUserSession);

                        var oToChange = session.Get<Objects>(objectId);
                        if (oToChange == null)
                        {
                            _log.WarnFormat("ObjectID {0} not found", objectId);
                            errorCount++;
                            return;
                        }
                        // The object must still match the operation's source type and system,
                        // which matters mainly for IDs supplied through RestrictToObjectIds.
                        if (oToChange.Objecttype != cOp.SourceObjectTypeId)
                        {
                            _log.WarnFormat("Wrong source object type found for object ID {0}: object type ID {1} instead of expected {2}",
                                oToChange.Objectid, oToChange.Objecttype, cOp.SourceObjectTypeId);
                            errorCount++;
                            return;
                        }
                        if (oToChange.Systemreference != cOp.SourceSystemReferenceId)
                        {
                            _log.WarnFormat("Wrong source system reference found for object ID {0}: system reference ID {1} instead of expected {2}",
                                oToChange.Objectid, oToChange.Systemreference, cOp.SourceSystemReferenceId);
                            errorCount++;
                            return;
                        }

                        // Full access rights are set on the entity before its properties are read
                        // and written back.
                        oToChange.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;

                        try
                        {
                            var sbLogPart = new StringBuilder();
                            // Both counters grow before the work is done. An object that fails
                            // later in this block is therefore counted both as processed and in
                            // errorCount.
                            processedObjectsCount++;
                            currentBatchCount++;
                            sbLogPart.AppendFormat("[#{0}] Processing object ID {1} ({2}): ", 
                                processedObjectsCount, oToChange.Objectid, oToChange.Name);
                            // Source properties are read in the object's current type. The
                            // destination list is either a second read of the same type or, for a
                            // type change, a list for the new type filled from the source by
                            // GeneratePropertyListForChangeTypeOperation.
                            var objPropsSrc = bc.Browsing.GetObjectPropertyList(oToChange, GetObjectProperties.RequestPurpose.StandardReadAccess);
                            IList<dvObjectProperty> objPropsDst = null;

                            if (cOp.SourceObjectTypeId == cOp.DestinationObjectTypeId)
                            {
                                objPropsDst = bc.Browsing.GetObjectPropertyList(oToChange, GetObjectProperties.RequestPurpose.StandardReadAccess);
                            }
                            else
                            {
                                // The entity's type is set to the destination before the
                                // change-type property read, so that read uses the destination
                                // type.
                                oToChange.Objecttype = cOp.DestinationObjectTypeId;
                                var dstObjectType = session.Get<Objecttypes>(oToChange.Objecttype);
                                objPropsDst = bc.Browsing.GetObjectPropertyList(oToChange, GetObjectProperties.RequestPurpose.ChangeType);
                                bc.Browsing.GeneratePropertyListForChangeTypeOperation(objPropsSrc, objPropsDst);
                                // for some weird reason, oToChange gets modified, which, when using intermediate saves, is then lost... so WE TRY NOW TO RELOAD THE OBJECT BECAUSE OF THAT
                                session.Clear();
                                sbLogPart.AppendFormat("type:{0} ", dstObjectType.Name);
                            }
                            if (cOp.ObjectTypeDefinitionChangeOperations != null)
                            {
                                foreach (var fieldChangeOp in cOp.ObjectTypeDefinitionChangeOperations)
                                {
                                    // Mapping pairs are matched by FieldId in both lists. If
                                    // either side is missing, the object is abandoned with an
                                    // error and nothing is saved for it.
                                    var srcObjProp = objPropsSrc.Where(src => src.FieldId == fieldChangeOp.SourceObjectTypeDefinitionId).FirstOrDefault();
                                    var dstObjProp = objPropsDst.Where(dst => dst.FieldId == fieldChangeOp.DestinationObjectTypeDefinitionId).FirstOrDefault();
                                    if (srcObjProp == null || dstObjProp == null)
                                    {
                                        _log.ErrorFormat("Object properties for object ID {0} could not be loaded.", oToChange.Objectid);
                                        errorCount++;
                                        return;
                                    }
                                    // The destination field's type letter picks the converter, and
                                    // each converter reads the source by the source's own type.
                                    // Destination letters other than B, C, D, N and S leave the
                                    // field unchanged.
                                    switch (dstObjProp.FieldType.ToUpper())
                                    {
                                        case "B":
                                            dstObjProp.FieldValueBool = GetBoolValueFromdvObjectProperty(srcObjProp);
                                            sbLogPart.AppendFormat("{0}:{1} ", dstObjProp.FieldName, dstObjProp.FieldValueBool);
                                            break;
                                        case "C":
                                            dstObjProp.FieldValueCurrency = GetCurrencyValueFromdvObjectProperty(srcObjProp);
                                            sbLogPart.AppendFormat("{0}:{1} ", dstObjProp.FieldName, dstObjProp.FieldValueCurrency);
                                            break;
                                        case "D":
                                            dstObjProp.FieldValueDateTime = GetDateTimeValueFromdvObjectProperty(srcObjProp);
                                            sbLogPart.AppendFormat("{0}:{1} ", dstObjProp.FieldName, dstObjProp.FieldValueDateTime);
                                            break;
                                        case "N":
                                            dstObjProp.FieldValueNumeric = GetNumericValueFromdvObjectProperty(srcObjProp);
                                            sbLogPart.AppendFormat("{0}:{1} ", dstObjProp.FieldName, dstObjProp.FieldValueNumeric);
                                            break;
                                        case "S":
                                            dstObjProp.FieldValueString = GetStringValueFromdvObjectProperty(srcObjProp);
                                            sbLogPart.AppendFormat("{0}:{1} ", dstObjProp.FieldName, dstObjProp.FieldValueString);
                                            break;
                                    }
                                }
                            } 
                            // In simulation nothing is saved; the mapped values only appear in the
                            // log line.
                            if (!request.Simulation)
                            {
                                // The object passed as third-party interface is this instance for
                                // plain changes and a new ChangeTypeService for type changes. It
                                // is handed both to the property-list conversion and to the
                                // business context.
                                object thirdPartyInterfaceObject = this;
                                if (cOp.SourceObjectTypeId != cOp.DestinationObjectTypeId)
                                {
                                    thirdPartyInterfaceObject = new ChangeTypeService();
                                }

                                var dvObject = bc.Browsing.GetObjectFromPropertyList(thirdPartyInterfaceObject, objPropsDst);
                                // If the converted object does not already carry the destination
                                // type, the type is set here before saving.
                                if (cOp.DestinationObjectTypeId != dvObject.Objecttype)
                                {
                                    dvObject.Objecttype = cOp.DestinationObjectTypeId;
                                }
                                var dvObjectFunctions = new BusinessObjectFunctions(new BusinessContext(session, _activeUserSession, null, thirdPartyInterfaceObject));
                                string loggedMessage;
                                // The destination property list is saved through the regular
                                // object functions, with the request's log comment.
                                var changedObj = dvObjectFunctions.SetObject(dvObject, null, null, request.LogComment, null, null, out loggedMessage);
                                if (cOp.DestinationSystemReferenceId != cOp.SourceSystemReferenceId)
                                {
                                    // A system move is applied afterwards by reloading the entity
                                    // and updating Systemreference directly.
                                    var movedObj = session.Get<Objects>(oToChange.Objectid);
                                    movedObj.Systemreference = cOp.DestinationSystemReferenceId;
                                    session.Update(movedObj);
                                }

                                sbLogPart.Append("... OK!");
                            } else
                            {
                                sbLogPart.Append("... SIMULATION OK!");
                            }
                            _log.Info(sbLogPart.ToString());
                        }
                        catch (Exception exc)
                        {
                            // Any exception is logged with the object ID and counted, and the loop
                            // goes on with the next object. This includes conversion failures from
                            // the helpers below.
                            string logMsg = string.Format("Error while processing object ID {0}",
                                oToChange.Objectid);
                            _log.Error(logMsg, exc);
                            errorCount++;
                        }
                    }, IsolationLevel.ReadUncommitted);
                }
            }

            // The saved system reference is restored only after all operations and objects have
            // been handled.
            _activeUserSession.Systemreference = savedSystemReference;

            _log.Info("*** BatchChangeObjects finished");
            if (processedObjectsCount > 0)
            {
                string actionText = (request.Simulation) ? "Simulated batch changes for" : "Processed batch changes for";
                // The summary uses "Simulated" or "Processed" to match the mode and is written
                // only when at least one object was handled.
                _log.InfoFormat("{0} {1} objects.", actionText, processedObjectsCount);
            }
            if (errorCount > 0)
            {
                _log.ErrorFormat("{0} errors occurred during the process.", errorCount);
            }
        }

        /// <summary>
        /// Converts a source field value to bool according to the source's type letter, and returns
        /// null when the source value is empty. Numbers and currency become true when nonzero: 0
        /// gives false and 2.5 gives true. Strings must read "True" or "False" in any case. Any
        /// other text makes Convert throw FormatException, which the caller's catch turns into an
        /// object error.
        /// </summary>
        private bool? GetBoolValueFromdvObjectProperty(dvObjectProperty srcObjProp)
        {
            switch (srcObjProp.FieldType.ToUpper())
            {
                case "B":
                    return srcObjProp.FieldValueBool;
                case "C":
                    if (srcObjProp.FieldValueCurrency.HasValue)
                    {
                        return Convert.ToBoolean(srcObjProp.FieldValueCurrency.Value);
                    }
                    break;
                case "D":
                    if (srcObjProp.FieldValueDateTime.HasValue)
                    {
                        return Convert.ToBoolean(srcObjProp.FieldValueDateTime.Value);
                    }
                    break;
                case "N":
                    if (srcObjProp.FieldValueNumeric.HasValue)
                    {
                        return Convert.ToBoolean(srcObjProp.FieldValueNumeric.Value);
                    }
                    break;
                // An unknown source type letter is read as a string field.
                case "S":
                default:
                    if (!string.IsNullOrEmpty(srcObjProp.FieldValueString))
                    {
                        return Convert.ToBoolean(srcObjProp.FieldValueString);
                    }
                    break;
            }
            return null;
        }

        private double? GetCurrencyValueFromdvObjectProperty(dvObjectProperty srcObjProp)
        {
            switch (srcObjProp.FieldType.ToUpper())
            {
                case "B":
                    if (srcObjProp.FieldValueBool.HasValue)
                    {
                        return Convert.ToDouble(srcObjProp.FieldValueBool.Value);
                    }
                    break;
                case "C":
                    return srcObjProp.FieldValueCurrency;
                case "D":
                    if (srcObjProp.FieldValueDateTime.HasValue)
                    {
                        return Convert.ToDouble(srcObjProp.FieldValueDateTime.Value);
                    }
                    break;
                case "N":
                    if (srcObjProp.FieldValueNumeric.HasValue)
                    {
                        return Convert.ToDouble(srcObjProp.FieldValueNumeric.Value);
                    }
                    break;
                case "S":
                default:
                    if (!string.IsNullOrEmpty(srcObjProp.FieldValueString))
                    {
                        // if necessary we should use the ToDoubleDv function, accepting locale and formats
                        return clsHelper.ToDoubleDv(srcObjProp.FieldValueString, _activeUserSession, srcObjProp.FieldFormat);
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Converts a source value to a date. Dates pass through unchanged, strings are parsed by
        /// Convert.ToDateTime using the current culture, and empty sources give null.
        /// </summary>
        private DateTime? GetDateTimeValueFromdvObjectProperty(dvObjectProperty srcObjProp)
        {
            switch (srcObjProp.FieldType.ToUpper())
            {
                case "B":
                    if (srcObjProp.FieldValueBool.HasValue)
                    {
                        return Convert.ToDateTime(srcObjProp.FieldValueBool.Value);
                    }
                    break;
                case "C":
                    if (srcObjProp.FieldValueCurrency.HasValue)
                    {
                        return Convert.ToDateTime(srcObjProp.FieldValueCurrency.Value);
                    }
                    break;
                case "D":
                    return srcObjProp.FieldValueDateTime;
                case "N":
                    if (srcObjProp.FieldValueNumeric.HasValue)
                    {
                        return Convert.ToDateTime(srcObjProp.FieldValueNumeric.Value);
                    }
                    break;
                case "S":
                default:
                    if (!string.IsNullOrEmpty(srcObjProp.FieldValueString))
                    {
                        return Convert.ToDateTime(srcObjProp.FieldValueString);
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Converts a source value to a whole number. Numbers pass through, a bool gives 1 or 0,
        /// and strings must hold an integer: "42" gives 42, while "4.2" throws FormatException.
        /// </summary>
        private int? GetNumericValueFromdvObjectProperty(dvObjectProperty srcObjProp)
        {
            switch (srcObjProp.FieldType.ToUpper())
            {
                case "B":
                    if (srcObjProp.FieldValueBool.HasValue)
                    {
                        return Convert.ToInt32(srcObjProp.FieldValueBool.Value);
                    }
                    break;
                case "C":
                    // Convert.ToInt32 on a double rounds to the nearest integer, with ties going
                    // to the even number: 2.5 gives 2, 3.5 gives 4 and 2.6 gives 3.
                    if (srcObjProp.FieldValueCurrency.HasValue)
                    {
                        // This currently rounds to even only. If desired, a ToDvNumeric function could be implemented
                        // in clsHelper like the one for doubles, dismissing the Convert class imprecision when needed.
                        return Convert.ToInt32(srcObjProp.FieldValueCurrency.Value);
                    }
                    break;
                case "D":
                    if (srcObjProp.FieldValueDateTime.HasValue)
                    {
                        return Convert.ToInt32(srcObjProp.FieldValueDateTime.Value);
                    }
                    break;
                case "N":
                    return srcObjProp.FieldValueNumeric;
                case "S":
                default:
                    if (!string.IsNullOrEmpty(srcObjProp.FieldValueString))
                    {
                        return Convert.ToInt32(srcObjProp.FieldValueString);
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Converts a source value to text. Strings pass through unchanged, null included. Other
        /// types use their default ToString, so the output follows the current culture. For
        /// example, a currency value of 1234.5 reads "1234,5" under a culture with a decimal comma.
        /// </summary>
        private string GetStringValueFromdvObjectProperty(dvObjectProperty srcObjProp)
        {
            switch (srcObjProp.FieldType.ToUpper())
            {
                case "B":
                    if (srcObjProp.FieldValueBool.HasValue)
                    {
                        return srcObjProp.FieldValueBool.Value.ToString();
                    }
                    break;
                case "C":
                    if (srcObjProp.FieldValueCurrency.HasValue)
                    {
                        return srcObjProp.FieldValueCurrency.Value.ToString();
                    }
                    break;
                case "D":
                    if (srcObjProp.FieldValueDateTime.HasValue)
                    {
                        return srcObjProp.FieldValueDateTime.Value.ToString();
                    }
                    break;
                case "N":
                    if (srcObjProp.FieldValueNumeric.HasValue)
                    {
                        return srcObjProp.FieldValueNumeric.Value.ToString();
                    }
                    break;
                case "S":
                default:
                    return srcObjProp.FieldValueString;
            }
            return null;
        }

        #endregion
    }
}
