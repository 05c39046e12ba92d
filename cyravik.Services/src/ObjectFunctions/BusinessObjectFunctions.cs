/*
 * Validates and persists object records. SetObject checks the type, name, version arguments,
 * system reference, user and group uniqueness, admin-group rights, key fields and required
 * standard fields. It then hands the record to CreateNewObject for a new id or EditObject for an
 * existing one, and afterwards attaches a document version and refreshes security caches and
 * sessions for users and groups. Both write paths copy values through
 * CopyStandardObjectProperties, CopyDetailObjectProperties and CopyAdvancedObjectProperties; the
 * last runs autocalc, user-account defaults, secured-content encryption and required and format
 * checks. EditObject hands parent changes to SetParent, and ActiveUserSession's execution context
 * decides whether rule-based access checks run or import context reads records with full rights.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.ServerEvents;
using cyravik.Data.Dal;
using cyravik.Licensing;
using cyravik.Services.AuthenticationModule;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Common;
using cyravik.Services.Constraints;
using cyravik.Services.Helper;
using cyravik.Services.Helper.SecuredContent;
using cyravik.Services.History;
using cyravik.Services.Security;
using NHibernate.Criterion;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using InvalidOperationException = cyravik.Contract.Exceptions.InvalidOperationException;

namespace cyravik.Services.ObjectFunctions
{
    /// <summary>
    /// Write paths for object records, built on the inherited session, Business helpers and
    /// ActiveUserSession. Most methods branch on ActiveUserSession.CurrentExecutionContext.
    /// UserContext asks the rule-based security for rights, while DvImportContext loads records
    /// straight from the session with full access rights. Failures are raised as exceptions that
    /// carry a localized message, looked up by a section and a key, and the current login name.
    /// </summary>
    internal class BusinessObjectFunctions : BusinessBase
    {
        internal BusinessObjectFunctions(BusinessContext context) : base(context) { }

        /// <summary>
        /// Validates objectToSave and then creates it (Objectid zero or less) or edits it (positive
        /// Objectid), optionally attaching a new document version. Every validation throws before
        /// anything is written, so a rejected call leaves the database untouched. docUploadGuid
        /// comes back null when versionFilename is empty, and otherwise comes from the version
        /// step. The returned record is the entity actually persisted, not objectToSave itself:
        /// CreateNewObject builds a fresh instance, and EditObject returns the stored record with
        /// the changes applied.
        /// </summary>
        internal Data.Dal.Objects SetObject(Data.Dal.Objects objectToSave, string versionFilename, string versionComment, string eventComment,
            string versionExtMetadata, dvVersionNumber versionNumber, out string docUploadGuid)
        {
            Data.Dal.Objects resultObject = null;

            if (objectToSave == null)
            {
                // A null record is rejected before any of the lookups below dereference it.
                Throw<NoMetadataException>("SetObject", null);
            }

            // The type record drives most of the rules that follow. Its Typeidentifier letter
            // selects document, user/group or external handling, and its Versionincrementstyle
            // seeds the version number when the caller gave none.
            Data.Dal.Objecttypes objectTypeRecord = Business.ObjectTypes.GetObjectType(objectToSave.Objecttype);
            if (objectTypeRecord == null)
            {
                var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_ObjecttypeNotFoundException", objectToSave.Objecttype);
                throw new ObjecttypeNotFoundException(ActiveUserSession.Userloginname, msg);
            }

            // Type identifiers are compared upper-cased, so both 'e' and 'E' mark an external
            // type, which this method refuses to save at all.
            if (objectTypeRecord.Typeidentifier.ToUpper() == "E")
            {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_InvalidOperationException_ExternalObject");
                throw new InvalidOperationException(ActiveUserSession.Userloginname, msg);
            }

            // The name is required for every type regardless of field definitions. That is why the
            // OBJ_NAME case in the required-field switch below does nothing.
            if (string.IsNullOrEmpty(objectToSave.Name))
            {
                var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_RequiredFieldMissingException_Name", objectToSave.Objectid, objectTypeRecord.Name);
                throw new RequiredFieldMissingException(ActiveUserSession.Userloginname, msg);
            }

            // A version filename turns the save into a document upload, which is only accepted for
            // types whose identifier is 'D'.
            if (!string.IsNullOrEmpty(versionFilename))
            {
                if (objectTypeRecord.Typeidentifier.ToUpper() != "D")
                {
                    var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_InvalidDocumentOperationException_NoDocumentType", objectToSave.Name, objectTypeRecord.Name);
                    throw new InvalidDocumentOperationException(ActiveUserSession.Userloginname, msg);
                }

                // When the caller gave no version number, the three listed increment styles get an
                // otherwise empty number that carries just the style. For example, a type stored
                // with NUMERIC yields a dvVersionNumber whose only set property is
                // VersionIncrementStyle = NUMERIC. Any other stored style leaves the number null.
                if (versionNumber == null)
                {
                    switch (objectTypeRecord.Versionincrementstyle)
                    {
                        case (int) dvVersionIncrementStyle.STRING:
                        case (int) dvVersionIncrementStyle.NUMERIC:
                        case (int) dvVersionIncrementStyle.LETTER_IN_BRACKETS:
                            versionNumber = new dvVersionNumber() { VersionIncrementStyle = (dvVersionIncrementStyle)objectTypeRecord.Versionincrementstyle };
                            break;
                        default:
                            // let it be null, versionnumber will be generated afterwards in Business/Versions
                            break;
                    }
                }

                // Path.GetExtension returns the dot and extension of the last segment.
                // 'scan.final.PDF' gives '.PDF' and, after the trim, 'PDF', with the case kept. A
                // filename without a dot stores an empty extension.
                objectToSave.Fileextension = System.IO.Path.GetExtension(versionFilename).Trim('.');
            }
            else
            {
                // Without a filename no version is created, so a version comment, external
                // metadata or explicit version number would have nowhere to go. Any of them
                // present is treated as a caller error instead of being dropped.
                if (!string.IsNullOrEmpty(versionComment) || !string.IsNullOrEmpty(versionExtMetadata) || versionNumber != null)
                {
                   var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_InvalidDocumentOperationException_NoVersionFileNameForDocument", objectToSave.Name);
                    throw new InvalidDocumentOperationException(ActiveUserSession.Userloginname, msg);
                }
            }

            // A record may only be saved under the session's own system reference unless the
            // session is a global admin. This applies to creating and editing alike, and runs
            // before any rights lookup.
            if (objectToSave.Systemreference != ActiveUserSession.Systemreference && !ActiveUserSession.IsGlobalAdmin)
            {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_InvalidSystemReferenceException", ActiveUserSession.Userloginname, ActiveUserSession.Systemreference, objectToSave.Name, objectToSave.Objectid, objectToSave.Systemreference);
                throw new InvalidSystemReferenceException(ActiveUserSession.Userloginname, msg);
            }

            // User ('U') and group ('G') names must be unique per type and system reference.
            // Finding the same record (same Objectid) is the normal edit case and passes, while a
            // different id means another live record already uses the name.
            // GetOldUserOrGroupObject itself throws if more than one live match exists.
            if (objectTypeRecord.Typeidentifier.ToUpper() == "U"
                || objectTypeRecord.Typeidentifier.ToUpper() == "G")
            {
                Data.Dal.Objects oldUserOrGroupObject = GetOldUserOrGroupObject(objectToSave.Systemreference, objectToSave.Name, objectTypeRecord);

                if (oldUserOrGroupObject != null && oldUserOrGroupObject.Objectid != objectToSave.Objectid)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_DuplicateUserOrGroupException", objectTypeRecord.Internalname, objectToSave.Name, oldUserOrGroupObject.Objectid);
                    throw new DuplicateUserOrGroupException(ActiveUserSession.Userloginname, msg);
                }
            }

            if (
                ( objectTypeRecord.Typeidentifier.ToUpper() == "U" || objectTypeRecord.Typeidentifier.ToUpper() == "G" )
                && objectToSave.Parentobject > 0
            )
            {
                // Only users and groups with a positive parent reach this lookup. A parent that
                // does not exist skips the group checks, and so does a session whose IsAdmin is 1.
                Data.Dal.Objects objectParent = Session.Get<Data.Dal.Objects>(objectToSave.Parentobject);
                if (
                    objectParent != null
                    && objectParent.Objecttype == 2
                    && ActiveUserSession.IsAdmin != 1
                    )
                {
                    // parent is Administration, so we have to check the sub object access rights
                    Data.Dal.Registeredsystems registeredSystem = Business.RegisteredSystemsManagement.RegisteredSystemsList[ActiveUserSession.Systemreference];

                    // A non-admin may never place a user or group directly under the system's
                    // Admingroup. Each other special group requires the matching role flag to be
                    // 1. Example: a session with IsImportAdmin = 1 and IsRightsAdmin = 0 may add a
                    // member under Importgroup but not under Rightsadmingroup. A parent that
                    // matches none of these groups passes.
                    if (registeredSystem.Admingroup == objectToSave.Parentobject 
                        || (registeredSystem.Importgroup == objectToSave.Parentobject && ActiveUserSession.IsImportAdmin != 1)
                        || (registeredSystem.Deleteadmingroup == objectToSave.Parentobject && ActiveUserSession.IsBatchDeletionAdmin != 1)
                        || (registeredSystem.Workflowadmingroup == objectToSave.Parentobject && ActiveUserSession.IsWorkflowAdmin != 1)
                        || (registeredSystem.Constraintsadmingroup == objectToSave.Parentobject && ActiveUserSession.IsConstraintsAdmin != 1)
                        || (registeredSystem.Rightsadmingroup == objectToSave.Parentobject && ActiveUserSession.IsRightsAdmin != 1)
                        || (registeredSystem.Workflowrolesadmingroup == objectToSave.Parentobject && ActiveUserSession.IsWorkflowRolesAdmin != 1)
                    )
                    {
                        var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_InsufficientAdminRightsException");
                        throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
                    }
                }
            }

            //validation to avoid accidental creation - in case of a change type we must have a object id
            if (Caller is ChangeTypeService)
            {
                if (objectToSave.Objectid <= 0)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "ChangeType", "ChangeType_ObjectNotFoundException", objectTypeRecord.Internalname, objectToSave.Name, objectToSave.Objectid);
                    throw new DuplicateUserOrGroupException(ActiveUserSession.Userloginname, msg);
                }
            }

            // Key-field uniqueness is checked before any write. On a conflict the exception
            // carries, besides the key field name in the message, the id of the record already
            // holding that key value in DuplicateViolatorId, so callers can point the user to it.
            ObjectKeyfieldChecker checker = Business.ObjectKeyfieldChecker(objectToSave, objectTypeRecord);
            string keyfieldName = null;
            int duplicateViolatorId = 0;
            if (checker.FindDuplicate(out keyfieldName, out duplicateViolatorId))
            {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_KeyValidationException", keyfieldName, duplicateViolatorId);
                throw new KeyValidationException(ActiveUserSession.Userloginname, msg) { DuplicateViolatorId = duplicateViolatorId };
            }

            //required system fields
            IList<Data.Dal.Objecttypedefinition> allSystemFields = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(objectTypeRecord.Objecttypeid, true);
            // Gathers every required standard field that is empty on the incoming record, so that
            // one exception can name all of them instead of stopping at the first.
            var otdsCheckNull = new List<Data.Dal.Objecttypedefinition>();
            foreach (var otdToCheck in allSystemFields)
            {
                // Only system definitions whose field name starts with OBJ_ (any case) map to the
                // record's fixed columns. Custom attributes are validated later inside
                // CopyAdvancedObjectProperties, after autocalc has had a chance to fill them.
                if (otdToCheck.System && otdToCheck.Fieldname.StartsWith("OBJ_", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (otdToCheck.Required != null && otdToCheck.Required.Value)
                    {
                        // String columns count as missing when null or empty, date and id columns
                        // only when null. A required OBJ_ field name that has no case in this
                        // switch is not checked at this point.
                        switch (otdToCheck.Fieldname.ToUpper())
                        {
                            case "OBJ_NAME":
                                //checked above
                                break;
                            case "OBJ_DESCRIPTION":
                                if (string.IsNullOrEmpty(objectToSave.Description))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_BARCODE":
                                if (string.IsNullOrEmpty(objectToSave.Barcode))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_DOCUMENTTYPE":
                                if (string.IsNullOrEmpty(objectToSave.Documenttype))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_DOCUMENTDATE":
                                if (objectToSave.Documentdate == null)
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_EXTERNALVOUCHERNUMBER":
                                if (string.IsNullOrEmpty(objectToSave.Externalvouchernumber))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_EXTMETADATA":
                                if (string.IsNullOrEmpty(objectToSave.Extmetadata))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_TRANSACTIONKEY":
                                if (string.IsNullOrEmpty(objectToSave.Transactionkey))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_TRANSACTIONTYPE":
                                if (string.IsNullOrEmpty(objectToSave.Transactiontype))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_VALIDFROM":
                                if (objectToSave.Validfrom == null)
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_VALIDUNTIL":
                                if (objectToSave.Validuntil == null)
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_VOUCHERDATE":
                                if (objectToSave.Voucherdate == null)
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_VOUCHERNUMBER":
                                if (string.IsNullOrEmpty(objectToSave.Vouchernumber))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_VOUCHERTYPE":
                                if (string.IsNullOrEmpty(objectToSave.Vouchertype))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_MAILBCC":
                                if (string.IsNullOrEmpty(objectToSave.Mailbcc))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_MAILCC":
                                if (string.IsNullOrEmpty(objectToSave.Mailcc))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_MAILFROM":
                                if (string.IsNullOrEmpty(objectToSave.Mailfrom))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_MAILMESSAGEID":
                                if (string.IsNullOrEmpty(objectToSave.Mailmessageid))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_MAILPARENTMAILID":
                                if (objectToSave.Mailparentmailid == null)
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_MAILSENDDATE":
                                if (objectToSave.Mailsenddate == null)
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_MAILSUBJECT":
                                if (string.IsNullOrEmpty(objectToSave.Mailsubject))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                            case "OBJ_MAILTO":
                                if (string.IsNullOrEmpty(objectToSave.Mailto))
                                {
                                    otdsCheckNull.Add(otdToCheck);
                                }
                                break;
                        }
                    }
                }
            }
            // The message lists prompts rather than field names. Two missing fields with the
            // prompts 'Barcode' and 'Valid from' produce 'Barcode, Valid from'.
            if (otdsCheckNull.Count > 0)
            {
                var missingFields = String.Join(", ", otdsCheckNull.Select(x => x.Prompt));
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_RequiredFieldMissingException", missingFields);
                throw new RequiredFieldMissingException(ActiveUserSession.Userloginname, msg);
            }


            // A zero or negative Objectid means the record does not exist yet. Both branches save
            // and flush before returning, so the version step below receives a persisted Objectid.
            if (objectToSave.Objectid <= 0)
            {
                resultObject = CreateNewObject(objectToSave);
            }
            else
            {
                resultObject = EditObject(objectToSave, eventComment);
            }

            if (String.IsNullOrEmpty(versionFilename))
            {
                docUploadGuid = null;
            }
            else
            {
                // version file is present and must be uploaded now
                bool viaWebService = (objectToSave.Objectid <= 0);
                // viaWebService is true only when the incoming record was new, judged by
                // objectToSave's id, which CreateNewObject does not change. The version step
                // returns the new version number, which is written back to the returned record's
                // Latestversion. That assignment is not flushed in this method.
                var newVersioNumber = Business.Versions.SetVersion(new SetVersion()
                {
                    ObjectId = resultObject.Objectid,
                    VersionComment = versionComment,
                    VersionExternalMetadata = versionExtMetadata,
                    VersionNumber = versionNumber,
                    VersionOriginalFilename = versionFilename
                }, viaWebService, out docUploadGuid);

                resultObject.Latestversion = newVersioNumber;
            }

            // Saving a user or group clears the shared access-rule cache, so later rights lookups
            // are not answered from results computed before this save.
            if (objectTypeRecord.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase) || objectTypeRecord.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase))
            {
                BusinessAccessRuleSecurity.ClearSecurityCache();
            }

            // For users, hash-user rules assigned to the saved record are checked and an update is
            // triggered, which the inline comment ties to removing sessions.
            if (objectTypeRecord.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase))
            {
                //trigger session removal
                HashUserRuleHelper hashUserRuleHelper = new HashUserRuleHelper(Session);
                hashUserRuleHelper.CheckUserForAssignedHashUserRulesAndTriggerUpdate(resultObject);
            }
            
            // This block only acts when the saved user's numeric attributes contain
            // AuthenticationConfigurationId and that id belongs to a configuration of the API
            // authentication module class. Any other configuration, or no such attribute, leaves
            // the plugin untouched.
            if (objectTypeRecord.Typeidentifier.Equals("U", StringComparison.CurrentCulture))
            {
                // #16734 Remove user session on change of timeout value AuthenticationConfigurationId of user object #3 Begin
                if (resultObject.ExNA != null && resultObject.ExNA.Keys.ToList().Exists(otdAuth => otdAuth.Fieldname.Equals("AuthenticationConfigurationId", StringComparison.CurrentCultureIgnoreCase)))
                {
                    var otd = resultObject.ExNA.Keys.Where(x => x.Fieldname.Equals("AuthenticationConfigurationId", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();                    
                    // The Exists test above guarantees a matching key, so otd is not null here.
                    // The stored numeric value is cast to int to compare with configuration ids.
                    int intAmc = (int)resultObject.ExNA[otd].Value;
                    var amc = new BusinessAuthenticationModuleManagement(Session).AllAuthenticationModuleConfigurations.Where(m => m.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Api")).FirstOrDefault(c => c.Configurationid == intAmc);
                    if (amc != null)
                    {
                        // The flush comes before CheckApiSessions so that the plugin works against
                        // the values written by this save rather than the previous state.
                        Session.Flush();
                        // The plugin instance is taken from a shared dictionary keyed by
                        // configuration id and cast to the API plugin type before checking its
                        // sessions.
                        var instance = (cyravik.AuthenticationModule.Api.ApiAuthenticationModulePlugin)StaticObjects.AuthenticationModulePluginInstances[amc.Configurationid];
                        instance.CheckApiSessions();
                    }
                }
                // #16734 Remove user session on change of timeout value AuthenticationConfigurationId of user object #3 End
            }

            // Saving a record of object type 1 queues a RefreshUI business message addressed to
            // the current user, labelled in the code as a tablet ping.
            if (resultObject != null && resultObject.Objecttype == 1)
            {
                // trigger tablet ping
                var msg = new UserMessage()
                {
                    ReceiverId = ActiveUserSession.User,
                    MsgScope = UserMessageScope.Business,
                    MsgType = UserMessageType.RefreshUI
                };
                ServerEvents.ServerEventsManager.Instance.QueueMessage(msg);
            }

            return resultObject;
        }

        /// <summary>
        /// Moves each id in objectIds under newParentObject, validating and writing the objects one
        /// at a time in list order. Each object is updated and flushed inside the loop, so an
        /// exception for a later id comes after earlier ids have already been moved. sender decides
        /// whether relocation autocalc runs; EditObject passes itself, SetParentService and
        /// BatchImportWorker enable it.
        /// </summary>
        public void SetParent(object sender, List<int> objectIds, int newParentObject)
        {
            // The load also runs for 0 and -1; for those ids the result is replaced by the
            // in-memory pseudo-roots built below.
            Data.Dal.Objects parentObject = Session.Get<Data.Dal.Objects>(newParentObject);

            // Both pseudo-roots have Abspath '.', so they contribute no ancestors. The loop check
            // below then only refuses an object whose own id equals the target id.
            if (newParentObject == 0)
                //parent object root hierarchy has ID 0
                parentObject = new Data.Dal.Objects()
                {
                    Objectid = 0,
                    Objecttype = 0,
                    Name = "ROOT",
                    Abspath = ".",
                    Otpath = "."
                };
            else if (newParentObject == -1)
                //parent object root documents has ID -1
                parentObject = new Data.Dal.Objects()
                {
                    Objectid = -1,
                    Objecttype = -1,
                    Name = "ROOT",
                    Abspath = ".",
                    Otpath = "."
                };

            //check if parent must be visible
            if (parentObject == null)
            {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_ObjectNotFoundException", newParentObject);
                throw new ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
            }

            // A parent flagged beyond TO_BE_ARCHIVED is reported as not found, exactly like a
            // missing id, so callers cannot tell the two apart.
            if (parentObject.Deleteflag > (int)dvDeleteFlag.TO_BE_ARCHIVED)
            {
                var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_ObjectNotFoundException", newParentObject);
                throw new ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
            {
                // In user context a parent whose Updateabspath is still positive only produces a
                // warning in the log; the move goes ahead.
                if (parentObject.Updateabspath > 0)
                {
                    var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_InvalidObjectOperationException_MaintenanceMode", parentObject.Name, parentObject.Objectid);
                    aku.Warn(msg.Message);
                }
            }

            // The parent's ancestor ids come from its Abspath, which CreateNewObject builds as '.'
            // followed by each ancestor id and a dot, for example '.5.17.'. This list feeds the
            // loop check further down.
            List<int> parentPathElements = clsHelper.GetListFromCommaSeparatedStringOfNumbers(parentObject.Abspath).ToList();
            List<Data.Dal.Objecttypes> allowedSubTypes = new List<Data.Dal.Objecttypes>();

            // Allowed subtypes are only computed in user context. In other contexts the list stays
            // empty, and the subtype check below is skipped as well.
            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
            {
                var subtypes = Business.ObjectTypes.GetObjectTypes();
                allowedSubTypes = Business.RuleBasedSecurity.GetAllowedSubTypes(parentObject.Objecttype, subtypes);
            }

            // The mapper turns the allowed type records into type ids, which are then compared
            // with each moved object's Objecttype.
            List<int> allowedObjects = StaticObjects.AutoMapperInstance.Map<List<Data.Dal.Objecttypes>, List<int>>(allowedSubTypes);

            foreach (int objectId in objectIds)
            {
                Data.Dal.Objects objectToMove = null;
                AccessRights accessRights = null;
                if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
                {
                    // In user context a single rule-based call returns both the caller's rights
                    // and the record itself.
                    accessRights = Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out objectToMove);
                }
                else if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext)
                {
                    objectToMove = Session.Get<Data.Dal.Objects>(objectId);
                    accessRights = AccessRights.CreateFullAccessRights();
                }

                // Any context other than user or import leaves objectToMove null, so every id is
                // then reported as not found.
                if (objectToMove == null)
                {
                    var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_ObjectNotFoundException", objectId);
                    throw new ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
                }

                if (objectToMove.Deleteflag > (int)dvDeleteFlag.TO_BE_ARCHIVED)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_ObjectNotFoundException", objectId);
                    throw new ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
                }

                if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
                {
                    // In user context each moved object needs EditObjectEntry, and a NoAccess
                    // result is refused as well. Import context skips this with full rights.
                    if (accessRights.NoAccess || !accessRights.EditObjectEntry)
                    {
                        var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_InsufficientAccessRightsException", objectToMove.Objectid);
                        throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
                    }
                }

                // Administration has no support for new structure which is why we only throw an error if an object is moved into an Administration structure
                if ((parentObject.Objecttype == 1 || parentObject.Objecttype == 2) && ActiveUserSession.IsAdmin != 1 && (objectToMove.Objecttype == 1 || objectToMove.Objecttype == 2))
                {

                    // parent is Administration, so we have to check the sub object access rights
                    Data.Dal.Registeredsystems registeredSystem = Business.RegisteredSystemsManagement.RegisteredSystemsList[ActiveUserSession.Systemreference];

                    // Same special-group rule as in SetObject, but tested against the target
                    // parent's id. It applies only when both parent and moved object have type 1
                    // or 2 and the session's IsAdmin is not 1.
                    if (registeredSystem.Admingroup == parentObject.Objectid
                        || (registeredSystem.Importgroup == parentObject.Objectid && ActiveUserSession.IsImportAdmin != 1)
                        || (registeredSystem.Deleteadmingroup == parentObject.Objectid && ActiveUserSession.IsBatchDeletionAdmin != 1)
                        || (registeredSystem.Workflowadmingroup == parentObject.Objectid && ActiveUserSession.IsWorkflowAdmin != 1)
                        || (registeredSystem.Constraintsadmingroup == parentObject.Objectid && ActiveUserSession.IsConstraintsAdmin != 1)
                        || (registeredSystem.Rightsadmingroup == parentObject.Objectid && ActiveUserSession.IsRightsAdmin != 1)
                        || (registeredSystem.Workflowrolesadmingroup == parentObject.Objectid && ActiveUserSession.IsWorkflowRolesAdmin != 1)
                    )
                    {
                        var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_InsufficientAdminRightsException");
                        throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
                    }
                }     

                // The moved object's type is needed for the key check and for the user and group
                // follow-up steps after the update.
                Data.Dal.Objecttypes objectType = Business.ObjectTypes.GetObjectType(objectToMove.Objecttype);

                if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
                {
                    // Refuses a type that the rules do not allow under the parent's type; only
                    // evaluated in user context, where the list was filled.
                    if (!allowedObjects.Contains(objectToMove.Objecttype))
                    {
                        var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_InvalidObjectOperationException_SubTypeNotAllowed", objectToMove.Name, objectToMove.Objectid, parentObject.Name, parentObject.Objectid, Business.ObjectTypes.GetObjectType(objectToMove.Objecttype).Name);
                        throw new InvalidObjectOperationException(ActiveUserSession.Userloginname, msg);
                    }
                }

                //prevent endless loops
                if (parentPathElements.Contains(objectId) || objectId == newParentObject)
                {
                    // Example: moving object 5 under parent 17 whose Abspath contains 5 would make
                    // 5 its own ancestor and is refused. Moving an object onto its own id is
                    // refused the same way.
                    var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetParent", "SetParent_InvalidObjectOperationException_BelowItself", objectToMove.Name, objectToMove.Objectid);
                    throw new InvalidObjectOperationException(ActiveUserSession.Userloginname, msg);
                }

                // An object already under the target is skipped silently: no update, no key check,
                // no autocalc and no event.
                if (objectToMove.Parentobject == parentObject.Objectid)
                {
                    //already at target location, skip
                    continue;
                }

                // The old parent id is kept only for the event text, which reads for example
                // 'SETPARENT: 12 -> 40'.
                int originalParentObject = objectToMove.Parentobject;
                objectToMove.Parentobject = parentObject.Objectid;

                // Abspath and Otpath are left as they are here. Setting Updateabspath to 1 marks
                // the record instead, and it is the same flag that makes a later move under this
                // object log the warning above.
                objectToMove.Updateabspath = 1;
                objectToMove.Editedusername = ActiveUserSession.Userloginname;
                objectToMove.Dateedited = DateTime.Now;
                objectToMove.Useredited = ActiveUserSession.User;

                //execute autocalc and save update

                if (sender is SetParentService || sender is BatchImportWorker)
                {
                    //trigger autocalc and mail backup server when used by workflow manager or api function set parent
                    var allObjectTypeDefinitions = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(objectToMove.Objecttype, true).Where(x => ((cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode)x.Autocalc).HasFlag(cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode.AutoCalcForRelocation)).ToList();
                    // Relocation autocalc only runs for the set-parent service and the batch
                    // import worker, and only when at least one definition of the moved type has
                    // the AutoCalcForRelocation flag. The object is passed as both source and
                    // target, so computed values are written onto itself.
                    if (allObjectTypeDefinitions.Count > 0)
                    {
                        CopyAdvancedObjectProperties(ObjectOperation.SetParent, objectToMove, objectToMove);
                    }
                }
                        
                // The key check runs with the new parent already set, so the duplicate search sees
                // the object in its moved state.
                ObjectKeyfieldChecker checker = Business.ObjectKeyfieldChecker(objectToMove, objectType);
                string keyfieldName = null;
                int duplicateViolatorId = 0;
                if (checker.FindDuplicate(out keyfieldName, out duplicateViolatorId))
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_KeyValidationException", keyfieldName, duplicateViolatorId);
                    throw new KeyValidationException(ActiveUserSession.Userloginname, msg) { DuplicateViolatorId = duplicateViolatorId }; 
                }

                // Writing inside the loop means every successful move is persisted before the next
                // id is validated.
                Session.Update(objectToMove);
                Session.Flush();

                //note, we currently have no way to detect moving users/group within Everyone if they are not in the base dll, therefore we have to clear the security cache in any case
                if (objectType.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase) || objectType.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase))
                {
                    BusinessAccessRuleSecurity.ClearSecurityCache();
                }

                if (objectType.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase) || objectType.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase))
                {
                    BusinessAccessRuleSecurity.ClearSecurityCache();
                }

                if (objectType.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase))
                {
                    //trigger session removal
                    HashUserRuleHelper hashUserRuleHelper = new HashUserRuleHelper(Session);
                    hashUserRuleHelper.CheckUserForAssignedHashUserRulesAndTriggerUpdate(objectToMove);
                }

                // Each move is logged as an EditObjectEntry event with a metadata dump of the
                // moved record and the old and new parent ids.
                string objectMetadataDump = Business.Browsing.GetObjectMetadataDump(objectToMove);
                string operationInfo = string.Format("SETPARENT: {0} -> {1}", originalParentObject, objectToMove.Parentobject);
                EventLogger.LogEvent(Session, objectToMove, 0, objectMetadataDump, operationInfo, ActiveUserSession, dvEvent.EditObjectEntry);
            }
        }

        /// <summary>
        /// Builds a new entity from objectToSave instead of saving the incoming instance. Owner,
        /// creation fields, paths and copied values are set on the new record, which is then saved,
        /// flushed and logged. In user context the type must be creatable under the parent, and the
        /// incoming status may not be Locked or, for non-global admins, System.
        /// </summary>
        private Data.Dal.Objects CreateNewObject(Data.Dal.Objects objectToSave)
        {
            Data.Dal.Objecttypes newObjectType = Business.ObjectTypes.GetObjectType(objectToSave.Objecttype);

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
            {
                if (!Business.RuleBasedSecurity.IsObjectCreationAllowed(objectToSave.Parentobject, objectToSave.Objecttype))
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "CreateNewObject", "CreateNewObject_ObjectCreationNotAllowedException_TypeNotAllowed", newObjectType.Name, objectToSave.Parentobject);
                    throw new ObjectCreationNotAllowedException(ActiveUserSession.Userloginname, msg);
                }

                // Status is a flag set and each flag is tested on its own, so a status that has
                // Locked together with other flags is still refused.
                dvObjectStatus status = (dvObjectStatus)objectToSave.Status;
                if (status.HasFlag(dvObjectStatus.Locked) || (status.HasFlag(dvObjectStatus.System) && !ActiveUserSession.IsGlobalAdmin))
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "CreateNewObject", "CreateNewObject_InsufficientAccessRightsException_LockedOrSystem", objectToSave.Objectid);
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
                }
            }

            // Objectid 0 lets the session assign the id on save. AccessRight starts as full rights
            // for the in-memory entity, and Updateabspath is set to 1 from the beginning.
            Data.Dal.Objects newObject = new Data.Dal.Objects
            {
                Objectid = 0,
                Parentobject = objectToSave.Parentobject,
                Systemreference = objectToSave.Systemreference,
                Objecttype = objectToSave.Objecttype,
                Usercreated = ActiveUserSession.User,
                Createdusername = ActiveUserSession.Userloginname,
                Datecreated = objectToSave.Datecreated,
                Documentdate = objectToSave.Documentdate,
                Updateabspath = 1,
                AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight
            };

            // A positive parent must exist, must not be beyond TO_BE_ARCHIVED, and must share the
            // new record's system reference. Zero or negative parent ids are treated as root
            // children.
            if (objectToSave.Parentobject > 0)
            {
                Data.Dal.Objects parent = Session.Get<Data.Dal.Objects>(objectToSave.Parentobject);
                if (parent == null || parent.Deleteflag > (int)dvDeleteFlag.TO_BE_ARCHIVED)
                {
                    Throw<ObjectCreationNotAllowedException>("CreateNewObject", "InvalidParent");
                }
                if (objectToSave.Systemreference != parent.Systemreference)
                {
                    Throw<ObjectCreationNotAllowedException>("CreateNewObject", "InvalidParentSystem");
                }
                // Paths extend the parent's. A parent with Abspath '.5.' and Objectid 17 gives the
                // child '.5.17.'. Otpath works the same way with the parent's Objecttype, so '.3.'
                // and type 8 give '.3.8.'.
                newObject.Abspath = $"{parent.Abspath}{parent.Objectid}.";
                newObject.Otpath = $"{parent.Otpath}{parent.Objecttype}.";
            }
            else //root children
            {
                // Root children, including those under parent 0 or -1, get '.' for both paths.
                newObject.Abspath = ".";
                newObject.Otpath = ".";
            }

            //in the service we can customize the datetime, therefore a check for 'before 1900-01-01' is enough to set it to 'now'
            if (objectToSave.Datecreated < new DateTime(1900, 1, 1)) newObject.Datecreated = DateTime.Now;

            // Standard, detail and advanced values are copied in this order. The advanced step
            // runs NewObject autocalc and the required and format checks, so it can still throw
            // before anything is saved.
            CopyStandardObjectProperties(objectToSave, newObject);
            CopyDetailObjectProperties(objectToSave, newObject);
            CopyAdvancedObjectProperties(ObjectOperation.NewObject, objectToSave, newObject);


            // Save assigns the Objectid that the owner rule and the event log below depend on; the
            // flush writes the record before the session is cleared.
            Session.Save(newObject);
            Session.Flush();

            Session.Clear(); //important because optional full access rights will not work if original object without those rights are still in memory

            // A full-rights rule for the creating user is stored in user context, and in import
            // context unless the login name is SYSTEM in any case. The rule is saved here but not
            // flushed in this method.
            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext 
                || (
                    ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext
                    && !ActiveUserSession.Userloginname.EqualsIgnoreCase("SYSTEM")
                    )
                )
            {
                // The rule is valid from now until five minutes later; a record created at 10:00
                // gets a rule that ends at 10:05. Secrule and Sectype are fixed values.
                Data.Dal.Aclsecurity temporaryAccessRightForOwner = new Data.Dal.Aclsecurity
                {
                    Createdusername = ActiveUserSession.Userloginname,
                    Datecreated = DateTime.Now,
                    Secobject = newObject.Objectid,
                    Secrule = 0,
                    Sectype = 4,
                    Validfrom = DateTime.Now,
                    Validto = DateTime.Now.AddMinutes(5),
                    Secright = (int)AccessRights.CreateFullAccessRights().AccessRight,
                    Secuser = ActiveUserSession.User,
                    Usercreated = ActiveUserSession.User
                };
                Session.Save(temporaryAccessRightForOwner);
            }

            // The creation is logged as INSERT with the CreateNewObject event type and a metadata
            // dump of the new record.
            string objectMetadataDump = Business.Browsing.GetObjectMetadataDump(newObject);
            EventLogger.LogEvent(Session, newObject, 0, objectMetadataDump, "INSERT", ActiveUserSession, dvEvent.CreateNewObject);

            return newObject;
        }

        /// <summary>
        /// Applies objectToSave onto the stored record. What gets copied depends on rights:
        /// EditObjectEntry covers name, description, creation date and parent, and
        /// EditObjectDetails covers detail columns and extended attributes. Change-type calls
        /// additionally replace the type and empty every extended attribute dictionary. The record
        /// is updated and flushed, moved through SetParent if the parent differs, and one event is
        /// logged either way.
        /// </summary>
        private Data.Dal.Objects EditObject(Data.Dal.Objects objectToSave, string eventComment)
        {
            Data.Dal.Objects oldObject = null;
            AccessRights currentUserAccessRights = null;

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
            {
                // One rule-based call returns the stored record and the caller's rights; a missing
                // record and a NoAccess result are refused separately.
                currentUserAccessRights = Business.RuleBasedSecurity.GetAccessRightsForObject(objectToSave.Objectid, out oldObject);

                if (oldObject == null)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_ObjectNotFoundException", objectToSave.Objectid);
                    throw new ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
                }

                if (currentUserAccessRights.NoAccess)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_InsufficientAccessRightsException", objectToSave.Objectid);
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
                }

                // The caller needs at least one of the two edit rights; which of them it holds
                // decides what is copied further down.
                if (!currentUserAccessRights.EditObjectEntry
                    && !currentUserAccessRights.EditObjectDetails)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_InsufficientAccessRightsException", objectToSave.Objectid);
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
                }
            }
            else if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext)
            {
                oldObject = Session.Get<Data.Dal.Objects>(objectToSave.Objectid);
                if (oldObject == null)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_ObjectNotFoundException", objectToSave.Objectid);
                    throw new ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
                }
                currentUserAccessRights = AccessRights.CreateFullAccessRights();
            }

            // The deletion check runs after the context-specific lookup, so in both contexts a
            // record beyond TO_BE_ARCHIVED reads as not found.
            if (oldObject.Deleteflag > (int)dvDeleteFlag.TO_BE_ARCHIVED)
            {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_ObjectNotFoundException", objectToSave.Objectid);
                throw new ObjectNotFoundException(ActiveUserSession.Userloginname, msg);
            }

            // Same lock rule as for creation, but tested on the stored status rather than the
            // incoming one.
            dvObjectStatus status = (dvObjectStatus)oldObject.Status;
            if (status.HasFlag(dvObjectStatus.Locked) || (status.HasFlag(dvObjectStatus.System) && !ActiveUserSession.IsGlobalAdmin))
            {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_InsufficientAccessRightsException_LockedOrSystem", objectToSave.Objectid);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, msg);
            }

            // Conflict check: if the stored Dateedited is later than the one sent by the caller,
            // someone saved in between. Stored 10:05 against sent 10:00 is a conflict. Import
            // context only logs a warning and overwrites, while other contexts throw. If either
            // date is missing no check happens.
            if (oldObject.Dateedited.HasValue && objectToSave.Dateedited.HasValue && oldObject.Dateedited.Value > objectToSave.Dateedited.Value)
            {
                var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_ObjectModifiedException", objectToSave.Objectid);

                if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext)
                {
                    aku.Warn(msg.Message);
                }
                else
                {
                    throw new ObjectModifiedException(ActiveUserSession.Userloginname, msg);
                }
            }


            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
            {
                // A change-type request must actually change the type, must stay on the same side
                // of document versus non-document types, and must be allowed as a new object under
                // the record's parent. Outside change type any type difference is refused. These
                // type rules only run in user context.
                if (Caller is ChangeTypeService)
                {
                    if (oldObject.Objecttype == objectToSave.Objecttype)
                    {
                        var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "ChangeType", "ChangeType_InvalidOperationException_ObjectTypeNotChanged", objectToSave.Objectid);
                        throw new InvalidOperationException(ActiveUserSession.Userloginname, msg);
                    }

                    if (Business.ObjectTypes.IsDocumentType(oldObject.Objecttype) != Business.ObjectTypes.IsDocumentType(objectToSave.Objecttype))
                    {
                        var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "ChangeType", "ChangeType_InvalidOperationException_ChangeBetweenDocAndHierarchyType", objectToSave.Objectid);
                        throw new InvalidOperationException(ActiveUserSession.Userloginname, msg);
                    }

                    if (!Business.RuleBasedSecurity.IsObjectCreationAllowed(objectToSave.Parentobject, objectToSave.Objecttype))
                    {
                        var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "ChangeType", "ChangeType_ObjectCreationNotAllowedException_TypeNotAllowed", objectToSave.Objectid);
                        throw new ObjectCreationNotAllowedException(ActiveUserSession.Userloginname, msg);
                    }
                }
                else
                {
                    if (objectToSave.Objecttype != oldObject.Objecttype)
                    {
                        var msg =LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_InvalidChangeOfObjectTypeException", objectToSave.Objectid);
                        throw new InvalidChangeOfObjectTypeException(ActiveUserSession.Userloginname, msg);
                    }
                }
            }

            //changing an object will open name extensions etc even if we are not able to change anything -> refresh causes parentObject possibliy to not trigger a update
            Session.Refresh(oldObject);

            // The edit stamp and the caller's effective rights are written on every call, even
            // when no value turns out to be different.
            oldObject.Editedusername = ActiveUserSession.Userloginname;
            oldObject.Dateedited = DateTime.Now;
            oldObject.Useredited = ActiveUserSession.User;
            oldObject.AccessRight = (int)currentUserAccessRights.AccessRight;

            // somethingEdited is accumulated with |=, so every copy step still runs after an
            // earlier step has reported a change.
            bool somethingEdited = false;

            //there might be scenarios where we are not allowed to modify the object info, but we are allowed to modify detail info -> see ACL class
            if (Caller is ChangeTypeService)
            {
                // Emptying all six extended dictionaries drops the values tied to the old type's
                // definitions. Only the detail and advanced copies below can refill them, using
                // the new type's definitions.
                oldObject.Objecttype = objectToSave.Objecttype;
                if (oldObject.ExBA != null) oldObject.ExBA.Clear();
                if (oldObject.ExCA != null) oldObject.ExCA.Clear();
                if (oldObject.ExDA != null) oldObject.ExDA.Clear();
                if (oldObject.ExNA != null) oldObject.ExNA.Clear();
                if (oldObject.ExSA != null) oldObject.ExSA.Clear();
                if (oldObject.ExTA != null) oldObject.ExTA.Clear();
                somethingEdited = true;
            }

            // Name, description and creation date are only copied with EditObjectEntry.
            if (currentUserAccessRights.EditObjectEntry) somethingEdited |= CopyStandardObjectProperties(objectToSave, oldObject);

            EditObjectFieldOperationResult detailsAndAdvancedPropertiesModifiedResult = null;
            if (currentUserAccessRights.EditObjectDetails)
            {
                // Detail columns and then extended attributes need EditObjectDetails. The advanced
                // step can throw for missing required or badly formatted fields, which stops the
                // edit before the update below.
                somethingEdited |= CopyDetailObjectProperties(objectToSave, oldObject);

                detailsAndAdvancedPropertiesModifiedResult = CopyAdvancedObjectProperties(ObjectOperation.ObjectUpdate, objectToSave, oldObject);
                somethingEdited |= detailsAndAdvancedPropertiesModifiedResult.IsDirty;
            }

            if (somethingEdited)
            {
                // Updateabspath is only raised when at least one copy step reported a change.
                oldObject.Updateabspath = 1;
            }
    
            // The update and flush happen before the move, so SetParent loads a record whose field
            // changes are already written.
            Session.Update(oldObject);
            Session.Flush();

            //move the object to its new parent if the user may edit the object entry
            if (currentUserAccessRights.EditObjectEntry && objectToSave.Parentobject != oldObject.Parentobject)
            {
                // SetParent is called with this class as sender, so relocation autocalc does not
                // run for moves made through an edit. It re-checks access, runs its own key check
                // and logs its own SETPARENT event.
                List<int> id = new List<int>() { oldObject.Objectid };
                SetParent(this, id, objectToSave.Parentobject);
            }

            if (Caller is ChangeTypeService)
            {
                dvEvent eventType = dvEvent.ChangeType;
                string info = Business.Browsing.GetObjectMetadataDump(oldObject);
                // An empty eventComment falls back to the fixed text CHANGETYPE.
                var shortEventComment = string.IsNullOrEmpty(eventComment) ? $"CHANGETYPE" : eventComment;
                EventLogger.LogEvent(Session, oldObject, 0, info, shortEventComment, ActiveUserSession, eventType);

            }
            else
            {
                // The event type follows the rights, not what changed: with EditObjectDetails the
                // event is EditObjectDetails even if only the name changed. A save without changes
                // still logs UPDATE_NOCHANGE, without a metadata dump.
                dvEvent eventType = currentUserAccessRights.EditObjectDetails ? dvEvent.EditObjectDetails : dvEvent.EditObjectEntry;

                if (somethingEdited)
                {
                    string objectMetadataDump = Business.Browsing.GetObjectMetadataDump(oldObject);
                    EventLogger.LogEvent(Session, oldObject, 0, objectMetadataDump, "UPDATE", ActiveUserSession, eventType);
                }
                else
                {
                    EventLogger.LogEvent(Session, oldObject, 0, null, "UPDATE_NOCHANGE", ActiveUserSession, eventType);
                }
            }

            // Changes to secured-content fields get their own EditSecuredContent event, whose text
            // is the comma-separated field names, e.g. 'Password, Token'.
            if (detailsAndAdvancedPropertiesModifiedResult != null && detailsAndAdvancedPropertiesModifiedResult.SecuredContentEdited)
            {
                // save event for changed secured content property
                var editedContentProperties = String.Join(", ", detailsAndAdvancedPropertiesModifiedResult.EditedSecuredContentProperties.Select(x => x.Fieldname));
                EventLogger.LogEvent(Session, oldObject, 0, null, editedContentProperties, ActiveUserSession, dvEvent.EditSecuredContent);
            }

            return oldObject;
        }

        /// <summary>
        /// Releases the check-out of a document without a new version: only the user who checked
        /// it out may, and only with the right to edit the document.
        /// </summary>
        internal void Unlock(int objectId)
        {
            Data.Dal.Objects obj;
            // Rights come from the rule-based lookup whatever the execution context, unlike the
            // edit paths, which switch on it.
            AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out obj);
            if (obj == null || !rights.EditDocument)
            {
                Throw<InsufficientAccessRightsException>("Unlock", "MissingPermissions");
            }
            // Only the CheckedOut flag is tested here and cleared below; other status flags stay
            // as they were.
            if ((obj.Status & (int)dvObjectStatus.CheckedOut) == 0)
            {
                Throw<UnlockException>("Unlock", null);
            }
            // A record with no Checkoutuser can be unlocked by anyone holding EditDocument;
            // otherwise only the user stored there may.
            if (obj.Checkoutuser.HasValue && obj.Checkoutuser.Value != ActiveUserSession.User)
            {
                Throw<InsufficientAccessRightsException>("Unlock", "WrongUser");
            }

            obj.Status &= ~(int)dvObjectStatus.CheckedOut;
            obj.Checkoutuser = null;
            obj.Checkoutlocation = null;
            obj.Dateedited = DateTime.Now;
            obj.Useredited = ActiveUserSession.User;
            obj.Editedusername = ActiveUserSession.Userloginname;
            // The record is only marked for update. There is no flush and no event here, so the
            // write happens when the surrounding session is flushed.
            Session.Update(obj);
        }

        /// <summary>
        /// Copies name, description and creation date as one group: if any of them differs, all
        /// three are overwritten. A creation date on or before 1900-01-01 counts as unset and is
        /// neither compared nor copied. For external types ('E') the date is not compared, but it
        /// is still copied when the name or description differs.
        /// </summary>
        internal bool CopyStandardObjectProperties(Data.Dal.Objects src, Data.Dal.Objects dst)
        {
            bool dirty = false;

            // The type is taken from the source record, which for a change-type call is already
            // the new type.
            Data.Dal.Objecttypes srcSubType = Business.ObjectTypes.GetObjectType(src.Objecttype);
            dirty = src.Name != dst.Name || src.Description != dst.Description;
            if (!srcSubType.Typeidentifier.Equals("E", StringComparison.CurrentCultureIgnoreCase))
            {
                dirty = dirty || (src.Datecreated != dst.Datecreated && src.Datecreated > new DateTime(1900, 1, 1));
            }

            if (dirty)
            {
                dst.Name = src.Name;
                dst.Description = src.Description;
                if (src.Datecreated > new DateTime(1900, 1, 1)) dst.Datecreated = src.Datecreated;
            }

            return dirty;
        }

        /// <summary>
        /// Copies the detail columns that are not hidden for the source type, or all of them in
        /// import context. The dirty flag is shared across fields, so once one field differs every
        /// later visible field is copied without comparison. Example: if the barcode differs, the
        /// document type, voucher fields and mail fields are overwritten too. Returns true if any
        /// compared field differed.
        /// </summary>
        internal bool CopyDetailObjectProperties(Data.Dal.Objects src, Data.Dal.Objects dst)
        {
            bool dirty = false;

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_BARCODE"))
            {
                dirty = dirty || src.Barcode != dst.Barcode;
                if (dirty) dst.Barcode = src.Barcode;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_DOCUMENTTYPE"))
            {
                dirty = dirty || src.Documenttype != dst.Documenttype;
                if (dirty) dst.Documenttype = src.Documenttype;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_EXTERNALVOUCHERNUMBER"))
            {
                dirty = dirty || src.Externalvouchernumber != dst.Externalvouchernumber;
                if (dirty) dst.Externalvouchernumber = src.Externalvouchernumber;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_EXTMETADATA"))
            {
                dirty = dirty || src.Extmetadata != dst.Extmetadata;
                if (dirty) dst.Extmetadata = src.Extmetadata;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_TRANSACTIONKEY"))
            {
                dirty = dirty || src.Transactionkey != dst.Transactionkey;
                if (dirty) dst.Transactionkey = src.Transactionkey;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_TRANSACTIONTYPE"))
            {
                dirty = dirty || src.Transactiontype != dst.Transactiontype;
                if (dirty) dst.Transactiontype = src.Transactiontype;
            }
            
            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_VALIDFROM"))
            {
                dirty = dirty || src.Validfrom != dst.Validfrom;
                if (dirty) dst.Validfrom = src.Validfrom;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_VALIDUNTIL"))
            {
                dirty = dirty || src.Validuntil != dst.Validuntil;
                if (dirty) dst.Validuntil = src.Validuntil;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_VOUCHERDATE"))
            {
                dirty = dirty || src.Voucherdate != dst.Voucherdate;
                if (dirty) dst.Voucherdate = src.Voucherdate;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_VOUCHERNUMBER"))
            {
                dirty = dirty || src.Vouchernumber != dst.Vouchernumber;
                if (dirty) dst.Vouchernumber = src.Vouchernumber;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_VOUCHERTYPE"))
            {
                dirty = dirty || src.Vouchertype != dst.Vouchertype;
                if (dirty) dst.Vouchertype = src.Vouchertype;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_MAILBCC"))
            {
                dirty = dirty || src.Mailbcc != dst.Mailbcc;
                if (dirty) dst.Mailbcc = src.Mailbcc;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_MAILCC"))
            {
                dirty = dirty || src.Mailcc != dst.Mailcc;
                if (dirty) dst.Mailcc = src.Mailcc;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_MAILFROM"))
            {
                dirty = dirty || src.Mailfrom != dst.Mailfrom;
                if (dirty) dst.Mailfrom = src.Mailfrom;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_MAILMESSAGEID"))
            {
                dirty = dirty || src.Mailmessageid != dst.Mailmessageid;
                if (dirty) dst.Mailmessageid = src.Mailmessageid;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_MAILPARENTMAILID"))
            {
                dirty = dirty || src.Mailparentmailid != dst.Mailparentmailid;
                if (dirty) dst.Mailparentmailid = src.Mailparentmailid;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_MAILSENDDATE"))
            {
                dirty = dirty || src.Mailsenddate != dst.Mailsenddate;
                if (dirty) dst.Mailsenddate = src.Mailsenddate;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_MAILSUBJECT"))
            {
                dirty = dirty || src.Mailsubject != dst.Mailsubject;
                if (dirty) dst.Mailsubject = src.Mailsubject;
            }

            if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.DvImportContext || !Business.ObjecttypeDefinition.IsCustomizedStandardFieldHidden(src.Objecttype, "OBJ_MAILTO"))
            {
                dirty = dirty || src.Mailto != dst.Mailto;
                if (dirty) dst.Mailto = src.Mailto;
            }

            return dirty;
        }

        /// <summary>
        /// Walks every definition of the source type, computes autocalc values whose mode matches
        /// objectOperation, and writes them or the incoming extended values into dst. Along the way
        /// it sets user-account defaults, re-encrypts changed secured-content values in src, and
        /// collects missing and badly formatted fields. After all definitions are processed,
        /// missing fields throw first and format errors second. IsDirty reports any change to dst.
        /// </summary>
        internal EditObjectFieldOperationResult CopyAdvancedObjectProperties(ObjectOperation objectOperation, Data.Dal.Objects src, Data.Dal.Objects dst)
        {           
            // The result starts clean with an empty secured-content list, so callers can read
            // EditedSecuredContentProperties without a null check.
            EditObjectFieldOperationResult result = new EditObjectFieldOperationResult() { 
                IsDirty = false,
                EditedSecuredContentProperties = new List<Data.Dal.Objecttypedefinition>(),
                SecuredContentEdited = false
            };
            //make sure that the dictionaries are instantiated (empty on new objects)
            if (dst.ExBA == null) dst.ExBA = new Dictionary<Data.Dal.Objecttypedefinition, Data.Dal.Extendedboolattributes>();
            if (dst.ExCA == null) dst.ExCA = new Dictionary<Data.Dal.Objecttypedefinition, Data.Dal.Extendedcurrencyattributes>();
            if (dst.ExDA == null) dst.ExDA = new Dictionary<Data.Dal.Objecttypedefinition, Data.Dal.Extendeddatetimeattributes>();
            if (dst.ExNA == null) dst.ExNA = new Dictionary<Data.Dal.Objecttypedefinition, Data.Dal.Extendednumericattributes>();
            if (dst.ExSA == null) dst.ExSA = new Dictionary<Data.Dal.Objecttypedefinition, Data.Dal.Extendedstringattributes>();
            if (dst.ExTA == null) dst.ExTA = new Dictionary<Data.Dal.Objecttypedefinition, Data.Dal.Extendedtextattributes>();

            List<string> missingFields = new List<string>();
            List<string> invalidFormatFields = new List<string>();

            //Create a local helper instance in the context of the autocalc processing (possibly autocalc comming from another user)
            BusinessAutoCalcProcessor autoCalcProcessor = Business.AutoCalcProcessor(src);
                        
            // Definitions come from the source type. A null result skips the whole loop and the
            // checks, returning a clean result.
            IList<Data.Dal.Objecttypedefinition> allObjectTypeDefinitions = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(src.Objecttype, true);
            if (allObjectTypeDefinitions != null)
            {
                foreach (var otd in allObjectTypeDefinitions)
                {
                    object fieldValueComputed = null;

                    // The autocalc mode is a flag set, so a definition with both AutoCalcForNew
                    // and AutoCalcForUpdate computes on creation and on edit. A computed null is
                    // handled exactly like a field without autocalc.
                    if ((((cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode)otd.Autocalc).HasFlag(cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode.AutoCalcForUpdate)
                        && objectOperation == ObjectOperation.ObjectUpdate)
                        || (((cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode)otd.Autocalc).HasFlag(cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode.AutoCalcForNew)
                        && objectOperation == ObjectOperation.NewObject)
                        || (((cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode)otd.Autocalc).HasFlag(cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode.AutoCalcForRelocation)
                        && objectOperation == ObjectOperation.SetParent)
                        || (((cyravik.Data.Dal.Objecttypedefinition.AutoCalcMode)otd.Autocalc).HasFlag(Data.Dal.Objecttypedefinition.AutoCalcMode.AutoCalcForObjectMaintenance)
                        && objectOperation == ObjectOperation.ObjectMaintenance))
                    {
                        //autocalc rule matches object operation, execute and take result as field value
                        fieldValueComputed = autoCalcProcessor.AutoCalcFieldValue(otd);
                    }

                    
                    // Read Only
                    if (ActiveUserSession.CurrentExecutionContext == Data.Dal.ExecutionContext.UserContext)
                    {
                        // In user context a field without a computed value is skipped when it is
                        // locked for users on an existing record, always locked, or hidden. A
                        // skipped field is neither copied nor checked for required or format.
                        // Computed values bypass these locks.
                        if (fieldValueComputed == null)
                        {
                            if ((dst.Objectid > 0 && otd.Lockstate == (int)dvFieldLockState.UserLocked))
                            {
                                continue;  // Field only correct if Visibility and Read Only is evaluated here
                            }
                            else if (otd.Lockstate == (int)dvFieldLockState.AlwaysLocked)
                            {
                                continue;  // Field only correct if Visibility and Read Only is evaluated here
                            }
                            // Field not visible
                            else if (otd.Fieldhidden != null && otd.Fieldhidden.Value == 1)
                            {
                                continue;
                            }
                        }
                    }

                    // Fields is System
                    if (otd.System)
                    {
                        #region Special behaviour username / password

                        // Username, password, expiry date and a user type's
                        // AuthenticationConfigurationId get special handling before the normal
                        // copy below.
                        if (otd.Objecttypedefinitionid == (int)dvStandardOtd.USER_NAME
                            || otd.Objecttypedefinitionid == (int)dvStandardOtd.USER_PASSWORD
                            || otd.Objecttypedefinitionid == (int)dvStandardOtd.USER_EXPIRYDATE
                            || (otd.Objecttype.Typeidentifier.ToUpper() == "U" && otd.Fieldname.Equals("AuthenticationConfigurationId")))
                        {
                            bool isStdAuth = false, isApiAuth = false;
                            // The authentication module class of the configuration named in src
                            // decides isApiAuth and isStdAuth. Both stay false when src has no
                            // such value or the id belongs to neither class.
                            if (src.ExNA != null && src.ExNA.Keys.ToList().Exists(otdAuth => allObjectTypeDefinitions.Any(d => d.Equals(otdAuth) && d.Fieldname.Equals("AuthenticationConfigurationId", StringComparison.CurrentCultureIgnoreCase))))
                            {
                                var otdAuthUserObj = src.ExNA.Keys.Where(x => allObjectTypeDefinitions.Any(d => d.Equals(x) && d.Fieldname.Equals("AuthenticationConfigurationId", StringComparison.CurrentCultureIgnoreCase))).FirstOrDefault();
                                int intAuthUserObjConf = (int)src.ExNA[otdAuthUserObj].Value;

                                isApiAuth = new BusinessAuthenticationModuleManagement(Session).AllAuthenticationModuleConfigurations
                                    .Where(m => m.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Api")).Select(m => m.Configurationid).Contains(intAuthUserObjConf);
                                isStdAuth = new BusinessAuthenticationModuleManagement(Session).AllAuthenticationModuleConfigurations
                                    .Where(m => m.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Standard")).Select(m => m.Configurationid).Contains(intAuthUserObjConf);
                            }
                            // For a new user record the password and expiry date are produced here
                            // instead of being copied from src.
                            if (dst.Objectid <= 0 && otd.Objecttype.Typeidentifier.ToUpper() == "U")
                            {
                                switch ((dvStandardOtd)otd.Objecttypedefinitionid)
                                {
                                    case dvStandardOtd.USER_NAME:
                                        break;
                                    case dvStandardOtd.USER_PASSWORD:
                                        string userPassword = string.Empty;

                                        // The mail setting and default password come from the
                                        // registered system of src, not of the session.
                                        var regSys = Business.RegisteredSystemsManagement.RegisteredSystemsList[src.Systemreference];

                                        // Password source, in order: API authentication gets a
                                        // random GUID string stored as is. Standard authentication
                                        // with Mailnewuserpassword = 1 gets a generated secret
                                        // that is mailed and then hashed. Any other case hashes
                                        // the system's Defaultpassword.
                                        if (isApiAuth)
                                        {
                                            userPassword = Guid.NewGuid().ToString();
                                        }
                                        else if (regSys.Mailnewuserpassword == 1 && isStdAuth)
                                        {
                                            var pwGenerator = new Helper.PasswordHelper.PasswordGenerator(8, 15, 1, 1, 1, 1);
                                            string generatedSecret = pwGenerator.Generate();
                                            Business.MailNewUserPassword.SendNewPasswordInfoMail(dst, generatedSecret);
                                            userPassword = CryptoHelper.ConvertPasswordToHash(generatedSecret);
                                        }
                                        else
                                        {
                                            userPassword = CryptoHelper.ConvertPasswordToHash(regSys.Defaultpassword);
                                        }

                                        // Overwrite by Extend or Import CSV
                                        if (src.ExA.ContainsKey(otd.Objecttypedefinitionid))
                                        {
                                            var data = src.ExA[otd.Objecttypedefinitionid];
                                            string value = data.Value as string;
                                            // A non-empty incoming password, for example from an
                                            // import row, replaces the value chosen above and is
                                            // hashed. An empty string keeps the chosen value.
                                            if (!string.IsNullOrEmpty(value))
                                            {
                                                userPassword = CryptoHelper.ConvertPasswordToHash(value);
                                            }
                                        }
                                        dst.ExSA.Add(otd, new Data.Dal.Extendedstringattributes { Object = dst, Objecttypedefinition = otd, Value = userPassword });
                                        break;

                                    case dvStandardOtd.USER_EXPIRYDATE:
                                        DateTime? expirationDate = null;
                                        if (isApiAuth)
                                        {
                                            expirationDate = null;
                                        }
                                        else
                                        {
                                            // Users not bound to API authentication start with
                                            // yesterday's date as expiry; a user created on the
                                            // 10th expires on the 9th. API users get no expiry
                                            // date.
                                            expirationDate = DateTime.Today.AddDays(-1);
                                        }
                                        dst.ExDA.Add(otd, new Data.Dal.Extendeddatetimeattributes { Object = dst, Objecttypedefinition = otd, Value = expirationDate });

                                        break;
                                }
                                // For a user type, every definition handled above except
                                // AuthenticationConfigurationId ends here.
                                // AuthenticationConfigurationId goes on into the normal copy so
                                // its value is stored.
                                if (otd.Objecttype.Typeidentifier.ToUpper() == "U" && !otd.Fieldname.Equals("AuthenticationConfigurationId"))
                                {
                                    continue; // other User UDFs may have input
                                }
                            }
                            else if (dst.Objectid > 0 && otd.Objecttype.Typeidentifier.ToUpper() == "U")
                            {
                                // remove session after changeover, in this case when setting the standard or the api password 
                                if (otd.Objecttypedefinitionid.Equals(1) && isApiAuth)
                                {
                                    // Compares the authentication configuration sent in src with
                                    // the one stored in dst. When they differ, an API user gets a
                                    // new GUID written into src's string attribute, and all
                                    // sessions of that user are removed.
                                    var authConfIdOtd = allObjectTypeDefinitions.FirstOrDefault(td => td.Fieldname.Equals("AuthenticationConfigurationId"));
                                    if (authConfIdOtd != null)
                                    {
                                        int? srcApiAuth = null;
                                        if (src.ExNA != null && src.ExNA.ContainsKey(authConfIdOtd))
                                        {
                                            srcApiAuth = (int?)((Data.Dal.Extendedattributes)src.ExNA[authConfIdOtd]).Value;
                                        }
                                        int? dstApiAuth = null;
                                        if (dst.ExNA != null && dst.ExNA.ContainsKey(authConfIdOtd))
                                        {
                                            dstApiAuth = (int?)((Data.Dal.Extendedattributes)dst.ExNA[authConfIdOtd]).Value;
                                        }
                                        // A null on one side and a value on the other also counts
                                        // as a difference and triggers the session removal.
                                        if (srcApiAuth != dstApiAuth)
                                        {
                                            //if there is a new password for api auth, set otd to new gui id
                                            if (isApiAuth)
                                            {
                                                string userPassword = string.Empty;
                                                userPassword = Guid.NewGuid().ToString();
                                                ((Data.Dal.Extendedattributes)src.ExSA[otd]).Value = userPassword;
                                            }
                                            //remove all active sessions for that user, they are not valid anymore
                                            new cyravik.Services.UserManagement.BusinessSessionManagement(Session).RemoveAllSessionsForUser(src);
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                    }

                    // OBJ_ fields map to fixed columns. Only a computed value of the matching type
                    // replaces a column. The required and format rules are then checked against
                    // dst's current value, which the earlier copy steps have already filled.
                    if (otd.Fieldname.StartsWith("OBJ_", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // processing standard field names of object metadata
                        switch (otd.Fieldname.ToUpper())
                        {
                            case "OBJ_NAME":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Name != (fieldValueComputed as string))
                                {
                                    dst.Name = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Name))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd,dst.Name))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_DESCRIPTION":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Description != (fieldValueComputed as string))
                                {
                                    dst.Description = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Description))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Description))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_MAILFROM":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Mailfrom != (fieldValueComputed as string))
                                {
                                    dst.Mailfrom = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Mailfrom))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Mailfrom))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_MAILTO":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Mailto != (fieldValueComputed as string))
                                {
                                    dst.Mailto = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Mailto))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Mailto))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_MAILCC":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Mailcc != (fieldValueComputed as string))
                                {
                                    dst.Mailcc = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Mailcc))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Mailcc))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_MAILBCC":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Mailbcc != (fieldValueComputed as string))
                                {
                                    dst.Mailbcc = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Mailbcc))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Mailbcc))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_MAILSENDDATE":
                                // Date columns take only a computed DateTime. The format rule is
                                // applied to the date's ToString() text, so it depends on the
                                // current culture's date format.
                                if (fieldValueComputed != null && fieldValueComputed is DateTime && dst.Mailsenddate != (DateTime)fieldValueComputed)
                                {
                                    dst.Mailsenddate = (DateTime)fieldValueComputed;
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && dst.Mailsenddate == null)
                                    missingFields.Add(otd.Fieldname);
                                if (dst.Mailsenddate != null && !CheckFieldFormatByRegex(otd, dst.Mailsenddate.ToString()))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_MAILSUBJECT":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Mailsubject != (fieldValueComputed as string))
                                {
                                    dst.Mailsubject = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Mailsubject))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Mailsubject))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_BARCODE":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Barcode != (fieldValueComputed as string))
                                {
                                    dst.Barcode = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Barcode))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Barcode))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_DOCUMENTTYPE":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Documenttype != (fieldValueComputed as string))
                                {
                                    dst.Documenttype = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Documenttype))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Documenttype))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_EXTERNALVOUCHERNUMBER":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Externalvouchernumber != (fieldValueComputed as string))
                                {
                                    dst.Externalvouchernumber = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Externalvouchernumber))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Externalvouchernumber))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_VOUCHERNUMBER":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Vouchernumber != (fieldValueComputed as string))
                                {
                                    dst.Vouchernumber = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Vouchernumber))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Vouchernumber))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_VOUCHERTYPE":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Vouchertype != (fieldValueComputed as string))
                                {
                                    dst.Vouchertype = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Vouchertype))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Vouchertype))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_VOUCHERDATE":
                                if (fieldValueComputed != null && fieldValueComputed is DateTime && dst.Voucherdate != (DateTime)fieldValueComputed)
                                {
                                    dst.Voucherdate = (DateTime)fieldValueComputed;
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && dst.Voucherdate == null)
                                    missingFields.Add(otd.Fieldname);
                                if (dst.Voucherdate != null && !CheckFieldFormatByRegex(otd, dst.Voucherdate.ToString()))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_TRANSACTIONKEY":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Transactionkey != (fieldValueComputed as string))
                                {
                                    dst.Transactionkey = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Transactionkey))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Transactionkey))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_TRANSACTIONTYPE":
                                if (fieldValueComputed != null && fieldValueComputed is string && dst.Transactiontype != (fieldValueComputed as string))
                                {
                                    dst.Transactiontype = (fieldValueComputed as string);
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && string.IsNullOrEmpty(dst.Transactiontype))
                                    missingFields.Add(otd.Fieldname);
                                if (!CheckFieldFormatByRegex(otd, dst.Transactiontype))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_VALIDFROM":
                                if (fieldValueComputed != null && fieldValueComputed is DateTime && dst.Validfrom != (DateTime)fieldValueComputed)
                                {
                                    dst.Validfrom = (DateTime)fieldValueComputed;
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && dst.Validfrom == null)
                                    missingFields.Add(otd.Fieldname);
                                if (dst.Validfrom != null && !CheckFieldFormatByRegex(otd, dst.Validfrom.ToString()))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                            case "OBJ_VALIDUNTIL":
                                if (fieldValueComputed != null && fieldValueComputed is DateTime && dst.Validuntil != (DateTime)fieldValueComputed)
                                {
                                    dst.Validuntil = (DateTime)fieldValueComputed;
                                    result.IsDirty = true;
                                }
                                if (otd.Required != null && otd.Required.Value && dst.Validuntil == null)
                                    missingFields.Add(otd.Fieldname);
                                if (dst.Validuntil != null && !CheckFieldFormatByRegex(otd, dst.Validuntil.ToString()))
                                    invalidFormatFields.Add(otd.Fieldname);
                                break;
                        }

                    }
                    else
                    {
                        // fields are not standard object fields
                        // check if valid or re-encode as secure content field
                        if (otd.Fieldlookuptype == (int)dvFieldLookupType.SecuredContent)
                        {
                            // In case of value within secured conten field, check if it is a account id to secure the password value

                            // new value to secure: existing value != new value
                            if (src.ExA.ContainsKey(otd.Objecttypedefinitionid)
                                && src.ExA[otd.Objecttypedefinitionid].Value != null
                            )
                            {
                                // Secured-content values are re-encrypted only when the incoming
                                // text differs from the stored text, so an unchanged stored value
                                // passes through as it is.
                                string fieldValueNew = src.ExA[otd.Objecttypedefinitionid].Value.ToString();
                                string fieldValueOrigin = null;
                                int remainingColId = 0;

                                // check if there is an origin value present
                                if (dst.ExA.ContainsKey(otd.Objecttypedefinitionid))
                                {
                                    if (dst.ExA[otd.Objecttypedefinitionid].Value != null)
                                    {
                                        fieldValueOrigin = dst.ExA[otd.Objecttypedefinitionid].Value.ToString();
                                    }
                                }

                                if (
                                    fieldValueNew != fieldValueOrigin
                                    ) // the user changed the value, change is required
                                {
                                    // origin: check if the orignal value is a secured content item to keep the collection constant
                                    SecuredContentItem originItem = null;
                                    // An existing encrypted value pins its collection:
                                    // remainingColId keeps that collection id, so a new value
                                    // cannot switch to another collection.
                                    if (SecuredContentHelper.IsSecuredContentItem(fieldValueOrigin, out originItem))
                                    {
                                        remainingColId = originItem.Col;
                                    }

                                    // new: check if the new value has a collection that will overrule the original collection id
                                    string newContentCollectionName = null, newContentInputValue = null;
                                    dvSecuredContentDataItem newContentDataItem = null;
                                    // New input may name its collection inside a data item. Plain
                                    // input goes to the 'Standard' collection, and plain input
                                    // that is already in the stored internal format is refused.
                                    if (SecuredContentHelper.IsDvSecuredContentDataItem(
                                        fieldValueNew, out newContentDataItem))
                                    {
                                        // a collection name is present in the new value, use this one
                                        newContentCollectionName = newContentDataItem.CollectionName;
                                        newContentInputValue = newContentDataItem.Data;
                                    }
                                    else
                                    {
                                        // input taken as outer value: check if it is secured content item, because that is not allowed
                                        SecuredContentItem newContentItem = null;
                                        if (SecuredContentHelper.IsSecuredContentItem(fieldValueNew, out newContentItem))
                                        {
                                            throw new ApplicationException("SecuredContent: Invalid data! Tried to store with internal data format.");
                                        }
                                        newContentCollectionName = "Standard";
                                        newContentInputValue = fieldValueNew;
                                    }
                                    
                                        
                                    // check and find collection to use
                                    Data.Dal.Sccollections collectionSecureContent = null;

                                    // The name 'USER' in any case selects the current user's
                                    // personal key collection. A user without a key leaves the
                                    // collection null, and the not-found error follows.
                                    if (newContentCollectionName.Equals("USER", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // fetch from special collection
                                        Data.Dal.Sckeys scKey = Business.SecuredContent.FindPersonalKey(ActiveUserSession.User);
                                        if (scKey != null) collectionSecureContent = scKey.Sccollection;
                                    }
                                    else
                                    {
                                        // get standard collection or special one by name
                                        collectionSecureContent = Business.SecuredContent.FindCollectionByName(newContentCollectionName);
                                    }
                                    if (collectionSecureContent == null)
                                    {
                                        var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_SecuredContentException_CollectionNotFound", newContentCollectionName);
                                        throw new Contract.Exceptions.SecuredContentException(ActiveUserSession.Userloginname, msg);
                                    }
                                    // Example: a field stored in collection 3 with new input
                                    // naming a collection whose id is 5 is refused. Input for
                                    // collection 3, or a field with no previous value, passes.
                                    if (remainingColId > 0 && collectionSecureContent.Sccollectionid != remainingColId)
                                    {
                                        var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObject", "SetObject_SecuredContentException_CannotChangeCollection");
                                        throw new Contract.Exceptions.SecuredContentException(ActiveUserSession.Userloginname, msg);
                                    }

                                    // create new value in format V2
                                    SecuredContentItem resultItemSecureContent = new SecuredContentItem()
                                    {
                                        Col = collectionSecureContent.Sccollectionid,
                                        C = StringEncryptorV2.EncryptString(newContentInputValue, collectionSecureContent.Colpublickey),
                                        V = 2
                                    };
                                    // The encrypted item replaces the value in src, not dst. The
                                    // generic copy below then compares it and copies it into dst
                                    // like any other attribute.
                                    src.ExA[otd.Objecttypedefinitionid].Value = resultItemSecureContent.ToJson();
                                    // END new value in DB format

                                    result.SecuredContentEdited = true;
                                    result.EditedSecuredContentProperties.Add(otd);
                                }

                            }
                            // End of check for secured content
                        }

                        // "normal" UDF, check changes or delete
                        if (dst.ExA.ContainsKey(otd.Objecttypedefinitionid))
                        {
                            // Existing attribute without a computed value: the incoming value
                            // replaces it, and an attribute absent from src is set to null, so
                            // leaving a field out of src clears it. A computed value replaces the
                            // stored one when Equals reports a difference.
                            Data.Dal.Extendedattributes ea = dst.ExA[otd.Objecttypedefinitionid];
                            if (fieldValueComputed == null)
                            {
                                //normal autocalc field with no conditions met, update simply with input data
                                if (src.ExA.ContainsKey(otd.Objecttypedefinitionid))
                                {
                                    var data = src.ExA[otd.Objecttypedefinitionid];
                                    if (!Object.Equals(data.Value, ea.Value))
                                    {
                                        result.IsDirty = true;
                                        ea.Value = data.Value;
                                    }
                                }
                                else
                                {
                                    if (ea.Value != null)
                                    {
                                        ea.Value = null;
                                        result.IsDirty = true;
                                    }
                                }
                            }
                            else //normal autocalc field with correct condition and non-null value result from the rule
                            {
                                if (!fieldValueComputed.Equals(ea.Value))
                                {
                                    result.IsDirty = true;
                                    ea.Value = fieldValueComputed;
                                }
                            }
                        }
                        else
                        {
                            // New attribute: a non-null incoming value is added to the dictionary
                            // that matches its runtime class. A computed value is added by
                            // Fieldtypeid, with 1 to 6 mapping to ExSA, ExNA, ExDA, ExCA, ExBA and
                            // ExTA. Any other field type id adds nothing but still marks the
                            // result dirty.
                            if (fieldValueComputed == null)
                            {
                                if (src.ExA.ContainsKey(otd.Objecttypedefinitionid))
                                {
                                    Data.Dal.Extendedattributes srcea = src.ExA[otd.Objecttypedefinitionid];
                                    if (srcea.Value != null)
                                    {
                                        result.IsDirty = true;
                                        if (srcea is Data.Dal.Extendedboolattributes) dst.ExBA.Add(otd, new Data.Dal.Extendedboolattributes { Object = dst, Objecttypedefinition = otd, Value = ((srcea as Data.Dal.Extendedboolattributes).Value) });
                                        else if (srcea is Data.Dal.Extendedcurrencyattributes) dst.ExCA.Add(otd, new Data.Dal.Extendedcurrencyattributes { Object = dst, Objecttypedefinition = otd, Value = ((srcea as Data.Dal.Extendedcurrencyattributes).Value) });
                                        else if (srcea is Data.Dal.Extendeddatetimeattributes) dst.ExDA.Add(otd, new Data.Dal.Extendeddatetimeattributes { Object = dst, Objecttypedefinition = otd, Value = ((srcea as Data.Dal.Extendeddatetimeattributes).Value) });
                                        else if (srcea is Data.Dal.Extendednumericattributes) dst.ExNA.Add(otd, new Data.Dal.Extendednumericattributes { Object = dst, Objecttypedefinition = otd, Value = ((srcea as Data.Dal.Extendednumericattributes).Value) });
                                        else if (srcea is Data.Dal.Extendedstringattributes) dst.ExSA.Add(otd, new Data.Dal.Extendedstringattributes { Object = dst, Objecttypedefinition = otd, Value = ((srcea as Data.Dal.Extendedstringattributes).Value) });
                                        else if (srcea is Data.Dal.Extendedtextattributes) dst.ExTA.Add(otd, new Data.Dal.Extendedtextattributes { Object = dst, Objecttypedefinition = otd, Value = ((srcea as Data.Dal.Extendedtextattributes).Value) });
                                    }
                                }
                            }
                            else
                            {
                                result.IsDirty = true;
                                switch (otd.Fieldtype.Fieldtypeid)
                                {
                                    case 1: dst.ExSA.Add(otd, new Data.Dal.Extendedstringattributes { Object = dst, Objecttypedefinition = otd, Value = fieldValueComputed }); break;
                                    case 2: dst.ExNA.Add(otd, new Data.Dal.Extendednumericattributes { Object = dst, Objecttypedefinition = otd, Value = fieldValueComputed }); break;
                                    case 3: dst.ExDA.Add(otd, new Data.Dal.Extendeddatetimeattributes { Object = dst, Objecttypedefinition = otd, Value = fieldValueComputed }); break;
                                    case 4: dst.ExCA.Add(otd, new Data.Dal.Extendedcurrencyattributes { Object = dst, Objecttypedefinition = otd, Value = fieldValueComputed }); break;
                                    case 5: dst.ExBA.Add(otd, new Data.Dal.Extendedboolattributes { Object = dst, Objecttypedefinition = otd, Value = fieldValueComputed }); break;
                                    case 6: dst.ExTA.Add(otd, new Data.Dal.Extendedtextattributes { Object = dst, Objecttypedefinition = otd, Value = fieldValueComputed }); break;
                                }
                            }
                        }

                        // The required check skips the three user system definitions and reports
                        // the prompt, whereas the OBJ_ branch above reports the field name.
                        if (otd.Required != null && otd.Required.Value && otd.Objecttypedefinitionid != (int)dvStandardOtd.USER_NAME && otd.Objecttypedefinitionid != (int)dvStandardOtd.USER_PASSWORD && otd.Objecttypedefinitionid != (int)dvStandardOtd.USER_EXPIRYDATE)
                            if (!dst.ExA.ContainsKey(otd.Objecttypedefinitionid) || dst.ExA[otd.Objecttypedefinitionid].Value == null) 
                                missingFields.Add(otd.Prompt);

                        // Format is only checked when the definition has one and the stored value
                        // is not null; the value is compared through its ToString() text.
                        if (!string.IsNullOrEmpty(otd.Fieldformat))
                            if (dst.ExA.ContainsKey(otd.Objecttypedefinitionid) 
                                && dst.ExA[otd.Objecttypedefinitionid].Value != null
                                && !CheckFieldFormatByRegex(otd, dst.ExA[otd.Objecttypedefinitionid].Value.ToString()))
                                invalidFormatFields.Add(otd.Prompt); 
                    }
                }
                // Missing fields are reported before format errors, so a record with both problems
                // sees only the missing-field exception.
                if (missingFields.Count > 0)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_RequiredFieldMissingException", string.Join(", ", missingFields));
                    throw new RequiredFieldMissingException(ActiveUserSession.Userloginname, msg);
                }

                if (invalidFormatFields.Count > 0)
                {
                    var msg = LocalizedMessageHelper.GetMessage(ActiveUserSession, "EditObject", "EditObject_InvalidDataFormatException", string.Join(", ", invalidFormatFields));
                    throw new InvalidDataFormatException(ActiveUserSession.Userloginname, msg);
                }
            }

            return result;
        }

        /// <summary>
        /// Merges property lists by FieldId. Unknown ids are appended as the same instance, marked
        /// Dirty. Known ids are overwritten only when the source value is not null. Returns whether
        /// anything was added or OverwriteValue reported a change. A null src returns false; dst
        /// must not be null.
        /// </summary>
        internal bool CopyObjectProperties(List<dvObjectProperty> src, List<dvObjectProperty> dst)
        {
            bool dirty = false;

            if (src != null)
            {
                foreach (var pSrc in src)
                {
                    if (!dst.Exists(p => p.FieldId == pSrc.FieldId))
                    {
                        dst.Add(pSrc);
                        pSrc.Dirty = true;
                        dirty = true;
                    }
                    else
                    {
                        if (!pSrc.HasNullValue())
                        {
                            // OverwriteValue is placed before '|| dirty' so it always runs, even
                            // after dirty is already true.
                            dirty = dst.Where(p => p.FieldId == pSrc.FieldId).First().OverwriteValue(pSrc) || dirty;
                        }
                    }
                }
            }
            return dirty;
        }

        /// <summary>
        /// Finds the live record of the given type with this name in one system reference. The name
        /// match ignores case, so 'Admin' and 'ADMIN' collide. More than one match throws, and no
        /// match returns null.
        /// </summary>
        private Data.Dal.Objects GetOldUserOrGroupObject(int systemReference, string userOrGroupName, Data.Dal.Objecttypes ot)
        {
            var criteria = Session.CreateCriteria<Data.Dal.Objects>();
            // Deleteflag values up to and including TO_BE_ARCHIVED count as live, matching the
            // not-found threshold used elsewhere in this class.
            criteria.Add(Restrictions.Eq("Name", userOrGroupName).IgnoreCase())
                .Add(Restrictions.Eq("Objecttype", ot.Objecttypeid))
                .Add(Restrictions.Eq("Systemreference", systemReference))
                .Add(Restrictions.Le("Deleteflag", (int)dvDeleteFlag.TO_BE_ARCHIVED));

            IList<Data.Dal.Objects> users = criteria.List<Data.Dal.Objects>();

            if (users != null && users.Count > 1)
            {
                var msg = LocalizedMessageHelper.GetMessage(this.ActiveUserSession, "EditObject", "EditObject_DuplicateUserOrGroupException", ot.Internalname, userOrGroupName);
                throw new DuplicateUserOrGroupException(this.ActiveUserSession.Userloginname, msg);
            }
            if (users != null && users.Count == 1)
            {
                return users[0];
            }
            
            return null;
        }

        private bool CheckFieldFormatByRegex(Data.Dal.Objecttypedefinition otd, string valueToCheck)
        {
            bool isCorrect = false;
            // Returns true without matching when no format is set, or for a currency field whose
            // format equals a culture name such as 'de-DE', compared ignoring case.
            if (string.IsNullOrEmpty(otd.Fieldformat) || (otd.Fieldtype.Fieldtypeid == (int)cyravik.Services.Common.dvFieldtype.Currency && System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures).Any(culture => string.Equals(culture.Name, otd.Fieldformat, StringComparison.CurrentCultureIgnoreCase) ) ))
            {
                isCorrect = true;
            }
            else
            {
                if (string.IsNullOrEmpty(valueToCheck))
                {
                    // An empty value passes only when the field is not required; an optional field
                    // with pattern '^[0-9]+$' and no value is accepted.
                    isCorrect = (otd.Required == null) || !otd.Required.Value;
                }
                else
                {
                    try
                    {
                        //affects .NET framework version since dll hell rules apply, see also: https://stackoverflow.com/questions/15020629/timeout-on-regex-constructor
                        Match match = Regex.Match(valueToCheck, otd.Fieldformat, RegexOptions.Compiled | RegexOptions.IgnoreCase); 
                        // Match searches anywhere in the value unless the pattern anchors itself:
                        // the pattern '[0-9]{3}' accepts 'AB1234'. Letter case is ignored for
                        // every pattern.
                        isCorrect = match.Success;
                    }
                    catch (Exception ex)
                    {
                        // A pattern the regex engine rejects is logged with the field name,
                        // definition id, pattern and value, and counts as a format failure instead
                        // of propagating.
                        aku.WarnFormat("Error checking field format for field {0} (object type definition id: {1}) with field format regex {2} for value {3}. Details: {4}",
                            otd.Fieldname, otd.Objecttypedefinitionid, otd.Fieldformat, valueToCheck, ex.Message);
                        isCorrect = false;
                    }
                }
            }
            return isCorrect;
        }

        /// <summary>
        /// Returned by CopyAdvancedObjectProperties. IsDirty reports any change on the target, and
        /// the secured-content flag and list let EditObject log a separate EditSecuredContent
        /// event.
        /// </summary>
        internal class EditObjectFieldOperationResult
        {
            internal bool IsDirty { get; set; }
            internal bool SecuredContentEdited { get; set; }
            internal List<Data.Dal.Objecttypedefinition> EditedSecuredContentProperties { get; set; }
        }

        /// <summary>
        /// Selects which AutoCalcMode flag a definition must carry for autocalc to run.
        /// CreateNewObject passes NewObject, EditObject passes ObjectUpdate and SetParent passes
        /// SetParent, while ObjectMaintenance pairs with AutoCalcForObjectMaintenance.
        /// </summary>
        internal enum ObjectOperation
        {
            NewObject,
            ObjectUpdate,
            SetParent,
            ObjectMaintenance
        }

    }
}
