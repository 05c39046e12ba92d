/*
 * Reports patient documents from the document store to an external database by calling the stored
 * procedure spCk_UpdatePostbuch for each relevant document. Init finds an XML settings file
 * relative to the plugin assembly and loads the settings into `_settings`; only when that file
 * exists does it subscribe to upload-finished events. Both the upload handler and ProcessResponse,
 * after a SetParent request, walk up the parent chain to the enclosing patient file and then pass
 * the document and that patient file to UpdatePostBuch. When settings change or are absent,
 * CheckForPluginConfiguration deletes this plugin's registered configurations for a system that
 * has no entry in the settings.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.OperationPlugin;
using cyravik.Contract.Plugins.OperationPlugin;
using cyravik.Contract.Plugins.OperationPlugin.OperationEvents;
using dratelor.zenralia.Common.Helper;
using dratelor.zenralia.Common.Settings;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;

namespace dratelor.zenralia.OperationPlugin
{
    /// <summary>
    /// The class name given here is the value CheckForPluginConfiguration matches against
    /// Operationpluginclass when it looks up this plugin's stored configurations.
    /// </summary>
    [OperationPluginInfo(
    OperationPluginClass = "dratelor.zenralia.OperationPlugin",
    OperationPluginName = "dratelor.zenralia.OperationPlugin",
    OperationPluginDescription = "dratelor zenralia Plugin zum Aufruf von UpdatePostbuch")]

    public class OperationPlugin : IOperationPlugin
    {
        #region Constants

        /// <summary>
        /// Object type of a patient file; GetPatientenAkte stops climbing the parent chain when it
        /// reaches an object of this type.
        /// </summary>
        private const int OT_PATIENT_CK = 63;
        private const int OTD_PATIENTNUMMER = 200;
        /// <summary>
        /// Key into the document's ExSA attributes holding the document GUID; a missing or empty
        /// entry marks a document that has not yet been reported, and it is sent as NULL.
        /// </summary>
        private const int OTD_PATIENT_DOK_GUID = 208;
        /// <summary>
        /// Object type of a patient document; only objects of this type are reported, both on
        /// upload and after a move.
        /// </summary>
        private const int OT_PATIENT_DOK = 47;

        #endregion

        #region Private Members

        /// <summary>
        /// Stays null when the settings file is missing; _settingsHelper_ConfigurationChanged
        /// checks for that before reading.
        /// </summary>
        private SettingsHelper _settingsHelper = null;

        /// <summary>
        /// Loaded settings; UpdatePostBuch refuses to report while this is null.
        /// </summary>
        private CKSettings _settings = null;
        
        private Dictionary<int, CKSystemSettings> _systemSettings = null;

        /// <summary>
        /// Kept from Init because the settings-change handler and ProcessResponse later need its
        /// Config.Systemreference.
        /// </summary>
        private OperationPluginConfig _config = null;

        #endregion

        #region IOperationPlugin Members

        /// <summary>
        /// `_config` is assigned first because the direct call to the change handler below, and
        /// CheckForPluginConfiguration, both read `_config.Config.Systemreference`.
        /// </summary>
        public void Init(OperationPluginConfig cfg)
        {
            // Configuration merken.
            _config = cfg;

            // The settings path is derived from the assembly location: for an assembly in
            // X\A\B\plugin.dll, the directory is B and two parents up is X, so the file is
            // X\dratelor.AutoProfiler\Dispatchers\dratelor.zenralia.settings.xml.
            var pluginAssemblyFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            var installationPath = pluginAssemblyFileInfo.Directory.Parent.Parent;
            var profilerPath = new DirectoryInfo(Path.Combine(installationPath.FullName, "dratelor.AutoProfiler"));
            var dispatchersPath = new DirectoryInfo(Path.Combine(profilerPath.FullName, "Dispatchers"));
            var fileName = Path.Combine(dispatchersPath.FullName, "dratelor.zenralia.settings.xml");
            
            if (File.Exists(fileName))
            {
                _settingsHelper = new SettingsHelper(fileName);
                // Subscribing before the manual call below means later edits to the file reload
                // the settings through the same handler.
                _settingsHelper.ConfigurationChanged += _settingsHelper_ConfigurationChanged;
                // The handler is invoked once by hand so that settings are read and the
                // configuration check runs now, instead of only after a change notification.
                _settingsHelper_ConfigurationChanged(this, new EventArgs());

                // Uploads are handled only when a settings file was found; without one the plugin
                // logs a warning and reacts to nothing but SetParent responses.
                OperationPluginHost.DocumentUploadFinished += OperationPluginHost_DocumentUploadFinished;
                OperationPluginHost.Log.Info("Sucessfully loaded zenralia operation plugin (UpdatePostbuch)");
            }
            else
            {
                // With no settings file, `_settings` is still null, so the lookup inside
                // CheckForPluginConfiguration fails and is swallowed, and any stored
                // configurations of this plugin for the system get removed.
                CheckForPluginConfiguration(_config.Config.Systemreference);
                OperationPluginHost.Log.Warn("Could not load zenralia operation plugin (UpdatePostbuch). No settings file found.");
            }
        }

        #endregion

        #region Eventhandling

        /// <summary>
        /// Reacts to every finished upload but passes on only patient documents that either lack a
        /// document GUID or were created by the barcode scan with the interface version comment; a
        /// document that already carries a GUID and came from any other source is skipped.
        /// </summary>
        private void OperationPluginHost_DocumentUploadFinished(object sender, DocumentUploadFinishedEventArgs e)
        {
            if (e != null && e.DtoObject != null && e.DtoObject.Objecttype == OT_PATIENT_DOK &&
                ((!e.DtoObject.ExSA.ContainsKey(OTD_PATIENT_DOK_GUID) || string.IsNullOrEmpty(e.DtoObject.ExSA[OTD_PATIENT_DOK_GUID].Value)) || (e.DtoVersion != null && string.Equals(e.DtoVersion.Versioncomment, "dratelor Barcodescan mit zenralia-Schnittstelle"))))
            {
                OperationPluginHost.Log.DebugFormat("Patientenakte wird gesucht.");
                // Null means the parent chain ended without reaching a patient file, and then
                // nothing is reported.
                var patientenAkte = GetPatientenAkte(e.DtoObject);
                if (patientenAkte != null)
                {
                    OperationPluginHost.Log.DebugFormat("Patient {0} gefunden.", patientenAkte.Name);
                    OperationPluginHost.Log.DebugFormat("Postbuch wird aktualisiert.");
                    UpdatePostBuch(e.DtoObject, patientenAkte, e.DtoVersion);
                }
            }
        }

        /// <summary>
        /// Climbs the hierarchy recursively, one API call per level; for example, a document whose
        /// parent is a folder whose parent is a patient file takes two fetches. It returns null
        /// when an object has no parent (Parentobject of 0 or less) or a parent fetch gives no
        /// result.
        /// </summary>
        private dtoObjects GetPatientenAkte(dtoObjects obj)
        {
            if (obj.Objecttype == OT_PATIENT_CK)
            {
                // Patientenakte gefunden
                return obj;
            }
            else
            {
                // Patientenakte ggf. in der Höhe weitersuchen
                if (obj.Parentobject > 0)
                {
                    // The parent is fetched within the same system reference as the child object.
                    GetObjectResponse parentObj = OperationPluginHost.RunApiMethod<GetObjectResponse>(new GetObject() { ObjectId = obj.Parentobject }, obj.Systemreference) as GetObjectResponse;
                    if (parentObj != null && parentObj.ResultObject != null)
                    {
                        return GetPatientenAkte(parentObj.ResultObject);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the API gives no response object or no result object, so callers test
        /// for null rather than catching errors.
        /// </summary>
        private dtoObjects GetObject(int objectId, int systemReference)
        {
            dtoObjects obj = null;
            GetObjectResponse parentObj = OperationPluginHost.RunApiMethod<GetObjectResponse>(new GetObject() { ObjectId = objectId }, systemReference) as GetObjectResponse;
            if (parentObj != null && parentObj.ResultObject != null)
            {
                obj = parentObj.ResultObject;
            }
            return obj;
        }

        /// <summary>
        /// Calls the stored procedure once per document with the system mapping, GUID, ids, date,
        /// remark, name, kind and creator. A null `ver` means the call came from a move, so the
        /// date falls back to the object's creation date. Database errors are logged with the
        /// object id and swallowed, so the calling event or request carries on.
        /// </summary>
        private void UpdatePostBuch(dtoObjects obj, dtoObjects patObj, dtoVersions ver)
        {
            if (_settings == null)
            {
                OperationPluginHost.Log.WarnFormat("Keine Einstellungen geladen. Postbuch wird nicht aktualisiert.");
                return;
            }
            // ID des Mandanten im zenralia-System raussuchen
            CKSystemSettings systemSetting = _settings.SystemSettings.FirstOrDefault(s => s.DratelorSystemId == obj.Systemreference);

            // The deactivation switch takes priority: nothing is written even when a matching
            // system entry exists.
            if (_settings.CKDeactivatePostbuch == true)
            {
                OperationPluginHost.Log.WarnFormat("Achtung! Postbucheinträge wurden vorübergehend deaktiviert. Postbuch wird nicht aktualisiert.");
            }
            else if (systemSetting != null)
            {
                // Server and database name come from the settings; the login is fixed in the
                // string.
                var connectionString = string.Format("Server={0};Database={1};User Id=ckpu;Password=PASSWORD_PLACEHOLDER;Application Name=dratelor;", _settings.CKDbInstance, _settings.CKDbName);
                var conn = new SqlConnection(connectionString);
                try
                {
                    // Opening happens inside try, so a connection failure is logged like a
                    // procedure failure, and finally still closes and disposes the connection.
                    conn.Open();
                    using (var cmd = new SqlCommand("[ckexternpu].[spCk_UpdatePostbuch]", conn))
                    {
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;

                        var paramMandant = cmd.CreateParameter();
                        paramMandant.ParameterName = "@MandantId";
                        paramMandant.DbType = System.Data.DbType.Int32;
                        // The mandant id is sent only when the settings list more than one system;
                        // for example, with entries for systems 2 and 3, a document from system 3
                        // sends that entry's ZenraliaSystemId, while with a single entry NULL is
                        // sent.
                        if (_settings.SystemSettings.Count() > 1)
                        {
                            paramMandant.Value = systemSetting.ZenraliaSystemId;
                        }
                        else
                        {
                            // Es wird immer NULL angegeben, weil es entweder nur einen Mandanten unter CK gibt oder kein ZenraliaMandant in den Properties im dratelor-Server hinterlegt wurde - Beides ist OK so.
                            paramMandant.Value = DBNull.Value;
                        }
                        cmd.Parameters.Add(paramMandant);
                        OperationPluginHost.Log.DebugFormat("Mandant:{0}", paramMandant.Value);
                        var paramDocument = cmd.CreateParameter();
                        paramDocument.ParameterName = "@DocumentGuid";
                        paramDocument.DbType = System.Data.DbType.String;
                        // Same missing-or-empty test as in the upload handler; either case is sent
                        // as NULL, so the procedure receives no GUID.
                        if (!obj.ExSA.ContainsKey(OTD_PATIENT_DOK_GUID) || string.IsNullOrEmpty(obj.ExSA[OTD_PATIENT_DOK_GUID].Value))
                        {
                            paramDocument.Value = DBNull.Value;
                            OperationPluginHost.Log.DebugFormat("Postbuch. Keine CKGUID im Objekt hinterlegt.");
                        }
                        else
                        {
                            paramDocument.Value = obj.ExSA[OTD_PATIENT_DOK_GUID].Value;
                        }
                        OperationPluginHost.Log.DebugFormat("CKGUID:{0}", paramDocument.Value);
                        cmd.Parameters.Add(paramDocument);
                        var paramDocumentId = cmd.CreateParameter();
                        paramDocumentId.ParameterName = "@DocumentId";
                        paramDocumentId.DbType = System.Data.DbType.Int32;
                        paramDocumentId.Value = obj.Objectid;
                        cmd.Parameters.Add(paramDocumentId);
                        OperationPluginHost.Log.DebugFormat("DocumentId:{0}", paramDocumentId.Value);
                        var paramPatientId = cmd.CreateParameter();
                        paramPatientId.ParameterName = "@PatientId";
                        paramPatientId.DbType = System.Data.DbType.Int32;
                        // Patient number comes from the patient file found by the parent walk, not
                        // from the document.
                        paramPatientId.Value = patObj.ExNA[OTD_PATIENTNUMMER].Value;
                        cmd.Parameters.Add(paramPatientId);
                        OperationPluginHost.Log.DebugFormat("PatientId:{0}", paramPatientId.Value);
                        var paramDate = cmd.CreateParameter();
                        paramDate.ParameterName = "@Datum";
                        // The Date type means only the calendar date is sent; the version's
                        // creation date is preferred because it is the one tied to this upload.
                        paramDate.DbType = System.Data.DbType.Date;
                        if (ver != null)
                        {
                            paramDate.Value = Convert.ToDateTime(ver.Datecreated);
                        }
                        else
                        {
                            paramDate.Value = Convert.ToDateTime(obj.Datecreated);
                        }
                        cmd.Parameters.Add(paramDate);
                        OperationPluginHost.Log.DebugFormat("Datum:{0}", paramDate.Value);
                        var paramCaption = cmd.CreateParameter();
                        paramCaption.ParameterName = "@Bemerkung";
                        paramCaption.DbType = System.Data.DbType.String;
                        // An empty description is sent as NULL rather than as an empty string.
                        if (string.IsNullOrEmpty(obj.Description))
                        {
                            paramCaption.Value = DBNull.Value;
                        }
                        else
                        {
                            paramCaption.Value = obj.Description;
                        }
                        cmd.Parameters.Add(paramCaption);
                        OperationPluginHost.Log.DebugFormat("Bemerkung:{0}", paramCaption.Value);

                        var paramName = cmd.CreateParameter();
                        paramName.ParameterName = "@Name";
                        paramName.DbType = System.Data.DbType.String;
                        paramName.Value = obj.Name;
                        cmd.Parameters.Add(paramName);
                        OperationPluginHost.Log.DebugFormat("Name:{0}", paramName.Value);

                        // The kind code defaults to 'D'. The barcode version comment yields 'B',
                        // and otherwise the extension decides: PDF gives 'P', Word formats give
                        // 'W' and the listed image formats give 'G'. The match is case-sensitive,
                        // so "pdf" in lower case stays 'D'.
                        char art = 'D';
                        if (ver != null && !string.IsNullOrEmpty(ver.Versioncomment) && ver.Versioncomment.Equals("dratelor Barcodescan mit zenralia-Schnittstelle"))
                        {
                            art = 'B';
                        }
                        else
                        {
                            switch (obj.Fileextension)
                            {
                                case "PDF":
                                    {
                                        art = 'P';
                                        break;
                                    }
                                case "DOC":
                                case "DOCX":
                                case "DOT":
                                case "DOTX":
                                    {
                                        art = 'W';
                                        break;
                                    }
                            case "JPG":
                            case "TIF":
                            case "TIFF":
                            case "BMP":
                            case "PNG":
                            case "GIF":
                                    {
                                        art = 'G';
                                        break;
                                    }
                            }
                        }
                        var paramArt = cmd.CreateParameter();
                        paramArt.ParameterName = "@Art";
                        paramArt.DbType = System.Data.DbType.String;
                        // The char is assigned as the value of a String parameter, so one
                        // character is sent.
                        paramArt.Value = art;
                        cmd.Parameters.Add(paramArt);
                        OperationPluginHost.Log.DebugFormat("Art:{0}", paramArt.Value);

                        var paramErsteller = cmd.CreateParameter();
                        paramErsteller.ParameterName = "@Ersteller";
                        paramErsteller.DbType = System.Data.DbType.String;
                        // The creator's user name goes through Truncate with a limit of 20 before
                        // it is sent.
                        paramErsteller.Value = obj.Createdusername.Truncate(20);
                        cmd.Parameters.Add(paramErsteller);
                        OperationPluginHost.Log.DebugFormat("Ersteller:{0}", paramErsteller.Value);

                        // The procedure's result is not read; success is only logged at debug
                        // level.
                        cmd.ExecuteNonQuery();
                        OperationPluginHost.Log.DebugFormat("Postbuch aktualisiert.");
                    }
                }
                catch (Exception ex)
                {
                    var errorMessage = string.Format("Melden des Dokuments {0} an CK fehlgeschlagen. Fehler beim Zugriff auf die Stored Procedure 'spCk_UpdatePostbuch'. Details: {1}", obj.Objectid, ex.Message);
                    OperationPluginHost.Log.Error(errorMessage);
                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            else
            {
                // Reached when the settings contain no entry for the document's system, as long as
                // reporting is not deactivated.
                OperationPluginHost.Log.ErrorFormat("Es konnte kein Zenralia-Mandant für den dratelor-Mandanten {0} gefunden werden", obj.Systemreference);
            }
        }

        #endregion

        #region IOperationPlugin Members

        /// <summary>
        /// cyravik ruft diese Operation auf wenn das Plugin wieder entladen wird
        /// </summary>
        public void UnInit()
        {
           // Only the upload subscription is removed; the settings-change subscription made in
           // Init stays in place.
           OperationPluginHost.DocumentUploadFinished -= OperationPluginHost_DocumentUploadFinished;
        }

        /// <summary>
        /// cyravik ruft diese Operation auf bevor das Probjekt, welches diese Operation implementiert,
        /// einen cyravik-API-Request ausführt.
        /// </summary>
        /// <param name="request">Der HTTP-Request</param>
        /// <param name="response">Die HTTP-Response für cyravik Zwecke</param>
        /// <param name="dtoRequest">Der DTO-Request</param>
        public void ProcessRequest(IRequest request, IResponse response, Object dtoRequest)
        {
        }
        /// <summary>
        /// cyravik ruft diese Operation auf bevor das Probjekt, welches diese Operation implementiert,
        /// die Antwort auf den cyravik-API-Request von cyravik zum Client schickt
        /// </summary>
        /// <param name="request">Der HTTP-Request</param>
        /// <param name="response">Die HTTP-Response für cyravik Zwecke</param>
        /// <param name="dtoRequest">Der DTO-Request</param>
        /// <param name="dtoResponse">Die DTO-Response</param>
        public void ProcessResponse(IRequest request, IResponse response, Object dtoRequest, Object dtoResponse)
        {
            // Only move requests are handled: every moved object of the patient document type
            // below the new parent is reported again with its new patient file.
            if (dtoRequest is SetParent)
            {
                SetParent setParentRequest = dtoRequest as SetParent;
                SetParentResponse setParentResponse = dtoResponse as SetParentResponse;

                // Lookups use the plugin's configured system reference, not a value from the
                // request.
                var parentObj = GetObject(setParentRequest.NewParentObject, _config.Config.Systemreference);
                // Resolved once for the new parent, so all moved objects share the same patient
                // file.
                var patObj = parentObj != null ? GetPatientenAkte(parentObj) : null;
                if (patObj != null)
                {
                    foreach (int objId in setParentRequest.ObjectIds)
                    {
                        var obj = GetObject(objId, _config.Config.Systemreference);
                        if (obj != null && obj.Objecttype == OT_PATIENT_DOK)
                        {
                            // Passing null for the version makes UpdatePostBuch use the object's
                            // own creation date and rules out kind 'B'.
                            UpdatePostBuch(obj, patObj, null);
                        }
                    }
                }
                else
                {
                    OperationPluginHost.Log.ErrorFormat("Patientenakte für Objekt {0} konnte nicht ermittelt werden", setParentRequest.NewParentObject);
                }
            }
        }

        #endregion
        #region IOperationPlugin-Properties

        /// <summary>
        /// Init, the handlers and every API and log call go through this host, so it needs a value
        /// before Init runs.
        /// </summary>
        public IOperationPluginHost OperationPluginHost
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Rereads the whole settings file on each change, then rechecks whether this plugin's
        /// configuration still matches a system entry.
        /// </summary>
        private void _settingsHelper_ConfigurationChanged(object sender, EventArgs e)
        {
            if (_settingsHelper != null)
            {
                _settings = _settingsHelper.ReadSettings();

                CheckForPluginConfiguration(_config.Config.Systemreference);
            }
        }

        /// <summary>
        /// For a positive system reference, it loads all stored plugin configurations and keeps
        /// those with this plugin's class and that system. When the settings have no entry for the
        /// system, those configurations are deleted. For example, settings for systems 2 and 3 with
        /// registeredSystem 4 remove the configurations for 4.
        /// </summary>
        private void CheckForPluginConfiguration(int registeredSystem)
        {
            if (registeredSystem > 0)
            {
                // The listing and the deletion are both requested with system reference 1,
                // whatever the registered system is.
                Admin_GetOperationPluginConfigurationsResponse ap = OperationPluginHost.RunApiMethod<Admin_GetOperationPluginConfigurationsResponse>(new Admin_GetOperationPluginConfigurations(), 1) as Admin_GetOperationPluginConfigurationsResponse;
                var pluginDtos = new List<dtoOperationpluginconfiguration>();

                if (ap != null && ap.ResultList != null)
                {
                    pluginDtos = ap.ResultList.Where(x => x.Operationpluginclass == "dratelor.zenralia.OperationPlugin" && x.Systemreference == registeredSystem).ToList();
                }

                CKSystemSettings systemSetting = null;
                // The empty catch covers a null `_settings` (no settings file) or a null list,
                // leaving systemSetting null so that deletion follows.
                try
                {
                    systemSetting = _settings.SystemSettings.Where(x => x.DratelorSystemId == registeredSystem).FirstOrDefault();
                }
                catch (Exception)
                {
                }

                if (systemSetting == null)
                {
                    if (pluginDtos.Count > 0)
                    {
                        // A failed deletion is only logged at debug level, so the check never
                        // stops Init or a settings reload.
                        try
                        {
                            Admin_DeleteOperationPluginConfigurationResponse deleteResponse;
                            deleteResponse = OperationPluginHost.RunApiMethod<Admin_DeleteOperationPluginConfigurationResponse>(new Admin_DeleteOperationPluginConfiguration() { OperationPluginConfigurationId = pluginDtos.Select(x => x.Configurationid).ToList() }, 1) as Admin_DeleteOperationPluginConfigurationResponse;
                            OperationPluginHost.Log.InfoFormat("Removed dratelor.zenralia.OperationPluginConfiguration for registeredsystem {0}", registeredSystem);
                        }
                        catch (Exception)
                        {
                            OperationPluginHost.Log.DebugFormat("Could not find dratelor.zenralia.OperationPluginConfiguration for registeredsystem {0}", registeredSystem);
                        }
                    }
                }
            }
        }
    }
}
