/*
 * Renders a PDF documentation of an AutoProfiler configuration sent with a request and stores it
 * as a repository document. Post builds a session for the import user and checks that the
 * configuration name maps to a file directly inside the temp folder. It then renders the PDF there
 * and calls the local StoreDocumentationFile, which finds or creates the folder chain user group /
 * localized documentation folder / host name and then the document itself. That function adds a
 * version, imports the file and grants a temporary ACL. It hands its results back to Post through
 * apDocObjectId and docObject, and Post deletes the temp file and returns the stored object as a
 * DTO.
 */
namespace cyravik.Services.BatchImportAPI
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using ServiceStack;
    using cyravik.Contract.Common;
    using cyravik.Contract.Configuration.AutoProfiler;
    using cyravik.Contract.Documentation;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Exceptions;
    using cyravik.Contract.Operations.Browsing;
    using cyravik.Contract.Operations.Documents;
    using cyravik.Contract.Operations.Import;
    using cyravik.Data.Dal;
    using cyravik.Services.Common;
    using cyravik.Services.RequestFilters;
    using cyravik.Services.Helper;
    using System.Globalization;
    using System.Resources;
    using cyravik.Services.Export;
    using cyravik.Services.Documents;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using cyravik.Services.Documentation;
    using cyravik.Services.Documentation.Server;
    using cyravik.Services.Maintenance.Database;
    using cyravik.Services.Maintenance;
    using System.Web;

    /// <summary>
    /// ImportAPI_StartDocumentation service implementation
    /// </summary>
    [NeedsDvImportUser]
    public class ImportAPI_StartDocumentationService : dvBaseImportAPIService
    {
        /// <summary>
        /// One unit of work per service instance, shared by the lookup in GetDvImportUserSession
        /// and the storage work in Post.
        /// </summary>
        private UnitOfWork _uow = new UnitOfWork(null);

        /// <summary>
        /// Culture name used for the missing-import-user error text.
        /// </summary>
        public string _language;
        /// <summary>
        /// Title passed to GeneratePdf; set only when the request carries an AutoProfiler
        /// configuration.
        /// </summary>
        public string _titleHead;
        public AutoProfilerConfiguration apc;
        public ServerDocumentationObject sc;
        /// <summary>
        /// Filled by StoreDocumentationFile with the stored document's ID.
        /// </summary>
        private int apDocObjectId = 0;
        /// <summary>
        /// Set by StoreDocumentationFile to the reloaded document entity, then read by Post to
        /// build the response.
        /// </summary>
        private Objects docObject;

        // resource manager
        private static ResourceManager _docResourceManager = new ResourceManager("cyravik.Services.Resources.DocumentationGenerator", Assembly.GetExecutingAssembly());

        /// <summary>
        /// The order render, store, delete, respond is required: the upload reads the rendered
        /// file, and the response reads docObject, which is set during storage.
        /// </summary>
        public object Post(ImportAPI_StoreDocumentationConfiguration request)
        {
            // Dump usersession
            Usersessions _dvUserSession = this.GetDvImportUserSession(this.ActiveImportUser);
            DatabaseManager dbManager = StaticObjects.GlobalDatabaseManager;
            DatabaseInformation dbInfo = dbManager.DatabaseInformation;

            // refresh constants
            string language = _dvUserSession.UiCulture.Split('-')[0];
            string hostname = request.HostName;
            string cfgFile = request.ConfigurationName;
            if (request.ApConfiguration != null)
            {
                apc = request.ApConfiguration;
            }
            // GetTempPath returns a path ending in a directory separator, and the normalized
            // result serves as the prefix for the check below.
            string tempFolder = Path.GetFullPath(Path.GetTempPath());
            // Example: temp folder "C:\Temp\" with name "cfg1" gives "C:\Temp\cfg1.pdf", while
            // "..\cfg1" resolves to "C:\cfg1.pdf".
            string pdfTmpPath = Path.GetFullPath(tempFolder + cfgFile + ".pdf");
            // The name is accepted only if the resolved path starts with the temp folder and has
            // no further separator after it, so the file sits directly in that folder. "..\cfg1"
            // fails the prefix test and "sub\cfg1" fails the separator test, and both raise
            // ArgumentException.
            if (!pdfTmpPath.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase) ||
                pdfTmpPath.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, tempFolder.Length) != -1)
            {
                throw new ArgumentException("Configuration name does not denote a file in the temporary folder.", nameof(request));
            }

            if (request.ApConfiguration != null)
            {
                _titleHead = "cyravik.AutoProfiler";
            }

            // Generate documentation
            BusinessDocumentation _bd = new BusinessDocumentation();
            // Without a configuration in the request, this empty DocumentationObject is rendered
            // as it is.
            DocumentationObject apDoc = new DocumentationObject();

            if (request.ApConfiguration != null)
            {
                apDoc = _bd.ParseConfigurationForDocumentation(apc);
            }

            // Writes the PDF to the checked temp path; the file must exist before
            // StoreDocumentationFile imports it.
            _bd.GeneratePdf(apDoc, pdfTmpPath, language, _titleHead, cfgFile);

            // upload file gernated, get PDF upload Id and create version
            try
            {
                // Any storage failure is logged with its cause and rethrown as
                // DocumentationGenerationException with a localized message, so the caller never
                // sees the original exception type.
                StoreDocumentationFile(pdfTmpPath);
            }
            catch (Exception ex)
            {
                this._log.Error("Could not create new documentation object or version", ex);
                LocalizedServerMessage lsm = LocalizedMessageHelper.GetMessage(_dvUserSession, "ImportAPI_StoreAutoProfilerConfigurationService", "DocumentationGeneratorUploadFailed_DocumentationGenerationException");
                throw new DocumentationGenerationException("anonymous", lsm);
            }

            try
            {
                // Reached only after storage succeeded; a failed delete is logged, and the request
                // still succeeds because the documentation is already stored.
                File.Delete(pdfTmpPath);
            }
            catch (Exception ex)
            {
                // generation of documentation itself was successfull.
                this._log.ErrorFormat("Could not delete temporary files after documentation generation.", ex);
            }

            ImportAPI_StoreAutoProfilerConfigurationResponse response = new ImportAPI_StoreAutoProfilerConfigurationResponse();

            response.DocumentationObject = new dtoObjectsBase();
            // docObject was loaded and updated inside StoreDocumentationFile; the mapped result
            // replaces the empty DTO assigned just before.
            response.DocumentationObject = StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(this.docObject);
            return response;

            // Local function capturing the user session, language, host name and configuration
            // name from Post. It runs all repository work in one unit of work at ReadUncommitted
            // and leaves its results in apDocObjectId and docObject.
            void StoreDocumentationFile(string pdfFilePath)
            {
                DocumentUploadCacheObject standardUploadCacheObject = null;

                UnitOfWorkHelpers.Run(this._uow, (_session) =>
                {
                    BusinessConnector bus = new BusinessConnector(_session, _dvUserSession);

                    // fetch root dv-autoprofiler object
                    int totalCount = 0;
                    // Lists folders under the user group to find the documentation root folder by
                    // name.
                    List<Objects> dvApList = bus.Browsing.GetTree(new GetTree
                    {
                        BrowseMode = dvBrowseMode.ShowFolders,
                        Root = _dvUserSession.Usergroup
                    }, out totalCount).ToList<Objects>();

                    // The folder name is read from the documentation resources in the session
                    // language and is matched case-insensitively against the listed folders.
                    string apFolderName = string.Format(_docResourceManager.GetString("autoprofilerDocumentation-Foldername", new CultureInfo(language)));
                    Objects dvApFolder = dvApList.FirstOrDefault(apfo => apfo.Name.EqualsIgnoreCase(apFolderName));
                    // A missing folder is created under the user group, with Updateabspath set.
                    if (dvApFolder == null)
                    {
                        dvApFolder = new Objects()
                        {
                            Name = apFolderName,
                            Datecreated = DateTime.Now,
                            Usercreated = _dvUserSession.User,
                            Createdusername = _dvUserSession.Userloginname,
                            Systemreference = _dvUserSession.Systemreference,
                            Updateabspath = 1,
                            Objecttype = (int)dvObjectType.Folder,
                            Parentobject = _dvUserSession.Usergroup
                        };
                        _session.Save(dvApFolder);
                    }

                    // fetch hostname subfolder
                    List<Objects> dvhList = bus.Browsing.GetTree(new GetTree
                    {
                        BrowseMode = dvBrowseMode.ShowFolders,
                        Root = dvApFolder.Objectid
                    }, out totalCount).ToList<Objects>();
                    // Host folders are matched case-insensitively, so "HOST1" and "host1" share
                    // one folder.
                    Objects dvHostFolder = dvhList.FirstOrDefault(hlo => hlo.Name.EqualsIgnoreCase(hostname));
                    if (dvHostFolder == null)
                    {
                        dvHostFolder = new Objects()
                        {
                            Name = hostname,
                            Datecreated = DateTime.Now,
                            Usercreated = _dvUserSession.User,
                            Createdusername = _dvUserSession.Userloginname,
                            Systemreference = _dvUserSession.Systemreference,
                            Updateabspath = 1,
                            Objecttype = (int)dvObjectType.Folder,
                            Parentobject = dvApFolder.Objectid
                        };
                        _session.Save(dvHostFolder);
                    }

                    // check for config file
                    string apConfigName = string.Format(cfgFile + ".pdf", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());

                    // These browse flags include documents as well as folders, so an existing
                    // document in the host folder can be found and reused.
                    List<Objects> dvCfList = bus.Browsing.GetList(new GetList
                    {
                        BrowseMode = dvBrowseMode.ShowFolders | dvBrowseMode.ConcatRootFolders | dvBrowseMode.ShowObjects,
                        Root = dvHostFolder.Objectid
                    }, out totalCount).ToList<Objects>();

                    // The name compared here is cfgFile plus ".pdf" used as a format string, so
                    // the date and time argument appears only where the name contains a {0}
                    // placeholder; "cfg1" yields "cfg1.pdf".
                    Objects dvConfigFile = dvCfList.FirstOrDefault(hlo => hlo.Name.EqualsIgnoreCase(apConfigName));
                    if (dvConfigFile == null)
                    {
                        dvConfigFile = new Objects()
                        {
                            Name = apConfigName,
                            Datecreated = DateTime.Now,
                            Usercreated = _dvUserSession.User,
                            Createdusername = _dvUserSession.Userloginname,
                            Systemreference = _dvUserSession.Systemreference,
                            Updateabspath = 1,
                            Objecttype = (int)dvObjectType.Document,
                            Parentobject = dvHostFolder.Objectid
                        };

                        // define provisional abspath otherwise new document will be placed at root level (if available)
                        dvConfigFile.Abspath = string.Format(".{0}.{1}.{2}.", _dvUserSession.Usergroup, dvApFolder.Objectid, dvHostFolder.Objectid);
                        dvConfigFile.Otpath = ".2.4.4.";

                        // Saving assigns the Objectid that SetVersion needs below; with user group
                        // 12, folder 340 and host folder 341, the provisional Abspath is
                        // ".12.340.341.".
                        _session.Save(dvConfigFile);

                        // inserting new objects cannot be undone by simple rolling back, so we need to flush.
                        _session.Flush();
                        // Clear detaches every loaded entity, which is why the document is fetched
                        // again by ID further down instead of reusing dvConfigFile.
                        _session.Clear();
                    }
                    else
                    {
                        // update potential previously deleted documentation
                        dvConfigFile.Status = 0;
                        // An existing document keeps its ID and receives a new version below.
                        _session.Update(dvConfigFile);
                    }

                    // create cache and import entry
                    this.apDocObjectId = dvConfigFile.Objectid;
                    string uploadId = null;
                    // SetVersion reports the upload ID through its out parameter, and the local
                    // PDF path is recorded as the original filename.
                    bus.Versions.SetVersion(new SetVersion() { ObjectId = this.apDocObjectId, VersionOriginalFilename = pdfFilePath }, false, out uploadId);
                    // see if there is a file to import
                    string cachedUploadId = ConstValues.CACHEITEM_FILEUPLOAD_BY_GUID(uploadId);
                    // The cache entry is consumed: it is read once and removed, so a second lookup
                    // with the same upload ID finds nothing.
                    if (CacheHelper.Exists(cachedUploadId, "CACHEREGION_FILEUPLOAD"))
                    {
                        standardUploadCacheObject = CacheHelper.Get<DocumentUploadCacheObject>(cachedUploadId, "CACHEREGION_FILEUPLOAD");
                        CacheHelper.Remove(cachedUploadId, "CACHEREGION_FILEUPLOAD");
                    }

                    if (standardUploadCacheObject != null)
                    {
                        // Without a cache entry, the file is not imported and only an error is
                        // logged; the function still goes on to finalize the object and the ACL.
                        bus.DocumentUpload.ImportFile(pdfFilePath, standardUploadCacheObject);
                        this._log.InfoFormat(string.Format("Documentation created: (new object ID: {0})", this.apDocObjectId));
                    }
                    else
                    {
                        this._log.Error("Could not store documentation.");
                    }

                    // Reloaded by ID because the session may have been cleared above; Status is
                    // set to Default whether or not the import happened.
                    this.docObject = _session.Get<Objects>(this.apDocObjectId);
                    this.docObject.Status = (int)cyravik.Contract.Common.dvObjectStatus.Default;
                    _session.Update(this.docObject);

                    // create aclsecurity for documentation object
                    Aclsecurity docAcl = new Aclsecurity
                    {
                        Createdusername = _dvUserSession.Userloginname,
                        Datecreated = DateTime.Now,
                        Secobject = this.docObject.Objectid,
                        Secrule = (int)SecurityRule.NA,
                        Sectype = (int)dvSecurityType.NewObjectTemporary,
                        Validfrom = DateTime.Now,
                        Validto = DateTime.Now.AddMinutes(5),
                        Secright = (int)AccessRights.CreateFullAccessRights().AccessRight,
                        Secuser = _dvUserSession.User,
                        Usercreated = _dvUserSession.User
                    };
                    // Grants the session user full rights of type NewObjectTemporary, valid from
                    // now for five minutes, e.g. 10:00 to 10:05.
                    _session.Save(docAcl);
                }, IsolationLevel.ReadUncommitted);
            }
        }


        /// <summary>
        /// Get dv import user
        /// </summary>
        /// <returns>Usersession of dv import user</returns>
        private Usersessions GetDvImportUserSession(Batchimportusers batchImportUser)
        {
            // #10767 if undefined use import group (if plugin is active and no other login is given, documentation Service will be executed by an import user without login)
            Usersessions _dvUserSession = null;
            // Without an import user, no session is built: the error is logged and null is
            // returned.
            if (batchImportUser != null)
            {
                Registeredsystems registeredSystem = null;
                // The registered system is read in its own pass of the shared unit of work, before
                // any other repository work.
                UnitOfWorkHelpers.Run(this._uow, (session) =>
                {
                    registeredSystem = session.Get<Registeredsystems>(batchImportUser.Systemreference);
                }, IsolationLevel.ReadUncommitted);

                // A synthetic admin session in which the registered system's import group acts as
                // both user and group, using the system's default culture.
                _dvUserSession = new Usersessions
                {
                    Systemreference = batchImportUser.Systemreference,
                    User = registeredSystem.Importgroup,
                    Usergroup = registeredSystem.Importgroup,
                    Userloginname = "SYSTEM",
                    IsAdmin = 1,
                    UiCulture = registeredSystem.Defaultculture,
                    CurrentExecutionContext = ExecutionContext.DvImportContext,
                    AllUserAndGroupIds = new List<int>()
                };
            }
            else
            {
                _log.Error(_docResourceManager.GetString("autoprofilerDocumentation_ErrorMissingImportUser", new CultureInfo(this._language)));
            }

            return _dvUserSession;
        }

        /// <summary>
        /// Builds a synthetic session for a registered system, defaulting to reference 1, and
        /// returns null when the system is missing, disabled or deactivated. Unlike
        /// GetDvImportUserSession, it uses its own UnitOfWork and a fixed "en-GB" culture, and it
        /// also sets import-admin rights and a group name.
        /// </summary>
        private Usersessions GetDummyUsersession(int systemReference = 1)
        {
            Usersessions userSession = null;

            UnitOfWork uow = new UnitOfWork(null);

            UnitOfWorkHelpers.Run(uow, (session) =>
            {
                // fetch registered Systems to read account
                Registeredsystems regSystem = session.Get<Registeredsystems>(systemReference);

                if (regSystem != null && regSystem.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && regSystem.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
                {
                    // create dummy
                    userSession = new Usersessions { CurrentExecutionContext = ExecutionContext.DvImportContext, UiCulture = "en-GB", Systemreference = systemReference, User = regSystem.Importgroup, Userloginname = "SYSTEM", Usergroup = regSystem.Importgroup, Usergroupname = "SYSTEM", IsImportAdmin = 1, IsAdmin = 1 };
                }
                else
                {
                    this._log.WarnFormat("ApiAuthenticationModulePlugin:Trying to call BusinessUserFunctions on non existent system {0}", systemReference);
                }
            }, IsolationLevel.ReadUncommitted);

            return userSession;
        }
    }
}
