using System.Collections.Generic;
using NHibernate.Criterion;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Configuration;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System;
using cyravik.Contract.Exceptions;
using cyravik.Services.Helper;
using NHibernate;
using cyravik.Services.MyWorkspaceFunctions;

namespace cyravik.Services.Common
{
    /// <summary>
    /// Facade for all functions related to the my workspace
    /// </summary>
    internal class BusinessMyWorkspace : BusinessBase
    {
        #region constructor
        internal BusinessMyWorkspace(BusinessContext context) : base(context) { }
        #endregion

        #region internal partial methods
        /// <summary>
        /// Gets the objects of the current user's workspace the user is allowed to search for.
        /// </summary>        
        internal IList<Objects> GetMyWorkspace(List<dvSort> sortConditions)
        {
            // Only objects the user may search are returned, even if more are stored in the
            // workspace.
            AccessRights searchRightsFilter = new AccessRights((int)AccessPermission.ShowObjectEntry);

            // Build Subselect for 'workspace'
            var subSelect_Workspace = DetachedCriteria.For<Myworkspace>("myw")
                 .Add(Restrictions.Eq("myw.User", ActiveUserSession.User))
                 .SetProjection(Projections.Property("myw.Object"));

            // Build Outer select
            var outerQuery = DetachedCriteria.For<Objects>("obj")
                .Add(Subqueries.PropertyIn("Objectid", subSelect_Workspace));

            // Every object type is passed as an allowed provider, so the type list does not narrow
            // the result.
            int[] allowedOutputProviderIds = StaticObjects.AutoMapperInstance.Map<System.Collections.Generic.IList<Objecttypes>, int[]>(Business.ObjectTypes.GetObjectTypes());

            // Excecute query
            int total;
            // The zero paging arguments are passed through to the security query together with the
            // sort conditions.
            IList<Objects> tmpResult = Business.RuleBasedSecurity.GetResultSetForCriteria(allowedOutputProviderIds, outerQuery, searchRightsFilter, sortConditions, 0, 0, false, out total, ValidatedRequestContext.SystemReferenceId);


            return tmpResult;
        }

        /// <summary>
        /// Gets a value indicating whether an object has been added to the user's workspace
        /// </summary>
        internal bool IsWorkspace(int objectId)
        {
            // Myworkspace is looked up by the composite key of object and current user.
            return Session.Get<Myworkspace>(new Myworkspace { Object = objectId, User = ActiveUserSession.User }) != null;
        }

        /// <summary>
        /// Adds an object to the workspace of a certain user.
        /// </summary>
        internal Objects AddToMyWorkspace(int objectId, int userId)
        {
            // Check: Performing user is requested user or is Admin
            if (userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                // Only the user themselves or an admin may change a workspace; any other caller
                // gets an access-rights error.
                LocalizedServerMessage localizedServerMessage = Services.Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "AddToMyWorkspace", "AddToMyWorkspace_InsufficientAccessRightsException_WrongUser", ActiveUserSession.User, userId);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, localizedServerMessage);
            }

            // For another user, the name comes from that user's object row, which is assumed to
            // exist.
            string userName = userId == ActiveUserSession.User ? ActiveUserSession.Userloginname : (Session.Get<Objects>(userId)).Name;

