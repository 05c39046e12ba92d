/*
 * Builds a PDF describing the server's current customization and stores it in the repository as a
 * version of a document object. Post creates a system-level session, reads the registered system's
 * alias and its full system customization, and parses that into a documentation object with the
 * referenced stamps added. It then renders the PDF to a temp file and imports it through the local
 * ImportDocumentation function. That function finds or creates a localized documentation folder, a
 * subfolder named after the host and a dated document, then attaches the file as a new version.
 * DocObjectId is set during the import and is read afterwards to reload the object for the
 * response, so the import must finish before that reload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using cyravik.Contract.Common;
using cyravik.Contract.Documentation;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.Documentation;
using cyravik.Contract.Operations.Documents;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Configuration;
using cyravik.Services.Documentation;
using cyravik.Services.Documentation.Server;
using cyravik.Services.Documents;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Database;
using cyravik.Services.RequestFilters;
using NHibernate;
using NHibernate.Connection;
using NHibernate.Util;
using ServiceStack;
using log4net;

namespace cyravik.Services.Documentation;

[NeedsAdminRights]
public class Admin_CreateDocumentationService : dvBaseSessionSecuredService
{
    /// <summary>
    /// Both lookups use a culture made from the two-letter language code, one for the documentation
    /// folder name and one for the document name pattern.
    /// </summary>
    private static readonly ResourceManager _docResourceManager = new ResourceManager("cyravik.Services.Resources.DocumentationGenerator", Assembly.GetExecutingAssembly());

    /// <summary>
    /// Only ImportDocumentation runs on this unit of work; every other query in the class opens its
    /// own new UnitOfWork.
    /// </summary>
    private UnitOfWork _uow = new UnitOfWork();

    /// <summary>
    /// Starts at 0 and is assigned the document's Objectid inside ImportDocumentation; Post reads
    /// it afterwards to reload that object.
    /// </summary>
    private int DocObjectId = 0;
    private string _language;

    /// <summary>
    /// Set to the fixed title in Post and passed to GeneratePdf as the title head.
    /// </summary>
    private string _titleHead;

    /// <summary>
    /// Holds the parsed server configuration, whose system configurations supply the stamp
    /// references collected in Post.
    /// </summary>
    private ServerDocumentationObject sc;
    public object Post(Admin_CreateDocumentation request)
    {
        var response = new Admin_CreateDocumentationResponse();

        // The helper returns null when the active system is missing, disabled or deactivated;
        // otherwise the session carries the import group as both user and group.
        var _dvUserSession = GetDummyUsersession(ActiveUserSession.Systemreference);
        DatabaseManager _databaseManager = StaticObjects.GlobalDatabaseManager;
        DatabaseInformation _databaseInformation = _databaseManager.DatabaseInformation;


        // Keeps only the part before the first hyphen, so "de-DE" becomes "de"; a culture with no
        // hyphen is used whole.
        string language = _dvUserSession.UiCulture.Split('-')[0];
        const string pdfDocumentTitle = "cyravik.Server";


        string systemName = "";
        // The machine's DNS host name becomes the name of the subfolder under the documentation
        // folder.
        string hostname = Dns.GetHostName();
        UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
        {
            // The alias names both the temp PDF file and the stored document.
            var databaseRegisteredSystems = session.Get<Registeredsystems>(ActiveUserSession.Systemreference);
            systemName = databaseRegisteredSystems.Systemalias;
        });

        // Unlike the session above, this one uses the default system reference 1.
        var dummyUser = GetDummyUsersession();
        Admin_GetSystemCustomizationResponse gscResponse = null;
        UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
        {
            var configService = new BusinessCustomization(new BusinessContext(session, dummyUser));
            // The request asks for standard access rules, extended access rules and workflow
            // roles, with the purpose set to server customization.
            gscResponse = configService.GetSystemCustomization(new Admin_GetSystemCustomization
            {
                FilterAuthenticationModuleIds = new List<int> { 0 },
                FilterByObjectTypeIds = new List<int> { 0 },
                FilterByRegisteredSystemIds = new List<int> { 0 },
                FilterByWorkflowIds = new List<int> { 0 },
                FilterCloudServiceGatewayIds = new List<int> { 0 },
                FilterLookupPluginIds = new List<int> { 0 },
                FilterTwoFactorAuthenticationPluginIds = new List<int> { 0 },
                IncludeExtendedAccessRules = true,
                IncludeStandardAccessRules = true,
                IncludeWorkflowRoles = true
            }, dvSystemCustomizationGenerationPurpose.ForServerCustomization);
        });

        var parser = new ServerDocumentationParser();
        sc = parser.ParseServerConfigurationForDocumentation(gscResponse, ActiveUserSession);


        // GetTempPath ends with a directory separator, so alias "Prod" gives "<temp dir>Prod.pdf".
        string pdfFilePath = Path.GetTempPath() + systemName + ".pdf";
        _titleHead = pdfDocumentTitle;
        BusinessDocumentation _docs = new BusinessDocumentation();
        DocumentationObject documentationObject = new DocumentationObject();


        // The parsed result replaces the empty object created just above.
        documentationObject = _docs.ParseConfigurationForDocumentation(sc);


        // For each stamp referenced by each system configuration, the server stamp with the same
        // Stampid is added. A stamp referenced twice is added twice, and an id with no match is
        // skipped. If ServerStamps is null, nothing is added.
        List<dtoStamps> stamps = new List<dtoStamps>();
        if (sc.currentSystemConfiguration != null)
        {
            foreach (var systemconfiguration in sc.currentSystemConfiguration)
            {
                if (systemconfiguration.currentStamps != null)
                {
                    foreach (var stamp in systemconfiguration.currentStamps)
                    {
                        var cstamp = gscResponse.ServerCustomization.ServerStamps?.FirstOrDefault(s => s.Stampid == stamp.Stampid);
                        if (cstamp != null) stamps.Add(cstamp);
                    }
                }
            }
        }

        documentationObject.Stamps = stamps;

        // Writes the PDF to pdfFilePath, which ImportDocumentation then reads.
        _docs.GeneratePdf(documentationObject, pdfFilePath, language, _titleHead, systemName);

        // Any import failure is logged with its exception and rethrown as a
        // DocumentationGenerationException carrying a localized message, so the steps after this
        // block do not run.
        try
        {
            ImportDocumentation(pdfFilePath);
        }
        catch (Exception ex)
        {
            _log.Error("Could not create new documentation object or version", ex);
            var message1 = LocalizedMessageHelper.GetMessage(_dvUserSession,
                "Admin_CreateDocumentationService",
                "DocumentationGeneratorUploadFailed_DocumentationGenerationException");
            throw new DocumentationGenerationException("anonymous", message1);
        }


        // A failed delete is only logged, so the response is still built and returned.
        try
        {
            File.Delete(pdfFilePath);
        }
        catch (Exception ex)
        {
            _log.ErrorFormat("Could not delete temporary files after documentation generation.", ex);
        }


        // Reloads the document through the browsing layer using the id stored during the import
        // and maps it to the DTO the response carries.
        UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
        {
            var reloadedObject = _business.Browsing.GetObject(DocObjectId);
            response.DocumentationObject = StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(reloadedObject);
        });


        return response;

        // Captures the system session, language, host name and system alias from Post. All
        // lookups, saves and the version upload share one session, run at ReadUncommitted.
        void ImportDocumentation(string pdfFilePath)
        {
            DocumentUploadCacheObject standardUploadCacheObject = null;
            UnitOfWorkHelpers.Run(_uow, _session =>
            {
                var connector = new BusinessConnector(_session, _dvUserSession);


                var totalamount = 0;
                // Lists the top level under the session's user group. The documentation folder is
                // matched by its localized name, ignoring case.
                var documentationRoot = connector.Browsing.GetTree(new GetTree
                {
                    BrowseMode = dvBrowseMode.InitialBrowse,
                    Root = _dvUserSession.Usergroup,
                }, out totalamount).ToList();

                string folderName = string.Format(_docResourceManager.GetString("serverDocumentation-Foldername", new CultureInfo(language)));
                var documentationFolder = documentationRoot.FirstOrDefault(apfo => apfo.Name.EqualsIgnoreCase(folderName));

                if (documentationFolder == null)
                {
                    // A missing folder is created with object type 4, the same type used for the
                    // host folder below.
                    documentationFolder = new Objects
                    {
                        Name = folderName,
                        Datecreated = DateTime.Now,
                        Usercreated = _dvUserSession.User,
                        Createdusername = _dvUserSession.Userloginname,
                        Systemreference = _dvUserSession.Systemreference,
                        Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance,
                        Objecttype = 4,
                        Parentobject = _dvUserSession.Usergroup,
                    };

                    _session.Save(documentationFolder);
                }

                // Looks only in the documentation folder's children for a folder named after this
                // host.
                var documentationSubfolders = connector.Browsing.GetTree(new GetTree
                {
                    BrowseMode = dvBrowseMode.InitialBrowse,
                    Root = documentationFolder.Objectid,
                }, out totalamount).ToList();


                var hostFolder = documentationSubfolders.FirstOrDefault(hlo => hlo.Name.EqualsIgnoreCase(hostname));

                if (hostFolder == null)
                {
                    hostFolder = new Objects
                    {
                        Name = hostname,
                        Datecreated = DateTime.Now,
                        Usercreated = _dvUserSession.User,
                        Createdusername = _dvUserSession.Userloginname,
                        Systemreference = _dvUserSession.Systemreference,
                        Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance,
                        Objecttype = 4,
                        Parentobject = documentationFolder.Objectid,
                    };

                    _session.Save(hostFolder);
                }


                // The resource text, the alias and ".pdf" together form the format string. A {0}
                // placeholder in the resource text receives the current short date and time, so
                // each run can produce a new name.
                string DocPdfName = string.Format(_docResourceManager.GetString("Documentation_",
                    new CultureInfo(language))
                        + systemName + ".pdf", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());


                // Reads only documents directly under the host folder. An existing document with
                // the same name gets a new version instead of a second object.
                var documentationList = connector.Browsing.GetList(new GetList
                {
                    BrowseMode = dvBrowseMode.DocumentsOnly,
                    Root = hostFolder.Objectid,
                }, out totalamount).ToList();


                var DocPdf = documentationList.FirstOrDefault(hlo => hlo.Name.EqualsIgnoreCase(DocPdfName));

                if (DocPdf == null)
                {

                    DocPdf = new Objects
                    {
                        Name = DocPdfName,
                        Datecreated = DateTime.Now,
                        Usercreated = _dvUserSession.User,
                        Createdusername = _dvUserSession.Userloginname,
                        Systemreference = _dvUserSession.Systemreference,
                        Updateabspath = (int)cyravik.Contract.Common.dvUpdateAbspathCommand.ObjectAbspathMaintenance,
                        Objecttype = 3,
                        Parentobject = hostFolder.Objectid,
                    };

                    // The path is made from the ancestor ids. User group 10, folder 25 and host
                    // folder 31 give ".10.25.31.".
                    DocPdf.Abspath = string.Format(".{0}.{1}.{2}.", _dvUserSession.Usergroup, documentationFolder.Objectid, hostFolder.Objectid);
                    DocPdf.Otpath = ".2.4.4.";

                    _session.Save(DocPdf);

                    // Flush writes the insert before the version is set. Clear detaches the
                    // tracked entities, so the Get further down reads the object again.
                    _session.Flush();
                    _session.Clear();
                }
                else
                {
                    // An existing document is marked as being imported while its new version is
                    // attached; its status is reset to NoState afterwards.
                    DocPdf.Status = (int)OperationState.IsBeingImported;
                    _session.Update(DocPdf);
                }


                // Taken from the saved or found object; Post reads it after this function returns.
                DocObjectId = DocPdf.Objectid;

                string DocumentVersionId = null;
                var versionRequest = new SetVersion
                {
                    ObjectId = DocObjectId,
                    VersionOriginalFilename = pdfFilePath
                };
                // The version id returned through the out parameter builds the cache key for this
                // upload.
                connector.Versions.SetVersion(versionRequest, false, out DocumentVersionId);

                var uploadCacheKey = ConstValues.CACHEITEM_FILEUPLOAD_BY_GUID(DocumentVersionId);
                // The cache entry is read and removed at once, so it is used a single time.
                if (CacheHelper.Exists(uploadCacheKey, "CACHEREGION_FILEUPLOAD"))
                {
                    standardUploadCacheObject = CacheHelper.Get<DocumentUploadCacheObject>(uploadCacheKey, "CACHEREGION_FILEUPLOAD");
                    CacheHelper.Remove(uploadCacheKey, "CACHEREGION_FILEUPLOAD");
                }


                if (standardUploadCacheObject != null)
                {

                    // Imports the temp PDF using the metadata held in the cached upload object.
                    connector.DocumentUpload.ImportFile(
                        pdfFilePath,
                        standardUploadCacheObject
                        );


                    _log.InfoFormat($"Documentation created: (new object ID: {DocObjectId})");
                }
                else
                {
                    // Only an error is logged here. The status reset and the access entry below
                    // still run, and no exception is raised.
                    _log.Error("Could not store documentation.");
                }


                // Loaded fresh because the session may have been cleared above.
                var doc_ObjectToUpdate = _session.Get<Objects>(DocObjectId);
                doc_ObjectToUpdate.Status = (int)OperationState.NoState;
                _session.Update(doc_ObjectToUpdate);

                // Gives the session user full access rights on the document, valid for five
                // minutes from now.
                var newAclSecurity = new Aclsecurity
                {
                    Createdusername = _dvUserSession.Userloginname,
                    Datecreated = DateTime.Now,
                    Secobject = doc_ObjectToUpdate.Objectid,
                    Secrule = (int)SecurityRule.NA,
                    Sectype = 4,
                    Validfrom = DateTime.Now,
                    Validto = DateTime.Now.AddMinutes(5),
                    Secright = (int)AccessRights.CreateFullAccessRights().AccessRight,
                    Secuser = _dvUserSession.User,
                    Usercreated = _dvUserSession.User,
                };
                _session.Save(newAclSecurity);

            }, IsolationLevel.ReadUncommitted);
        }
    }

    /// <summary>
    /// Builds an in-memory session for a registered system, using its import group as user and
    /// group, its default culture and both admin flags. When the system is missing, disabled or
    /// deactivated, it logs a warning and returns null.
    /// </summary>
    private Usersessions GetDummyUsersession(int systemReference = 1)
    {
        Usersessions userSession = null;

        var uow = new UnitOfWork();
        UnitOfWorkHelpers.Run(uow, session =>
        {
            var registeredSystem = session.Get<Registeredsystems>(systemReference);
            if (registeredSystem != null && registeredSystem.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Disabled && registeredSystem.Systemstatus != (int)cyravik.Data.Dal.Registeredsystems.RegisteredSystemStatus.Deactivated)
            {
                userSession = new Usersessions
                {
                    CurrentExecutionContext = ExecutionContext.DvImportContext,
                    UiCulture = registeredSystem.Defaultculture,
                    Systemreference = systemReference,
                    User = registeredSystem.Importgroup,
                    Userloginname = "SYSTEM",
                    Usergroup = registeredSystem.Importgroup,
                    Usergroupname = "SYSTEM",
                    IsImportAdmin = 1,
                    IsAdmin = 1,
                };
            }
            else
            {
                _log.WarnFormat("CreateDocumentationService:Trying to call BusinessUserFunctions on non existent system {0}", systemReference);
            }
        }, IsolationLevel.ReadUncommitted);

        return userSession;
    }
}
