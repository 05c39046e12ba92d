using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Configuration;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.Configuration
{
    /// <summary>
    /// Object type definitions: the field definitions (Objecttypedefinitions) of the object types.
    /// </summary>
    /// <remarks>
    /// Fields named OBJ_... are the standard fields of the object row (system fields); a row of
    /// them on an object type customizes that standard field for the type (prompt, category,
    /// position, hidden, locked). The other system fields are created by the product itself and
    /// are changed only in the system context.
    /// </remarks>
    internal class BusinessObjecttypeDefinition : BusinessBase
    {
        internal BusinessObjecttypeDefinition(BusinessContext context) : base(context)
        {
        }

        private const string StandardFieldPrefix = "OBJ_";

        private static bool IsStandardField(Objecttypedefinition otd)
        {
            return otd.Fieldname != null && otd.Fieldname.StartsWith(StandardFieldPrefix, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The definition with the id, null when there is none.
        /// </summary>
        internal Objecttypedefinition GetObjectTypeDefinitionById(int objectTypeDefinitionId)
        {
            return Session.Get<Objecttypedefinition>(objectTypeDefinitionId);
        }

        /// <summary>
        /// Every definition of every object type, by object type and position.
        /// </summary>
        internal IList<Objecttypedefinition> GetAllObjectTypeDefinitions()
        {
            return Session.CreateQuery("FROM Objecttypedefinition d ORDER BY d.Objecttype.Objecttypeid, d.Position, d.Objecttypedefinitionid")
                .List<Objecttypedefinition>();
        }

        /// <summary>
        /// The definitions of one object type by position; the system fields only when
        /// includeSystemFields is set.
        /// </summary>
        internal IList<Objecttypedefinition> GetObjectTypeDefinitionForType(int objectTypeId, bool includeSystemFields = false)
        {
            string query = "FROM Objecttypedefinition d WHERE d.Objecttype.Objecttypeid = :ot";
            if (!includeSystemFields)
            {
                query += " AND d.System = :false";
            }
            query += " ORDER BY d.Position, d.Objecttypedefinitionid";

            IQuery hq = Session.CreateQuery(query).SetInt32("ot", objectTypeId);
            if (!includeSystemFields)
            {
                hq.SetBoolean("false", false);
            }
            return hq.List<Objecttypedefinition>();
        }

        /// <summary>
        /// The definition of the field name (case-insensitive) on the object type. Throws
        /// ObjecttypedefinitionNotFoundException when there is none (system fields are looked at
        /// only when includeSystemFields is set).
        /// </summary>
        internal Objecttypedefinition GetObjectTypeDefinitionByName(int objectTypeId, string fieldName, bool includeSystemFields = true)
        {
            Objecttypedefinition otd = null;
            if (!string.IsNullOrEmpty(fieldName))
            {
                otd = GetObjectTypeDefinitionForType(objectTypeId, includeSystemFields)
                    .FirstOrDefault(x => string.Equals(x.Fieldname, fieldName, StringComparison.CurrentCultureIgnoreCase));
            }
            if (otd == null)
            {
                Throw<ObjecttypedefinitionNotFoundException>("GetObjectTypeDefinitionByName", null, fieldName, objectTypeId);
            }
            return otd;
        }

        internal Objecttypedefinition GetObjectTypeDefinitionByName(Objecttypes objectType, string fieldName, bool includeSystemFields = true)
        {
            return GetObjectTypeDefinitionByName(objectType.Objecttypeid, fieldName, includeSystemFields);
        }

        /// <summary>
        /// The field name of a definition id; the definition must belong to the object type.
        /// </summary>
        internal string GetFieldNameForObjectTypeDefinitionId(Objecttypes objectType, int objectTypeDefinitionId)
        {
            Objecttypedefinition otd = GetObjectTypeDefinitionById(objectTypeDefinitionId);
            if (otd == null)
            {
                Throw<ObjecttypedefinitionNotFoundException>("GetFieldNameForObjectTypeDefinitionId", "FieldIdNotFound", objectTypeDefinitionId);
            }
            if (otd.Objecttype == null || otd.Objecttype.Objecttypeid != objectType.Objecttypeid)
            {
                Throw<ObjecttypedefinitionNotFoundException>("GetFieldNameForObjectTypeDefinitionId", "WrongType", objectTypeDefinitionId, objectType.Objecttypeid);
            }
            return otd.Fieldname;
        }

        /// <summary>
        /// True when the object type customizes the standard field as hidden.
        /// </summary>
        internal bool IsCustomizedStandardFieldHidden(int objectTypeId, string standardFieldName)
        {
            var otd = Session.CreateQuery("FROM Objecttypedefinition d WHERE d.Objecttype.Objecttypeid = :ot AND UPPER(d.Fieldname) = :name")
                .SetInt32("ot", objectTypeId)
                .SetString("name", (standardFieldName ?? string.Empty).ToUpper())
                .List<Objecttypedefinition>()
                .FirstOrDefault();
            return otd != null && otd.Fieldhidden.HasValue && otd.Fieldhidden.Value == 1;
        }

        /// <summary>
        /// The definitions the request asks for: by id, else by object type and/or field name;
        /// hidden fields only with IncludeHiddenFields.
        /// </summary>
        internal IList<Objecttypedefinition> FilterObjecttypedefinition(GetObjecttypeDefinition request)
        {
            ICriteria crit = Session.CreateCriteria<Objecttypedefinition>("d");
            if (request.FilterById > 0)
            {
                crit.Add(Restrictions.Eq("d.Objecttypedefinitionid", request.FilterById));
            }
            else
            {
                if (request.FilterByObjectTypeId > 0)
                {
                    crit.Add(Restrictions.Eq("d.Objecttype.Objecttypeid", request.FilterByObjectTypeId));
                }
                if (!string.IsNullOrEmpty(request.FilterByName))
                {
                    crit.Add(Restrictions.Eq("d.Fieldname", request.FilterByName).IgnoreCase());
                }
            }
            if (!request.IncludeHiddenFields)
            {
                crit.Add(Restrictions.Or(Restrictions.IsNull("d.Fieldhidden"), Restrictions.Not(Restrictions.Eq("d.Fieldhidden", 1))));
            }
            crit.AddOrder(Order.Asc("d.Objecttype")).AddOrder(Order.Asc("d.Position")).AddOrder(Order.Asc("d.Objecttypedefinitionid"));
            return crit.List<Objecttypedefinition>();
        }

        /// <summary>
        /// Creates (id 0) or updates the definitions. System fields other than the standard
        /// fields are created or changed only in the system context. The object types whose field
        /// order must be renumbered (new fields, changed positions) are returned in
        /// needPositionUpdateForObjecttype.
        /// </summary>
        internal IList<Objecttypedefinition> SetObjectTypeDefinition(IList<Objecttypedefinition> definitions, out List<int> needPositionUpdateForObjecttype, bool isSystemContext = false)
        {
            needPositionUpdateForObjecttype = new List<int>();
            var stored = new List<Objecttypedefinition>();
            if (definitions == null)
                return stored;

            foreach (Objecttypedefinition otd in definitions)
            {
                if (string.IsNullOrEmpty(otd.Fieldname) || otd.Objecttype == null || otd.Fieldtype == null)
                {
                    Throw<RequiredFieldMissingException>("SetObjectTypeDefinition", null, otd.Fieldname);
                }

                Objecttypes objectType = Session.Get<Objecttypes>(otd.Objecttype.Objecttypeid);
                Fieldtypes fieldType = Session.Get<Fieldtypes>(otd.Fieldtype.Fieldtypeid);
                if (objectType == null || fieldType == null)
                {
                    Throw<RequiredFieldMissingException>("SetObjectTypeDefinition", null, otd.Fieldname);
                }

                Objecttypedefinition toStore;
                bool positionChanged;
                if (otd.Objecttypedefinitionid > 0)
                {
                    toStore = Session.Get<Objecttypedefinition>(otd.Objecttypedefinitionid);
                    if (toStore == null)
                    {
                        Throw<ObjecttypedefinitionNotFoundException>("SetObjectTypeDefinition", null, otd.Objecttypedefinitionid);
                    }
                    if (toStore.System && !IsStandardField(toStore) && !isSystemContext)
                    {
                        Throw<SystemObjectTypeDefinitionException>("SetObjectTypeDefinition", null, toStore.Fieldname);
                    }
                    positionChanged = toStore.Position != otd.Position || toStore.Objecttype.Objecttypeid != objectType.Objecttypeid;
                }
                else
                {
                    if (otd.System && !IsStandardField(otd) && !isSystemContext)
                    {
                        Throw<SystemObjectTypeDefinitionException>("SetObjectTypeDefinition", null, otd.Fieldname);
                    }
                    bool exists = Session.CreateQuery("SELECT COUNT(*) FROM Objecttypedefinition d WHERE d.Objecttype.Objecttypeid = :ot AND UPPER(d.Fieldname) = :name")
                        .SetInt32("ot", objectType.Objecttypeid)
                        .SetString("name", otd.Fieldname.ToUpper())
                        .UniqueResult<long>() > 0;
                    if (exists)
                    {
                        throw new InvalidDataFormatException(ActiveUserSession.Userloginname,
                            LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectTypeDefinition", "SetObjectTypeDefinition_ObjectTypeDefinitionExistException", otd.Fieldname, objectType.Name));
                    }
                    toStore = new Objecttypedefinition();
                    toStore.System = otd.System;
                    positionChanged = true;
                }

                toStore.Objecttype = objectType;
                toStore.Fieldtype = fieldType;
                toStore.Fieldname = otd.Fieldname;
                toStore.Prompt = otd.Prompt;
                toStore.Description = otd.Description;
                toStore.Category = otd.Category;
                toStore.Required = otd.Required;
                toStore.Valuelookup = otd.Valuelookup;
                toStore.Predefinedvalues = otd.Predefinedvalues;
                toStore.Public = otd.Public;
                toStore.Position = otd.Position;
                toStore.Defaultvalue = otd.Defaultvalue;
                toStore.Lockstate = otd.Lockstate;
                toStore.Fieldhidden = otd.Fieldhidden;
                toStore.Fieldformat = otd.Fieldformat;
                toStore.Autocalc = otd.Autocalc;
                toStore.Autocalcexpression = otd.Autocalcexpression;
                toStore.Multiline = otd.Multiline;
                toStore.Fieldlookuptype = otd.Fieldlookuptype;
                toStore.Fieldlookupfilter = otd.Fieldlookupfilter;
                toStore.Fieldlookuppluginname = otd.Fieldlookuppluginname;
                toStore.Fieldlookupvaluemapping = otd.Fieldlookupvaluemapping;
                toStore.Fieldlookuppluginlistener = otd.Fieldlookuppluginlistener;
                toStore.Fieldlookuppluginfilter = otd.Fieldlookuppluginfilter;
                toStore.Customfunctions = otd.Customfunctions;
                toStore.Customrenderer = otd.Customrenderer;

                Session.SaveOrUpdate(toStore);
                stored.Add(toStore);

                if (positionChanged && !needPositionUpdateForObjecttype.Contains(objectType.Objecttypeid))
                {
                    needPositionUpdateForObjecttype.Add(objectType.Objecttypeid);
                }
            }

            ConfigurationCache.ClearConfigurationCache();
            return stored;
        }

        /// <summary>
        /// Numbers the fields of the object type 1, 2, 3, ... in their present order (position,
        /// then id; fields without position last).
        /// </summary>
        internal void UpdateFieldPositionsForObjecttype(int objectTypeId)
        {
            var ordered = GetObjectTypeDefinitionForType(objectTypeId, true)
                .OrderBy(x => x.Position.HasValue ? 0 : 1)
                .ThenBy(x => x.Position)
                .ThenBy(x => x.Objecttypedefinitionid)
                .ToList();

            int position = 1;
            foreach (var otd in ordered)
            {
                if (otd.Position != position)
                {
                    otd.Position = position;
                    Session.Update(otd);
                }
                position++;
            }
            ConfigurationCache.ClearConfigurationCache();
        }

        /// <summary>
        /// Deletes a definition that is not a system field, with the values stored for it.
        /// </summary>
        internal void DeleteObjectTypeDefinition(int objectTypeDefinitionId)
        {
            Objecttypedefinition otd = GetObjectTypeDefinitionById(objectTypeDefinitionId);
            if (otd == null)
            {
                Throw<ObjecttypedefinitionNotFoundException>("DeleteObjectTypeDefinition", null, objectTypeDefinitionId);
            }
            if (otd.System)
            {
                Throw<SystemObjectTypeDefinitionException>("DeleteObjectTypeDefinition", null, otd.Fieldname);
            }

            foreach (string valueTable in new[] { "extendedboolattributes", "extendedcurrencyattributes", "extendeddatetimeattributes", "extendedimageattributes",
                "extendednumericattributes", "extendedstringattributes", "extendedtextattributes" })
            {
                Session.CreateSQLQuery("DELETE FROM dwadmin." + valueTable + " WHERE objecttypedefinition = :id")
                    .SetInt32("id", objectTypeDefinitionId)
                    .ExecuteUpdate();
            }
            Session.Delete(otd);
            ConfigurationCache.ClearConfigurationCache();
        }

        /// <summary>
        /// Merges the listed standard field definitions (OBJ_...) into the customized standard
        /// fields of the object type: a field the type lacks is created, an existing one takes the
        /// customizable part (prompt, description, category, required, public, position, default,
        /// lock state, hidden, format, multiline) of the listed one. Without a list nothing is
        /// merged.
        /// </summary>
        internal void SetCustomizedStandardFields(int objectTypeId, List<int> objectTypeDefinitionIdsToMerge = null)
        {
            if (objectTypeDefinitionIdsToMerge == null || objectTypeDefinitionIdsToMerge.Count == 0)
                return;

            Objecttypes objectType = Session.Get<Objecttypes>(objectTypeId);
            if (objectType == null)
            {
                throw new ObjecttypeNotFoundException(ActiveUserSession.Userloginname,
                    LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectType", "SetObjectType_ObjecttypeNotFoundException"));
            }

            var existing = GetObjectTypeDefinitionForType(objectTypeId, true);
            foreach (int id in objectTypeDefinitionIdsToMerge)
            {
                Objecttypedefinition source = GetObjectTypeDefinitionById(id);
                if (source == null || !IsStandardField(source))
                    continue;

                Objecttypedefinition target = existing.FirstOrDefault(x => string.Equals(x.Fieldname, source.Fieldname, StringComparison.CurrentCultureIgnoreCase));
                if (target == null)
                {
                    target = new Objecttypedefinition()
                    {
                        Objecttype = objectType,
                        Fieldtype = source.Fieldtype,
                        Fieldname = source.Fieldname,
                        System = true
                    };
                }
                else if (target == source)
                {
                    continue;
                }

                target.Prompt = source.Prompt;
                target.Description = source.Description;
                target.Category = source.Category;
                target.Required = source.Required;
                target.Public = source.Public;
                target.Position = source.Position;
                target.Defaultvalue = source.Defaultvalue;
                target.Lockstate = source.Lockstate;
                target.Fieldhidden = source.Fieldhidden;
                target.Fieldformat = source.Fieldformat;
                target.Multiline = source.Multiline;
                Session.SaveOrUpdate(target);
            }
            ConfigurationCache.ClearConfigurationCache();
        }
    }
}
