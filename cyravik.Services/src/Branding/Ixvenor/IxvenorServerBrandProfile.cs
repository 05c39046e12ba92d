/*
 * Supplies the server's edition-specific restrictions and a startup check. GetRestrictions reads
 * the active licence's product edition on each call and, only for an edition beginning with the
 * Ixvenor prefix, fills a fresh map that ties action names to a restriction kind and sometimes an
 * extra value string. StartupCheck looks for a running process with a fixed name and refuses
 * startup while one exists. Initialisation does no work and reports success. The class keeps no
 * state between calls apart from a logger field.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Common;
using cyravik.Data;
using cyravik.Services.Licensing;
using System.Diagnostics;

namespace cyravik.Services.Branding.Ixvenor
{
    /// <summary>
    /// Server brand profile for the Ixvenor edition. Its restrictions apply only when the active
    /// licence edition starts with "IXVENOR_"; under any other licence the profile adds nothing.
    /// </summary>
    public class IxvenorServerBrandProfile : IServerBrandProfile
    {
        /// <summary>
        /// The logger is fetched by the fixed name "cyravik.Server" and not by type. It is
        /// protected, so subclasses log to the same logger.
        /// </summary>
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Builds a new map on every call, keyed by action name. Under a non-Ixvenor licence the
        /// map comes back empty rather than null.
        /// </summary>
        public Dictionary<string, dvRestriction> GetRestrictions()
        {
            // The edition is upper-cased before the prefix test, so an edition of "ixvenor_x"
            // also matches "IXVENOR_".
            String edition = LicenseChecker.ActiveServerLicensePosition.ProductEdition.ToUpper();
            // The map ignores case, so a caller can look up "admin_setobjecttype" and still find
            // the entry. Add throws on a duplicate key, and keys that differ only in case count as
            // duplicates, so each key below must stay unique.
            Dictionary<string, dvRestriction> retval = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);
            
            // Under any other edition this block is skipped and the empty map from above is
            // returned.
            if (edition.StartsWith("IXVENOR_"))
            {
                // Keys built from dvAction use the enum member's name. Renaming an enum member
                // therefore changes the key that callers must look up.
                retval.Add(dvAction.Admin_SetObjecttype.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add(dvAction.Admin_CopyImageResourceContent.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add(dvAction.Admin_DeleteImageResourceEntry.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add(dvAction.Admin_GetImageResources.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation});

                retval.Add(dvAction.Admin_SetImageResourceContent.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add(dvAction.Admin_SetImageResourceEntry.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                // The workflow-admin actions get the same Operation restriction as the
                // image-resource admin actions above.
                retval.Add(dvAction.WorkflowAdmin_DeleteWorkflowModelService.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                
                retval.Add(dvAction.WorkflowAdmin_GetAvailableWorkflowActions.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                
                retval.Add(dvAction.WorkflowAdmin_GetWorkflowActionConfiguration.ToString(),
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                
                retval.Add(dvAction.WorkflowAdmin_GetWorkflowTemplate.ToString(),
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                
                retval.Add(dvAction.WorkflowAdmin_SetWorkflowModel.ToString(),
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation }); ;
                
                retval.Add(dvAction.WorkflowAdmin_GetWorkflowRolesGrid.ToString(),
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                
                retval.Add(dvAction.WorkflowAdmin_SetWorkflowRoleAssignments.ToString(),
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });
                
                // These entries use other restriction kinds: InactiveButAvailable here, and
                // Disabled for setting the import user just below.
                retval.Add(dvAction.CreateNewWorkflowRules.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.InactiveButAvailable });
                
                retval.Add(dvAction.ImportAdmin_SetImportUser.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Disabled });

                // The extended and plain access-rule actions for local administrators are also
                // restricted at the Operation level.
                retval.Add(dvAction.LocalAdmin_SetExtendedAccessRule.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add(dvAction.LocalAdmin_DeleteExtendedAccessRules.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add(dvAction.LocalAdmin_GetExtendedAccessRules.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add(dvAction.LocalAdmin_SetAccessRules.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add(dvAction.ManageImportUser.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.InactiveButAvailable });

                // GenerateUniquePassword is the only enum-keyed entry given the Hidden kind.
                retval.Add(dvAction.GenerateUniquePassword.ToString(), 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Hidden });

                // Besides the restriction kind, this entry carries a JSON object of layout,
                // navigation-panel and column settings in RestrictionValue. The string is stored
                // exactly as written; nothing in this method parses or checks it.
                retval.Add(dvAction.DefaultUsersettings.ToString(), 
                    new dvRestriction()
                    {
                        RestrictionType = dvRestrictionType.InactiveButAvailable,
                        // how to find manipulate the value:
                        // Inspect the HTTP traffic between webClient and server when performing an action (like hiding or reorder views or columns) in the user interface
                        RestrictionValue = "{\"Layout\":\"actThreeColumnsView\",\"ListLayout\":\"OneLine\",\"TaskListLayout\":\"ThreeLine\",\"AutoPreview\":true,\"navbrowse\":{\"collapsed\":false},\"navworkspace\":{\"collapsed\":false},\"navfavorites\":{\"collapsed\":true},\"navinbox\":{\"collapsed\":true},\"navusermanagement\":{\"collapsed\":true},\"westcard\":{},\"centercard\":{},\"centerTabSouthContainer\":{},\"objectlistPageSize\":{\"value\":\"25\"},\"centerTabObjectListThreeLines\":{\"columns\":[{\"id\":\"centerTabObjectListcolThumbnail\",\"hidden\":false,\"width\":58},{\"id\":\"centerTabObjectListcolStatus\",\"hidden\":false,\"width\":75},{\"id\":\"centerTabObjectListcolBasicInformation\",\"hidden\":false,\"width\":250},{\"id\":\"centerTabObjectListcolGeneralInformation\",\"hidden\":false,\"width\":350},{\"id\":\"centerTabObjectListcolEmail\",\"hidden\":false,\"width\":350},{\"id\":\"centerTabObjectListcolDocument\",\"hidden\":false,\"width\":175},{\"id\":\"centerTabObjectListcolVoucher\",\"hidden\":false,\"width\":175},{\"id\":\"centerTabObjectListcolTransaction\",\"hidden\":false,\"width\":175},{\"id\":\"centerTabObjectListcolValidity\",\"hidden\":false,\"width\":175}]},\"centerTabCenterContainer\":{},\"centerTabEastContainer\":{},\"centerTabObjectListOneLine\":{\"columns\":[{\"id\":\"centerTabObjectListcolThumbnailSmall\",\"hidden\":false,\"width\":30},{\"id\":\"centerTabObjectListfldFileextensionThumbnail\",\"hidden\":false,\"width\":30},{\"id\":\"centerTabObjectListfldObjectId\",\"hidden\":true,\"width\":50},{\"id\":\"centerTabObjectListcolStatusSmall\",\"hidden\":false,\"width\":150},{\"id\":\"centerTabObjectListfldName\",\"hidden\":false,\"width\":150},{\"id\":\"centerTabObjectListfldDescription\",\"hidden\":false,\"width\":150},{\"id\":\"centerTabObjectListfldDatecreated\",\"hidden\":false,\"width\":120},{\"id\":\"centerTabObjectListfldCreatedusername\",\"hidden\":false,\"width\":100},{\"id\":\"centerTabObjectListfldEditedusername\",\"hidden\":false,\"width\":100},{\"id\":\"centerTabObjectListfldDateedited\",\"hidden\":false,\"width\":120},{\"id\":\"centerTabObjectListfldFileextension\",\"hidden\":false,\"width\":100},{\"id\":\"centerTabObjectListfldBarcode\",\"hidden\":false,\"width\":100},{\"id\":\"centerTabObjectListfldVoucherDate\",\"hidden\":true,\"width\":120},{\"id\":\"centerTabObjectListfldVoucherType\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldVoucherNumber\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldVoucherExternalNumber\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldVoucherTransKey\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldVoucherTransType\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldValidfrom\",\"hidden\":true,\"width\":120},{\"id\":\"centerTabObjectListfldValiduntil\",\"hidden\":true,\"width\":120},{\"id\":\"centerTabObjectListfldFilesize\",\"hidden\":true,\"width\":70},{\"id\":\"centerTabObjectListfldMailFrom\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldMailTo\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldMailCc\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldMailBcc\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldMailSubject\",\"hidden\":true,\"width\":100},{\"id\":\"centerTabObjectListfldMailDate\",\"hidden\":true,\"width\":120},{\"id\":\"centerTabObjectListfldObjectType\",\"hidden\":false,\"width\":100}]}}"
                    });

                // From here on, keys are string literals rather than dvAction names, so a typo in
                // them is not caught at compile time.
                retval.Add("DvRunQuerySingleResult",
                    new dvRestriction()
                    {
                        RestrictionType = dvRestrictionType.InactiveButAvailable,
                        RestrictionValue = "DisplayParent"
                    });

                // The three ids are local constants used only to build the value string below.
                const int DOC_GED_DOCUMENT = 670;
                const int VOU_GED_VOUCHER = 671;
                const int TRN_GED_TRANSACTION = 672;
                // Example output: "670-1,0,3;671-1,0,3;672-1,0,3".
                // Entries are split by ';', and each id is split from its client types by '-'.
                string value = string.Format("{0}-{3},{4},{5};{1}-{3},{4},{5};{2}-{3},{4},{5}",
                               DOC_GED_DOCUMENT, VOU_GED_VOUCHER, TRN_GED_TRANSACTION,
                               dvClientTypes.Web, dvClientTypes.Desktop, dvClientTypes.Console);

                // The combination string is stored as the value of a Hidden restriction, so it
                // reaches consumers as data rather than as a visible setting.
                retval.Add("AllowedClientTypeCombinationsForSingleSession",
                   new dvRestriction() { RestrictionType = dvRestrictionType.Hidden,
                       RestrictionValue = value
                   });

                // The download-management operations all get the Operation kind.
                retval.Add("DeleteDownloads", 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add("GetDownloadOperations", 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add("GetDownloadRecipients", 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add("GetDownloads", 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                retval.Add("SetDownload", 
                    new dvRestriction() { RestrictionType = dvRestrictionType.Operation });

                // The last three entries, for document retrieval, export and download, use
                // InactiveOrUnavailable.
                retval.Add("GetDocument", 
                    new dvRestriction() { RestrictionType = dvRestrictionType.InactiveOrUnavailable });

                retval.Add("GetExportSet", 
                    new dvRestriction() { RestrictionType = dvRestrictionType.InactiveOrUnavailable });

                retval.Add("DownloadDoc", 
                    new dvRestriction() { RestrictionType = dvRestrictionType.InactiveOrUnavailable });
            }

            // Callers get a new instance on each call, so changes they make to it do not affect
            // later calls.
            return retval;
        }

        /// <summary>
        /// GetProcessesByName matches the process name without its extension and searches only the
        /// local machine. The method returns true, with message set to null, only when no such
        /// process is found. If one or more are found, it returns false and message holds the text
        /// for the user.
        /// </summary>
        public bool StartupCheck(out string message)
        {
            // check if an old dvserver was installed before. Then the user needs to clean up his system
            Process[] p = Process.GetProcessesByName("dvService");
            if (p.Length > 0)
                message = "Found running process of an old server. Please uninstall old product first.";
            else message = null;
            // The result is derived from the same array length as the message, so the returned
            // flag and the message always agree.
            return (p.Length==0);
        }

        /// <summary>
        /// Always returns true and has no side effects, so this profile never blocks
        /// initialisation.
        /// </summary>
        public bool Initialisation()
        {
            return true;
        }

    }
}