            Objects addItemToWorkspace = null;
            // This call returns the rights and also loads the object, which becomes the return
            // value.
            var accessRightsObj = Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out addItemToWorkspace);

            // Does User have rights for getting the semi-complete object (search accessrights)?
            if (!accessRightsObj.ShowObjectEntry)
            {
                LocalizedServerMessage localizedServerMessage = cyravik.Services.Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "AddToMyWorkspace", "AddToMyWorkspace_InsufficientAccessRightsException_NoAccessToObject", ActiveUserSession.Userloginname, objectId, userName);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, localizedServerMessage);
            }

            // Store AccessRights in custom property
            addItemToWorkspace.AccessRight = (int)accessRightsObj.AccessRight;

            // Adding an object twice is idempotent; an existing entry is left untouched, including
            // its date.
            Myworkspace checkExistingItem = Session.Get<Myworkspace>(new Myworkspace { Object = objectId, User = userId, });
            if (checkExistingItem == null)
            {
                // If it does not exist, save it now.
                Myworkspace newItem = new Myworkspace { Object = objectId, User = userId, Dateadded = DateTime.Now };
                Session.Save(newItem);
            }

            // The object is returned with AccessRight filled in, even when the entry already
            // existed.
            return addItemToWorkspace;
        }

        /// <summary>
        /// Removes an object from the my workspace list of a user.
        /// </summary>
        internal void RemoveFromMyWorkspace(int objectId, int userId)
        {
            // Check: Performing user is requested user or is Admin
            if (userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                LocalizedServerMessage localizedServerMessage = Services.Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "RemoveFromMyWorkspace", "RemoveFromMyWorkspace_InsufficientAccessRightsException_WrongUser", ActiveUserSession.User, userId);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, localizedServerMessage);
            }

            // Delete object by objectID and userID
            var query = Session.CreateQuery("DELETE FROM Myworkspace mw WHERE mw.Object=:object AND mw.User=:user")
                .SetParameter<int>("object", objectId)
                .SetParameter<int>("user", userId);
            // Removing an entry that does not exist deletes zero rows and is not an error.
            query.ExecuteUpdate();

        }

        /// <summary>
        /// Removes all objects from the workspace of a certain user.
        /// </summary>
        internal void ClearMyWorkspace(int userId)
        {
            // Check: Performing user is requested user or is Admin
            if (userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                LocalizedServerMessage localizedServerMessage = Services.Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "ClearMyWorkspace", "ClearMyWorkspace_InsufficientAccessRightsException_WrongUser", ActiveUserSession.User, userId);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, localizedServerMessage);
            }


            // Delete object by userID
            var query = Session.CreateQuery("DELETE FROM Myworkspace mw WHERE mw.User=:user")
                .SetParameter<int>("user", userId);
            // This removes every entry of that user in one bulk HQL delete, without loading the
            // entries.
            query.ExecuteUpdate();

        }

        /// <summary>
        /// Adds an external object by its external reference to the user's workspace. Automatically adds the base object to the db and returns it
        /// </summary>
        internal Objects AddExternalObjectToMyWorkspace(int objectTypeId, string externalReference, int userId, out bool isNewObject, out bool isDirty)
        {
            // Check: Performing user is requested user or is Admin
            if (userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0)
            {
                aku.Info("userId != ActiveUserSession.User && ActiveUserSession.IsAdmin == 0");
                LocalizedServerMessage localizedServerMessage = Services.Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "AddExternalObjectToMyWorkspace", "AddExternalObjectToMyWorkspace_InsufficientAccessRightsException_WrongUser", ActiveUserSession.User, userId);
                throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, localizedServerMessage);
            }
            // A nonzero user id must resolve to an existing object row, otherwise the call fails
            // as if the user were wrong.
            if (userId != 0)
            {
                Objects objUser = Session.Get<Objects>(userId);
                if (objUser == null)
                {
                    aku.Info("objUser == null");
                    LocalizedServerMessage localizedServerMessage = Services.Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "AddExternalObjectToMyWorkspace", "AddExternalObjectToMyWorkspace_InsufficientAccessRightsException_WrongUser", ActiveUserSession.User, userId);
                    throw new InsufficientAccessRightsException(userId.ToString(), localizedServerMessage);
                }
            }

            // Check: is external type?
            var objExternalType = Business.ObjectTypes.GetObjectType(objectTypeId);
            // An unknown type id and a non-external type raise the same exception type with
            // different messages.
            if (objExternalType == null)
            {
                LocalizedServerMessage localizedServerMessage = Services.Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "AddExternalObjectToMyWorkspace", "AddExternalObjectToMyWorkspace_ObjecttypeNotFoundException", objectTypeId);
                throw new ObjecttypeNotFoundException(ActiveUserSession.Userloginname, localizedServerMessage);
            }
            // Only types with the identifier "E", compared without regard to case, are accepted as
            // external.
            if (!(objExternalType.Typeidentifier.Equals("E", StringComparison.CurrentCultureIgnoreCase)))
            {
                LocalizedServerMessage localizedServerMessage = Services.Helper.LocalizedMessageHelper.GetMessage(ActiveUserSession, "AddExternalObjectToMyWorkspace", "AddExternalObjectToMyWorkspace_ObjecttypeNotFoundException_NoExternalType", objExternalType.Name, objExternalType.Internalname, objExternalType.Objecttypeid);
                throw new ObjecttypeNotFoundException(ActiveUserSession.Userloginname, localizedServerMessage);
            }

            Objects externalObject = null;
            // The out flags default to false when neither provider path runs.
            isNewObject = false;
            isDirty = false;
            // Check if it is possible to get objects for this object type
            if (Business.ProviderFunctions.IsSystemLinkQuery(objExternalType))
            {
                // System-link types are tried before lookup-plugin types.
                externalObject = Business.ProviderFunctions.GetExternalObjectByReference(ValidatedRequestContext.SystemReferenceId, externalReference, objExternalType, out isNewObject, out isDirty);
            }
            else if (Business.LookupPluginManagement.IsLookupPluginQuery(objExternalType))
            {
                // If neither branch matches, externalObject stays null and the dereference below
                // throws.
                externalObject = Business.LookupPluginManagement.GetExternalObjectByReference(ValidatedRequestContext.SystemReferenceId, externalReference, objExternalType, out isNewObject, out isDirty);
            }


            // Add Object to workspace of given user
            externalObject = AddToMyWorkspace(externalObject.Objectid, userId);

            // Remove edit rights from the external object
            AccessRights accRights = new AccessRights(externalObject.AccessRight);
            // The edit flags are removed by subtracting them, and each is subtracted only if it is
            // set, so no bit can underflow.
            if (accRights.EditObjectEntry) externalObject.AccessRight -= (int)AccessPermission.EditObjectEntry;
            if (accRights.EditObjectDetails) externalObject.AccessRight -= (int)AccessPermission.EditObjectDetails;
            if (accRights.EditDocument) externalObject.AccessRight -= (int)AccessPermission.EditDocument;

            return externalObject;
        }

        internal IList<Objects> GetMyWorkspaceQuicksearchResults(string searchTerm, int pageSize, int pageNumber, List<dvSort> sortConditions, out int totalItemCount)
        {
            List<Objects> result = new List<Objects>();
            int externalObjectIdCounter = -1;
            totalItemCount = 0;

            // A null or empty search term returns no results and a total of zero.
            if (String.IsNullOrEmpty(searchTerm)) return result;

            // A trailing wildcard is appended, so "abc" is searched as "abc*".
            if (!searchTerm.EndsWith("*")) searchTerm += "*";

            GetObjecttypes filters = new GetObjecttypes()
            {
                FilterByAccessibilityByCurrentUser = true,
                MyWorkspaceTypesOnly = true
            };

            var validObjectTypes = Business.ObjectTypes.FilterObjectTypes(filters);

            foreach (var typ in validObjectTypes)
            {
                var cons = new Constritems()
                {
                    Andor = 0,
                    Constraintitemid = 1, //fixer Fake
                    Field = (int)dvStandardField.StandardFieldGeneralMedia,
                    Operator = "=",
                    Position = 1, //Fake
                    Value = searchTerm
                };

                List<Constritems> constrItemsList = new List<Constritems>(1);
                constrItemsList.Add(cons);

                var constr = new Constr()
                {
                    Constrainttype = "Q",//Fake
                    Systemreference = ActiveUserSession.Systemreference,
                    Objecttype = typ.Objecttypeid,
                    Constritems = constrItemsList
                };

                int itemCounter = 0; //Counter aus der Suche -macht eigenlich keinen Sinn, weil beim merging mehrere provider addiert werden muessen
                // Each type contributes at most 50 hits, but the provider's full count is added to
                // the total, so the total can exceed the list that is paged.
                IList<Objects> tmpResult = Business.Search.GetAdvancedQueryResults(constr, sortConditions, 50, 0, out itemCounter);

                if (tmpResult != null && tmpResult.Count > 0)
                {
                    // Only the first row is checked; if it is external, the whole batch is
                    // renumbered with unique negative ids that continue across types.
                    bool isExternalObject = (tmpResult[0].Objectid < 0);
                    if (isExternalObject)
                    {
                        for (int i = 0; i < tmpResult.Count; i++) tmpResult[i].Objectid = externalObjectIdCounter--;
                    }
                    result.AddRange(tmpResult);
                }
                totalItemCount += itemCounter;
            }

            // Hier muss umsortiert werden, falls von der Sortierung her noch nichts definiert ist, immer nach Änderungsdatum
            if (sortConditions == null || sortConditions.Count == 0)
            {
                // With no sort conditions given, results are sorted newest first by last change
                // date, and the caller's list is changed in place.
                if (sortConditions == null) sortConditions = new List<dvSort>();
                sortConditions.Add(new dvSort() { SortOrder = dvSortOrder.Desc, SortProperty = dvStandardField.Object_DateEdited });
            }
            result = SortHelper.SortObjectsList(result, sortConditions);

            //Paging results after merging
            int thisPageSize = pageSize;
            // For the last partial page, the size is the remainder; for example, 450 results at
            // 200 per page give 50 on page 2.
            if (result.Count < (pageNumber + 1) * pageSize)
            {
                thisPageSize = (result.Count % pageSize);
            }
            // Pages that start past the end return an empty list.
            if (pageNumber * pageSize > result.Count) return new List<Objects>();
            result = result.GetRange(pageNumber * pageSize, thisPageSize);

            return result;
        }
        #endregion

    }
}
