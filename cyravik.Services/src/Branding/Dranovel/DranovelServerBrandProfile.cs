/*
 * Builds the Dranovel brand profile, whose restrictions depend on the product edition read from
 * the active server license position. GetRestrictions uppercases that edition and adds entries in
 * layers. A long set of Operation, Always and Never entries goes to every DRATELOR edition other
 * than enterprise, three entries go to the whole family, and edition-specific forbidden object
 * types or an EQMS flag go on top. The startup check refuses to run while a process named
 * "dvService" exists, and initialisation does nothing but report success.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services;
using cyravik.Services.Common;
using System.IO.Compression;

using System.Web;
using cyravik.Services.Licensing;
using log4net;
using ServiceStack;
using System.Collections.Concurrent;
using log4net.Appender;



namespace cyravik.Services.Branding.Dranovel
{
    /// <summary>
    /// Brand profile whose restrictions depend on the licensed product edition; editions outside
    /// the "DRATELOR_" family get an empty restriction set.
    /// </summary>
    public class DranovelServerBrandProfile: IServerBrandProfile
    {
        /// <summary>
        /// Builds a new dictionary on every call from the edition read at that moment.
        /// </summary>
        public Dictionary<string, dvRestriction> GetRestrictions()
        {
            // Uppercasing lets the comparisons below use uppercase literals, so an edition of
            // "dratelor_fibudoc" is treated like "DRATELOR_FIBUDOC"; ToUpper uses the current
            // culture, and a null edition would throw here.
            string sEdition = LicenseChecker.ActiveServerLicensePosition.ProductEdition.ToUpper();

            // Because the comparer ignores case, every key must be unique across all branches that
            // can run together, or Add throws.
            Dictionary<string, dvRestriction> dHash = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);
            // Worked cases: "DRATELOR_FIBUDOC" gets the non-enterprise set, the three family
            // entries and its forbidden object types; "DRATELOR_ENTERPRISE" gets only the three
            // family entries; "OTHER_EDITION" gets nothing.
            if (sEdition.StartsWith("DRATELOR_"))
			{
                // Every DRATELOR edition except DRATELOR_ENTERPRISE loses the admin, access-rule,
                // workflow, cloud gateway and lookup plugin functions listed below, and gets the
                // fixed session and cleanup settings.
                if (!sEdition.Equals("DRATELOR_ENTERPRISE"))
                {
                    // This set adds thirty entries: twenty-five of type Operation, two Always and
                    // three Never, and none has a RestrictionValue.
                    dHash.Add("Admin_SetObjecttype", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_CopyImageResourceContent", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_DeleteImageResourceEntry", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_GetImageResources", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_SetImageResourceContent", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_SetImageResourceEntry", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("LocalAdmin_SetAccessRules", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("LocalAdmin_GetAccessRules", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("LocalAdmin_DeleteAccessRules", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("WorkflowAdmin_DeleteWorkflowModelService", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("WorkflowAdmin_GetAvailableWorkflowActions", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("WorkflowAdmin_GetWorkflowActionConfiguration", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("WorkflowAdmin_GetWorkflowTemplate", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("WorkflowAdmin_SetWorkflowModel", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("CreateNewWorkflowRules", new dvRestriction() { RestrictionType = dvRestrictionType.Always });
                    dHash.Add("AllowMultipleSessions", new dvRestriction() { RestrictionType = dvRestrictionType.Never });
                    dHash.Add("ManageImportUser", new dvRestriction() { RestrictionType = dvRestrictionType.Always });
                    dHash.Add("ImportAdmin_SetImportUser", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("ForbidNewRegisteredSystems", new dvRestriction() { RestrictionType = dvRestrictionType.Never });
                    dHash.Add("Admin_SetCloudServiceGatewayPluginConfiguration", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_GetCloudServiceGatewayPlugins", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_GetCloudServiceGatewayPluginConfigurations", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_GetCloudServiceGatewayPluginConfigurationProperties", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_DeleteCloudServiceGatewayPluginConfiguration", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    // The lookup plugin entries mix the Admin_ and LocalAdmin_ prefixes; each key
                    // is matched ignoring case but otherwise exactly as written.
                    dHash.Add("Admin_SetLookupPluginConfiguration", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_GetLookupPluginsService", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("Admin_DeleteLookupPluginConfiguration", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("LocalAdmin_GetLookupPluginConfigurations", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    dHash.Add("LocalAdmin_GetLookupPluginConfigurationProperties", new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                    // DailyCleanupMyWorkspace appears only in this profile's list, not in the
                    // develop profile's.
                    dHash.Add("DailyCleanupMyWorkspace", new dvRestriction() { RestrictionType = dvRestrictionType.Never });
                }
                // Applies to every DRATELOR edition, enterprise included, and supplies the default
                // user settings as one JSON string; it is passed on verbatim, so it must stay
                // valid JSON with doubled quotes for the verbatim literal.
                dHash.Add("DefaultUsersettings", new dvRestriction() { RestrictionType = dvRestrictionType.Always, RestrictionValue = @"{""Layout"":""actThreeColumnsView"",""ListLayout"":""OneLine"",""TaskListLayout"":""ThreeLine"",""AutoPreview"":true,""navbrowse"":{""collapsed"":false},""navworkspace"":{""collapsed"":false},""navfavorites"":{""collapsed"":true},""navinbox"":{""collapsed"":true},""navusermanagement"":{""collapsed"":true},""westcard"":{},""centercard"":{},""centerTabSouthContainer"":{},""objectlistPageSize"":{""value"":""25""},""centerTabObjectListThreeLines"":{""columns"":[{""id"":""centerTabObjectListcolThumbnail"",""hidden"":false,""width"":58},{""id"":""centerTabObjectListcolStatus"",""hidden"":false,""width"":75},{""id"":""centerTabObjectListcolBasicInformation"",""hidden"":false,""width"":250},{""id"":""centerTabObjectListcolGeneralInformation"",""hidden"":false,""width"":350},{""id"":""centerTabObjectListcolEmail"",""hidden"":false,""width"":350},{""id"":""centerTabObjectListcolDocument"",""hidden"":false,""width"":175},{""id"":""centerTabObjectListcolVoucher"",""hidden"":false,""width"":175},{""id"":""centerTabObjectListcolTransaction"",""hidden"":false,""width"":175},{""id"":""centerTabObjectListcolValidity"",""hidden"":false,""width"":175}]},""centerTabCenterContainer"":{},""centerTabEastContainer"":{},""centerTabObjectListOneLine"":{""columns"":[{""id"":""centerTabObjectListcolThumbnailSmall"",""hidden"":false,""width"":30},{""id"":""centerTabObjectListfldFileextensionThumbnail"",""hidden"":false,""width"":30},{""id"":""centerTabObjectListfldObjectId"",""hidden"":true,""width"":50},{""id"":""centerTabObjectListcolStatusSmall"",""hidden"":false,""width"":150},{""id"":""centerTabObjectListfldName"",""hidden"":false,""width"":150},{""id"":""centerTabObjectListfldDescription"",""hidden"":false,""width"":150},{""id"":""centerTabObjectListfldDatecreated"",""hidden"":false,""width"":120},{""id"":""centerTabObjectListfldCreatedusername"",""hidden"":false,""width"":100},{""id"":""centerTabObjectListfldEditedusername"",""hidden"":false,""width"":100},{""id"":""centerTabObjectListfldDateedited"",""hidden"":false,""width"":120},{""id"":""centerTabObjectListfldFileextension"",""hidden"":false,""width"":100},{""id"":""centerTabObjectListfldBarcode"",""hidden"":false,""width"":100},{""id"":""centerTabObjectListfldVoucherDate"",""hidden"":true,""width"":120},{""id"":""centerTabObjectListfldVoucherType"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldVoucherNumber"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldVoucherExternalNumber"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldVoucherTransKey"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldVoucherTransType"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldValidfrom"",""hidden"":true,""width"":120},{""id"":""centerTabObjectListfldValiduntil"",""hidden"":true,""width"":120},{""id"":""centerTabObjectListfldFilesize"",""hidden"":true,""width"":70},{""id"":""centerTabObjectListfldMailFrom"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldMailTo"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldMailCc"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldMailBcc"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldMailSubject"",""hidden"":true,""width"":100},{""id"":""centerTabObjectListfldMailDate"",""hidden"":true,""width"":120},{""id"":""centerTabObjectListfldObjectType"",""hidden"":false,""width"":100}]}}" });
                // Mapping that is serialised to JSON below; with its single entry it becomes
                // {"BARCODE":"OBJ.BARCODE"}.
                Dictionary<string, string> replacementDictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

                replacementDictionary.Add("BARCODE", "OBJ.BARCODE");
                // ToJson is the ServiceStack extension; the resulting text is stored as the
                // RestrictionValue of a Never entry that every DRATELOR edition receives.
                dHash.Add("ImportFieldMappingReplacement", new dvRestriction() { RestrictionType = dvRestrictionType.Never, RestrictionValue = replacementDictionary.ToJson() });
                // Added for the whole family, enterprise included, with the fixed value
                // "DisplayParent" and an Always type.
                dHash.Add("DvRunQuerySingleResult", new dvRestriction() { RestrictionType = dvRestrictionType.Always, RestrictionValue = "DisplayParent" });

                // ZENRALIA and FIBUDOC are separate editions, so at most one of these two branches
                // runs and ForbiddenObjecttypes is added no more than once; neither is enterprise,
                // so both also received the set above.
                if (sEdition.Equals("DRATELOR_ZENRALIA"))
                {
                    // The value is a comma-separated list of object type integers with no spaces,
                    // passed on as text.
                    dHash.Add("ForbiddenObjecttypes", new dvRestriction() { RestrictionType = dvRestrictionType.Never, RestrictionValue = "6,8,9,11,12,14,16,22,24,28,40,41,42,43,44,45,46,50,51,52,65,66" });
                }
                if (sEdition.Equals("DRATELOR_FIBUDOC"))
                {
                    // This list differs from the ZENRALIA list in both directions, for example 5
                    // appears only here and 22 only there, so editing one list does not carry over
                    // to the other.
                    dHash.Add("ForbiddenObjecttypes", new dvRestriction() { RestrictionType = dvRestrictionType.Never, RestrictionValue = "5,6,8,9,11,12,14,16,24,28,40,41,43,44,45,46,50,51,52,63,65,66" });
                }
                // Either EQMS or PROFI adds an Always flag with no value; neither is enterprise,
                // so these editions also carry the non-enterprise set.
                if ((sEdition.Equals("DRATELOR_EQMS"))
                    ||(sEdition.Equals("DRATELOR_PROFI")))
                {
                    dHash.Add("EqmsConfiguration", new dvRestriction() { RestrictionType = dvRestrictionType.Always });
                }
            }
            return dHash;
        }


        /// <summary>
        /// Same check as the develop profile: any process named "dvService" makes the result false
        /// with an explanatory message, otherwise the message is null.
        /// </summary>
        public bool StartupCheck(out string message)
        {
            // GetProcessesByName takes the name without an ".exe" extension and looks only at the
            // local machine.
            var processes = System.Diagnostics.Process.GetProcessesByName("dvService");
            if (processes.Length > 0)
            {
                message = "Found running process of an old server. Please uninstall old product first.";
            }
            else
            {
                message = null;
            }
            // The result and the message derive from one snapshot of the process list, so they
            // always agree.
            return processes.Length == 0;
        }

        /// <summary>
        /// Performs no setup and always reports success, unlike the develop profile, which creates
        /// an API authentication configuration at this step.
        /// </summary>
        public bool Initialisation()
        {
            bool initializationResult = true;

            return initializationResult;
        }
        /// <summary>
        /// Logger under the shared "cyravik.Server" name, the same logger name that every brand
        /// profile here uses.
        /// </summary>
        protected ILog _log = LogManager.GetLogger("cyravik.Server");
    }
}
