/*
 * Reads, filters, validates, saves and deletes object type records through an NHibernate session.
 * ObjectTypesDictionary is the in-memory source for the lookup methods. Each access queries every
 * object type with a cacheable criteria query, leaves out ids listed in the ForbiddenObjecttypes
 * restriction, and returns a new dictionary. FilterObjectTypes instead builds its own criteria and
 * can add types found through object ACL rights. SetObjectType and DeleteObjectType change stored
 * data and then clear ConfigurationCache, so later reads see the change.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Operations.Configuration;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate.Criterion;
using cyravik.Services.Helper;
using System.Xml;
using System.Linq;
using cyravik.Services.BatchImportAPI;
using NHibernate;

namespace cyravik.Services.Configuration
{
    /// <summary>
    /// Works through the Session and ActiveUserSession it inherits from BusinessBase. It keeps no
    /// state of its own; every lookup goes back to ObjectTypesDictionary or the session.
    /// </summary>
    internal class BusinessObjectTypes : BusinessBase
    {
        #region Constructor

        internal BusinessObjectTypes(BusinessContext context) : base(context)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Maps each allowed object type by its numeric id and by a string key. The getter runs the
        /// query and builds the dictionary again on every access, so callers that read it more than
        /// once in a method run the criteria more than once.
        /// </summary>
        public MultiKeyDictionary<int, string, Objecttypes> ObjectTypesDictionary
        {
            get
            {
                MultiKeyDictionary<int, string, Objecttypes> oddictionary = new MultiKeyDictionary<int, string, Objecttypes>();

                var criteria = Session.CreateCriteria<Objecttypes>();
                // Marks the query as cacheable in the NHibernate query cache, so repeated builds
                // of the dictionary can be answered without another database round trip when that
                // cache is enabled.
                criteria.SetCacheable(true);
                var objectTypesList = criteria.List<Objecttypes>();

                // Stays null when the restriction is absent, and the filter below then lets every
                // type through. The restriction value is a comma-separated id list, for example
                // "7,12" gives ids 7 and 12.
                IEnumerable<int> forbiddenObjecttypesIds = null;
                if (StaticObjects.Restrictions.Keys.Contains("ForbiddenObjecttypes"))
                {
                    forbiddenObjecttypesIds = (StaticObjects.Restrictions["ForbiddenObjecttypes"].RestrictionValue ?? "").Split(',').Select(int.Parse);
                }
                // The string key is the upper-cased Internalname when one is set. Otherwise it is
                // Name as stored, not upper-cased. For example, Internalname "invoice" gives key
                // "INVOICE", and an empty Internalname with Name "Contract" gives key "Contract".
                foreach (Objecttypes ot in objectTypesList)
                {
                    // Prevent the use of case sensitive object types
                    string key = (string.IsNullOrEmpty(ot.Internalname) ? ot.Name : ot.Internalname.ToUpper());
                    // Only add when not forbidden
                    if (forbiddenObjecttypesIds == null || !forbiddenObjecttypesIds.Contains(ot.Objecttypeid))
                    {
                        oddictionary.Add(ot.Objecttypeid, key, ot);
                    }
                }
                // Forbidden types are absent from the result, so GetObjectType and the other
                // lookups below return nothing for them.
                return oddictionary;
            }
        }

        #endregion

        /// <summary>
        /// Get an objecttype by its id
        /// </summary>
        /// <param name="objectTypeId">objecttype id</param>
        /// <returns>Objecttypes</returns>
        public Objecttypes GetObjectType(int objectTypeId)
        {
            Objecttypes oType = null;
            // Returns null for an unknown or forbidden id. The check and the read each build the
            // dictionary again, because the property has no stored instance.
            if (ObjectTypesDictionary.ContainsKey(objectTypeId))
            {
                oType = ObjectTypesDictionary[objectTypeId];
            }
            return oType;
        }
        
        /// <summary>
        /// Get list of objecttypes by type identifier e.g. to get all documenttypes "D"
        /// </summary>
        /// <param name="typeIdentifier">typeIdentifier</param>
        /// <returns>List of Objecttypes</returns>
        public IList<Objecttypes> GetObjectTypesByTypeIdentifier(params string[] typeIdentifier)
        {
            // Upper-cases both sides, so a call with "d" matches types whose Typeidentifier is
            // "D". Several identifiers may be passed at once, and the result is sorted by Name.
            return ObjectTypesDictionary.baseDictionary.Values
                .Where(x => typeIdentifier.ToList().ConvertAll(u => u.ToUpper()).Contains(x.Typeidentifier.ToUpper()))
                .OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Get an objecttype by its name
        /// </summary>
        /// <param name="objectTypeName">objecttype name</param>
        /// <returns>Objecttypes</returns>
        internal Objecttypes GetObjectTypeByName(string objectTypeName)
        {
            // Compares only Name, case-insensitively with the invariant culture. Internalname is
            // not considered, and the first match in dictionary order is returned, or null when
            // none matches.
            foreach (Objecttypes oType in ObjectTypesDictionary.baseDictionary.Values)
            {
                if (oType.Name.Equals(objectTypeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return oType;
                }
                
            }
            return null;
        }

        internal IList<Objecttypes> GetObjectTypes()
        {
            // Returns a new list of the allowed types with forbidden ids left out, in the
            // dictionary's enumeration order.
            return ObjectTypesDictionary.baseDictionary.Values.ToList();
        }
        
        /// <summary>
        /// Filter Objecttypes
        /// </summary>
        /// <param name="request">filter param</param>
        /// <returns>List of Objecttypes</returns>
        internal IList<Objecttypes> FilterObjectTypes(GetObjecttypes request)
        {
            // Builds one criteria query, sorted by name, to which each active request filter adds
            // a restriction. Zero, null or empty filter values add nothing.
            var criteria = Session.CreateCriteria<Objecttypes>("ot")
                    .SetCacheable(true)
                .AddOrder(Order.Asc("ot.Name"));

            if (request.FilterById > 0)
                criteria.Add(Restrictions.Eq("ot.Objecttypeid", request.FilterById));

            if (!string.IsNullOrEmpty(request.FilterByName))
                criteria.Add(Restrictions.Eq("ot.Name", request.FilterByName).IgnoreCase());

            if (!string.IsNullOrEmpty(request.FilterByInternalName))
                criteria.Add(Restrictions.Eq("ot.Internalname", request.FilterByInternalName).IgnoreCase());

            // A null Typehidden counts as visible here, as well as 0.
            if (!request.IncludeHiddenTypes)
            {
                criteria.Add(Restrictions.Or(
                    Restrictions.Eq("ot.Typehidden", 0),
                    Restrictions.IsNull("ot.Typehidden")));
            }

            if (request.MyWorkspaceTypesOnly)
            {
                // Limits the result to types whose identifier is exactly "W" or "E".
                string[] typeIdentifiers = {"W", "E"};
                criteria.Add(Restrictions.In("ot.Typeidentifier", typeIdentifiers));
            }

            // Applies the same forbidden-id list as the dictionary, but in the database query, so
            // forbidden types never come back from either query path.
            if (StaticObjects.Restrictions.Keys.Contains("ForbiddenObjecttypes"))
            {
                var forbiddenObjecttypesIds = (StaticObjects.Restrictions["ForbiddenObjecttypes"].RestrictionValue ?? "").Split(',').Select(int.Parse);
                criteria.Add(Restrictions.Not(Restrictions.In("ot.Objecttypeid", forbiddenObjecttypesIds.ToArray())));
            }

            // When the caller asks for the current user's accessible types, the result is the
            // union of two sources: types on which a user or group rule grants a right above zero,
            // and types that have objects in the user's system reference with an ACL right above
            // zero.
            if (request.FilterByAccessibilityByCurrentUser)
            {
                // The subquery projects the object type of every Groupsandrules row whose Group is
                // the user or one of their groups and whose Right is above zero. The outer
                // criteria keeps only type ids found in that projection.
                var accessibleObjectTypesCriteria = DetachedCriteria.For(typeof(Groupsandrules), "g")
                                        .Add(Restrictions.In("g.Group", ActiveUserSession.AllUserAndGroupIds))
                                        .Add(Restrictions.Gt("g.Right", 0))
                                        .SetProjection(Projections.Property("g.Objecttype"));

                criteria.Add(Subqueries.PropertyIn("ot.Objecttypeid", accessibleObjectTypesCriteria));

                List<Objecttypes> objectTypes = criteria.List<Objecttypes>().ToList();

                // A native SQL query. It finds the distinct object types of objects in the
                // session's system reference that carry at least one aclsecurity row with a
                // positive right for the user or any of their groups.
                string sql = @"SELECT DISTINCT(o.objecttype) FROM dwadmin.objects o 
                        WHERE o.systemreference = :sysRef 
                        AND EXISTS ( SELECT a.securityid FROM dwadmin.aclsecurity a WHERE a.secobject=o.objectid AND a.secright > 0 AND a.secuser IN( :allUserAndGroupIds ))";

                var accessableObjectTypesWithObjectsQuery = Session.CreateSQLQuery(sql);
                accessableObjectTypesWithObjectsQuery.SetInt32("sysRef", ActiveUserSession.Systemreference);
                // SetParameterList expands the id collection into the IN list, for example ids 4
                // and 9 become IN (4, 9).
                accessableObjectTypesWithObjectsQuery.SetParameterList("allUserAndGroupIds", ActiveUserSession.AllUserAndGroupIds);

                IList<int> accessableObjectTypesWithObjects = accessableObjectTypesWithObjectsQuery.List<int>();

                // The SQL query ignores the request filters, so each type it returns is filtered
                // again in memory. The checks mirror the criteria restrictions above.
                foreach (var otId in accessableObjectTypesWithObjects)
                {
                    // Skips ids returned by the SQL query that are missing from the dictionary,
                    // which happens for types listed under ForbiddenObjecttypes, because the
                    // dictionary leaves them out.
                    Objecttypes oType = GetObjectType(otId);
                    if (oType == null)
                        continue;

                    if (request.FilterById > 0 && oType.Objecttypeid != request.FilterById)
                        continue;

                    if (!string.IsNullOrEmpty(request.FilterByName)
                        && !(oType.Name.Equals(request.FilterByName, StringComparison.CurrentCultureIgnoreCase)))
                        continue;

                    if (!string.IsNullOrEmpty(request.FilterByInternalName) &&
                        !(string.Equals(oType.Internalname, request.FilterByInternalName, StringComparison.CurrentCultureIgnoreCase)))
                        continue;

                    // Only a Typehidden value above zero is dropped here. Null and zero pass, as
                    // in the criteria query.
                    if (!request.IncludeHiddenTypes && oType.Typehidden.HasValue && oType.Typehidden.Value > 0)
                        continue;

                    if (request.MyWorkspaceTypesOnly
                        && (!oType.Typeidentifier.Equals("W", StringComparison.CurrentCultureIgnoreCase)
                            && !oType.Typeidentifier.Equals("E", StringComparison.CurrentCultureIgnoreCase)))
                        continue;

                    // Adds a type only when the criteria result does not already contain its id,
                    // so a type found by both queries appears once. Types added here follow the
                    // sorted list.
                    if (objectTypes.Where(x => x.Objecttypeid == otId).FirstOrDefault() == null)
                    {
                        objectTypes.Add(oType);
                    }
                }

                return objectTypes;
            }
            else
            {
                // Without the accessibility filter the criteria result is returned as is, already
                // sorted by name.
                return criteria.List<Objecttypes>().ToList();
            }
        }

        /// <summary>
        /// Check if the object with the given id is an document type
        /// </summary>
        /// <param name="objectTypeId">objecttype id</param>
        /// <returns>bool</returns>
        internal bool IsDocumentType(int objectTypeId)
        {
            // Compares case-insensitively, so both "d" and "D" count as a document type.
            Objecttypes oType = GetObjectType(objectTypeId);
            if (oType.Typeidentifier.ToUpper() == "D")
                return true;
            else
                return false;
        }

        internal bool IsContainerType(int objectTypeId)
        {
            Objecttypes oType = GetObjectType(objectTypeId);
            // Identifiers "D", "U" and "L" in any case are not containers. Every other identifier,
            // including "C", "W" and "E", is treated as a container.
            switch (oType.Typeidentifier.ToUpper())
            {
                case "D":
                case "U":
                case "L":
                    return false;
                default:
                    return true;
            }
        }
        
        /// <summary>
        /// Create or update an Objecttype
        /// </summary>
        /// <param name="ot">Objecttypes</param>
        public Objecttypes SetObjectType(Objecttypes ot, string imageResourceName)
        {
            // Holds the entity that is finally saved. On update it is the persistent instance
            // loaded from the session. On create it is the caller's object itself.
            Objecttypes otToStore = null;

            if (ot == null)
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_ObjecttypeNotFoundException");
                throw new cyravik.Contract.Exceptions.ObjecttypeNotFoundException(ActiveUserSession.Userloginname, message);
            }
            if (string.IsNullOrEmpty(ot.Name))
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_RequiredFieldMissingException_Name");
                throw new cyravik.Contract.Exceptions.ObjecttypeNotFoundException(ActiveUserSession.Userloginname, message);
            }
            // An empty Displayname falls back to Name, which the check above has already required.
            if (string.IsNullOrEmpty(ot.Displayname))
            {
                ot.Displayname = ot.Name;
            }
            // A positive id means update. Zero or a negative id means a new type.
            if (ot.Objecttypeid > 0)
            {
                // Loads the stored entity and copies the incoming fields onto it, so the session
                // tracks a single instance for this id.
                otToStore = Session.Get<Objecttypes>(ot.Objecttypeid);
                if (otToStore == null)
                {
                    var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_ObjecttypeNotFoundException");
                    throw new cyravik.Contract.Exceptions.ObjecttypeNotFoundException(ActiveUserSession.Userloginname, message);
                }
                // Rejects an empty identifier. Also rejects any change of identifier into or out
                // of "D". For example, stored "C" with incoming "w" is allowed, but stored "D"
                // with incoming "c", or stored "L" with incoming "d", is refused.
                if (string.IsNullOrEmpty(ot.Typeidentifier) || (!otToStore.Typeidentifier.Equals(ot.Typeidentifier, StringComparison.CurrentCultureIgnoreCase) && (otToStore.Typeidentifier.ToUpper() == "D" || ot.Typeidentifier.ToUpper() == "D")))
                {
                    throw new cyravik.Contract.Exceptions.InvalidDataFormatException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForDocument"));
                }
                if (!string.IsNullOrEmpty(ot.Name)) otToStore.Name = ot.Name;
                otToStore.Displayname = ot.Displayname;
                otToStore.Internalname = ot.Internalname;
                otToStore.Allowedparenttypes = ot.Allowedparenttypes;
                otToStore.Defaultdescription = ot.Defaultdescription;
                otToStore.Defaultparent = ot.Defaultparent;
                otToStore.Description = ot.Description;
                otToStore.Descriptionlookup = ot.Descriptionlookup;
                otToStore.Fulltextindexed = ot.Fulltextindexed;
                bool setIcon = false;
                // The stored icons are replaced only when a non-empty Icon is supplied. In that
                // case the selected, medium and large icons are copied too, even if they are
                // empty. Otherwise all four stored icons are kept.
                if ((ot.Icon != null && ot.Icon.Length != 0))
                {
                    otToStore.Icon = ot.Icon;
                    setIcon = true;
                }
                if (setIcon)
                {
                    otToStore.Iconselected = ot.Iconselected;
                    otToStore.Mediumicon = ot.Mediumicon;
                    otToStore.Largeicon = ot.Largeicon;
                }
                otToStore.Postimportscriptcode = ot.Postimportscriptcode;
                otToStore.Postimportscriptfile = ot.Postimportscriptfile;
                otToStore.Predefineddescription = ot.Predefineddescription;
                otToStore.Preimportscriptcode = ot.Preimportscriptcode;
                otToStore.Preimportscriptfile = ot.Preimportscriptfile;
                otToStore.Retentionclass = ot.Retentionclass;
                otToStore.Typehidden = ot.Typehidden;
                otToStore.Typeidentifier = ot.Typeidentifier;
                otToStore.View = ot.View;
                otToStore.Xmltemplate = ot.Xmltemplate;
                otToStore.Updatekeyfields = ot.Updatekeyfields;
                otToStore.Updateloctype = ot.Updateloctype;
                otToStore.Versionincrementstyle = ot.Versionincrementstyle;
                otToStore.Submaintenanceonobjectchange = ot.Submaintenanceonobjectchange;
                // The name must be unique among allowed types, case-insensitively. The type being
                // updated is excluded by its id, so keeping the same name passes.
                if (ObjectTypesDictionary.baseDictionary.Values
                    .Where(x => x.Name.Equals(otToStore.Name, StringComparison.InvariantCultureIgnoreCase) && x.Objecttypeid != ot.Objecttypeid).FirstOrDefault() != null)
                {
                    throw new cyravik.Contract.Exceptions.InvalidDataFormatException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_ObjectTypeExistException", otToStore.Name));
                }

            }
            else
            {
                otToStore = ot;
                // For a new type, any existing allowed type with the same name, ignoring case,
                // blocks the save.
                if (ObjectTypesDictionary.baseDictionary.Values
                    .Where(x => x.Name.Equals(otToStore.Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault() != null)
                {
                    throw new cyravik.Contract.Exceptions.InvalidDataFormatException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_ObjectTypeExistException", otToStore.Name));
                }
            }
            // A named image resource, looked up by name ignoring case, overrides every icon set so
            // far. An unknown name changes nothing, and the icon check below then decides.
            if (!string.IsNullOrEmpty(imageResourceName))
            {
                var criteria = Session.CreateCriteria<Imageresources>().Add(Restrictions.Eq("Name", imageResourceName).IgnoreCase());
                var imageResources = criteria.UniqueResult<Imageresources>();
                if (imageResources != null)
                {
                    otToStore.Icon = imageResources.Imgsmall;
                    otToStore.Iconselected = imageResources.Imgsmallselected;
                    otToStore.Mediumicon = imageResources.Imgmedium;
                    otToStore.Largeicon = imageResources.Imglarge;
                }
            }
            // Icon and Iconselected must both be non-empty. Medium and large icons are optional.
            if (!(otToStore.Icon != null && otToStore.Icon.Length != 0 && otToStore.Iconselected != null
                && otToStore.Iconselected.Length != 0))
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_RequiredFieldMissingException_IconMissing");
                throw new cyravik.Contract.Exceptions.ObjecttypeNotFoundException(ActiveUserSession.Userloginname, message);
            }
            // Missing sizes are filled in cascade. With only Icon and Iconselected set, Mediumicon
            // becomes Icon, and Largeicon then becomes that same Mediumicon.
            if (otToStore.Mediumicon == null || otToStore.Mediumicon.Length == 0) otToStore.Mediumicon = otToStore.Icon;
            if (otToStore.Largeicon == null || otToStore.Largeicon.Length == 0) otToStore.Largeicon = otToStore.Mediumicon;
            // Only U, G, D, L, C, W and E, in any case, are accepted.
            if (string.IsNullOrEmpty(otToStore.Typeidentifier) || ( otToStore.Typeidentifier.ToUpper() != "U" && otToStore.Typeidentifier.ToUpper() != "G" && otToStore.Typeidentifier.ToUpper() != "D" && otToStore.Typeidentifier.ToUpper() != "L" && otToStore.Typeidentifier.ToUpper() != "C" && otToStore.Typeidentifier.ToUpper() != "W" && otToStore.Typeidentifier.ToUpper() != "E"))
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_RequiredFieldMissingException_WrongTypeIdentifier");
                throw new cyravik.Contract.Exceptions.ObjecttypeNotFoundException(ActiveUserSession.Userloginname, message);
            }
            // Ids 1, 2 and 3 are bound to identifiers U, G and D. Every other id may not use U or
            // G.
            if (otToStore.Objecttypeid == 1)  // User  
            {
                if (otToStore.Typeidentifier.ToUpper() != "U") throw new cyravik.Contract.Exceptions.InvalidDataFormatException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForUser"));
            }
            else if (otToStore.Objecttypeid == 2) // Group 
            {
                if (otToStore.Typeidentifier.ToUpper() != "G") throw new cyravik.Contract.Exceptions.InvalidDataFormatException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForGroup"));
            }
            else if (otToStore.Objecttypeid == 3) // DocumentWithoutLink
            {
                if (otToStore.Typeidentifier.ToUpper() != "D") throw new cyravik.Contract.Exceptions.InvalidDataFormatException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForDocument"));
            }
            else if (otToStore.Typeidentifier.ToUpper() == "U" | otToStore.Typeidentifier.ToUpper() == "G")
            {
                throw new cyravik.Contract.Exceptions.InvalidDataFormatException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_InvalidDataFormatException_CannotUseUserOrGroupTypeIdentifierOnOtherTypes"));
            }

            // Stores the identifier upper-cased, so the exact "D" comparison below and later exact
            // matches such as the W/E restriction see a normalized value.
            otToStore.Typeidentifier = otToStore.Typeidentifier.ToUpper();

            if (!string.IsNullOrEmpty(otToStore.Xmltemplate))
            {
                // The template is first expanded by XmlTemplateProcessor. The save is refused only
                // when the expanded text fails XmlDocument parsing.
                var xmlText = XmlTemplateProcessor.CreateXmlDocumentFromTemplate(otToStore.Xmltemplate);
                var xmlDoc = new XmlDocument();
                try
                {
                    xmlDoc.LoadXml(xmlText);
                }
                catch (XmlException)
                {
                    throw new cyravik.Contract.Exceptions.InvalidDataFormatException(ActiveUserSession.Userloginname, LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_InvalidDataFormatException_InvalidXmlTemplate"));
                }
            }

            // Only document types keep a version increment style. Any other identifier resets it
            // to 0.
            if (otToStore.Typeidentifier != "D")
            {
                otToStore.Versionincrementstyle = 0;
            }

            if (!string.IsNullOrEmpty(ot.Allowedparenttypes))
            {
                // Accepts commas and semicolons as separators. Each token must parse as an int. A
                // positive id must exist among allowed types, zero passes, and a negative value
                // fails. For example, "5;0" passes if type 5 exists, but "5," fails, because the
                // empty token does not parse.
                var ids = ot.Allowedparenttypes.Split(',', ';').ToList();
                bool isCorrect = ids.All(otId =>
                    {
                        int tempInt = 0;
                        bool isCorrect2 = int.TryParse(otId, out tempInt);
                        if (isCorrect2 && tempInt > 0)
                        {
                            isCorrect2 = ObjectTypesDictionary.ContainsKey(tempInt);
                        }
                        isCorrect2 = isCorrect2 && (!(tempInt < 0));
                        return isCorrect2;
                    }
                    );

                if (!isCorrect)
                {
                    var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_InvalidDataFormatException_WrongAllowedParenttypesSpecified", ot.Name, ot.Objecttypeid);
                    throw new cyravik.Contract.Exceptions.ObjecttypeNotFoundException(ActiveUserSession.Userloginname, message);
                }
            }

            // Chooses Update or Save by the same positive-id rule used for the create or update
            // branch above.
            if (otToStore.Objecttypeid > 0)
                Session.Update(otToStore);
            else
                Session.Save(otToStore);

            // Clears the configuration cache after the write, so cached configuration does not
            // keep the old type data.
            ConfigurationCache.ClearConfigurationCache();
            return otToStore;
        }

        /// <summary>
        /// Delete the given objecttype
        /// </summary>
        /// <param name="objectTypeId">objecttype ID</param>
        public void DeleteObjectType(int objectTypeId)
        {
            // Loads the entity directly through the session, so a forbidden type can still be
            // found and deleted here.
            Objecttypes oType = Session.Get<Objecttypes>(objectTypeId);
            if (oType == null)
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectType", "DeleteObjectType_ObjecttypeNotFoundException", objectTypeId);
                throw new cyravik.Contract.Exceptions.ObjecttypeNotFoundException(ActiveUserSession.Userloginname, message);
            }
            // The system types 1, 2 and 3 can never be deleted.
            switch (objectTypeId)
            {
                case 1:
                case 2:
                case 3:
                    {
                        // user, group or "documentWithoutLink"
                        var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectType", "DeleteObjectType_DeleteObjecttypeException_SystemType", oType.Name, oType.Objecttypeid);
                        throw new cyravik.Contract.Exceptions.DeleteObjecttypeException(ActiveUserSession.Userloginname, message);
                    }
            }

            // Deletion is refused while any field definition, object or workflow registration
            // still refers to the type. The message reports how many were found.
            var criteria = Session.CreateCriteria<Objecttypedefinition>()
                .Add(Restrictions.Eq("Objecttype", oType))
                .SetProjection(Projections.Count("Objecttypedefinitionid"));
            int count = criteria.UniqueResult<int>();
            if (count > 0)
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectType", "DeleteObjectType_DeleteObjecttypeException_FieldsFound", count, oType.Name, oType.Objecttypeid);
                throw new cyravik.Contract.Exceptions.DeleteObjecttypeException(ActiveUserSession.Userloginname, message);
            }
            criteria = Session.CreateCriteria<Objects>()
                .Add(Restrictions.Eq("Objecttype", objectTypeId))
                .SetProjection(Projections.Count("Objectid"));
            count = criteria.UniqueResult<int>();
            if (count > 0)
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectType", "DeleteObjectType_DeleteObjecttypeException_ItemsFound", count, oType.Name, oType.Objecttypeid);
                throw new cyravik.Contract.Exceptions.DeleteObjecttypeException(ActiveUserSession.Userloginname, message);
            }
            criteria = Session.CreateCriteria<Workflowmodelregistration>()
                .Add(Restrictions.Eq("Objecttype", objectTypeId))
                .SetProjection(Projections.Count("Workflowmodelregistrationid"));
            count = criteria.UniqueResult<int>();
            if (count > 0)
            {
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectType", "DeleteObjectType_DeleteObjecttypeException_WorkflowRegistrationsFound", count, oType.Name, oType.Objecttypeid);
                throw new cyravik.Contract.Exceptions.DeleteObjecttypeException(ActiveUserSession.Userloginname, message);
            }


            // Removes group rules before the Constr rows they point to. The subquery finds those
            // rules through Constr, so it would match nothing once Constr rows for this type were
            // deleted.
            IQuery q = Session.CreateQuery("DELETE FROM Groupsandrules g WHERE g.Rule IN (SELECT c FROM Constr c WHERE c.Objecttype=:ot)");
            q.SetInt32("ot", oType.Objecttypeid);
            q.ExecuteUpdate();
            q = Session.CreateQuery("DELETE FROM Constr c WHERE c.Objecttype=:ot");
            q.SetInt32("ot", oType.Objecttypeid);
            q.ExecuteUpdate();
            // Runs as a bulk HQL delete with the entity as parameter. The count check above has
            // already required that no definitions exist.
            q = Session.CreateQuery("DELETE FROM Objecttypedefinition otd WHERE otd.Objecttype=:ot");
            q.SetParameter("ot", oType);
            q.ExecuteUpdate();
            // Deletes the object type itself only after its dependent rule and constraint rows are
            // gone.
            Session.Delete(oType);
            // Clears the configuration cache, so a deleted type is not served from cached
            // configuration.
            ConfigurationCache.ClearConfigurationCache();
        }
    }
}
