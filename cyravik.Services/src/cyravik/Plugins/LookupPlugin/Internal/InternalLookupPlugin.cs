/*
 * Serves lookup results by querying the application's own stored objects through the business
 * layer. Each public query method opens a unit of work, builds a user session, and runs a query
 * that ANDs the configured QueryDefinition with the caller's filter, limited to the configured
 * object type. Matching objects are turned into dictionaries keyed by Object_ID plus one entry per
 * configured lookup field. Each field's value comes from its EXT, DISP and FORMAT extended
 * settings. Init must supply the configuration and LookupPluginHost must be set before any query
 * method runs, because both are read on every call.
 */
namespace cyravik.Plugins.LookupPlugin.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Runtime.Serialization;
    using Contract.Common;
    using Contract.Dto;
    using Contract.Operations.Browsing;
    using Contract.Operations.LookupPlugin;
    using Contract.Plugins.LookupPlugin;
    using Data.Dal;
    using NHibernate;
    using Services.Common;
    using ServiceStack;
    
    // The three extended field settings declared below (EXT, DISP, FORMAT) are the names that
    // GetFieldValue and TransferSortOrder search for, case-insensitively, in each configured
    // field's ExtendedConfigurationValues.
    [LookupPluginInfo(
    LookupPluginClass = "cyravik.Plugins.LookupPlugin.Internal",
    LookupPluginName = "Internal",
    LookupPluginDescription = "Provides internal lookup functionality")]
    [LookupPluginExtendedFieldConfigurationValue(
    FieldId = 1,
    FieldName = "Ext",
    FieldDescription = "External field name used in queries",
    FieldPrompt = "Ext",
    FieldType = "S",
    Position = 0,
    Required = true,
    Visible = true,
    LookupValues = new []
               {
                   "obj.Approvalstatuscode",
                   "obj.Barcode",
                   "obj.Checkoutlocation",
                   "obj.Checkoutuser",
                   "obj.Datecreated",
                   "obj.Dateedited",
                   "obj.Deleteflag",
                   "obj.DeleteFlagSetBy",
                   "obj.DeleteFlagSetByName",
                   "obj.DeleteFlagSetDate",
                   "obj.DeleteReason",
                   "obj.DeleteReasonText",
                   "obj.Description",
                   "obj.Documentdate",
                   "obj.Documenttype",
                   "obj.Externalvouchernumber",
                   "obj.Extmetadata",
                   "obj.Filesize",
                   "obj.Fileextension",
                   "obj.Mailbcc",
                   "obj.Mailcc",
                   "obj.Mailfrom",
                   "obj.Mailmessageid",
                   "obj.Mailsubject",
                   "obj.Mailsenddate",
                   "obj.Mailto",
                   "obj.Name",
                   "obj.Objectid",
                   "obj.Objecttype",
                   "obj.Parentobject",
                   "obj.Status",
                   "obj.SubElementOf",
                   "obj.Transactionkey",
                   "obj.Transactiontype",
                   "obj.Usercreated",
                   "obj.Useredited",
                   "obj.Validfrom",
                   "obj.Validuntil",
                   "obj.Versioncount",
                   "obj.Voucherdate",
                   "obj.Vouchernumber",
                   "obj.Vouchertype"
               })]
    [LookupPluginExtendedFieldConfigurationValue(
        FieldId = 2,
        FieldName = "Disp",
        FieldDescription = "Fields used to display value",
        FieldPrompt = "Disp",
        FieldType = "S",
        Position = 1,
        Required = true,
        Visible = true)]
    [LookupPluginExtendedFieldConfigurationValue(
        FieldId = 3,
        FieldName = "Format",
        FieldDescription = "Format for display fields",
        FieldPrompt = "Format",
        FieldType = "S",
        Position = 2,
        Required = true,
        Visible = true)]
    internal class InternalLookupPlugin : ILookupPlugin
    {
        // Set by Init and read by every query path; its Fields list defines the result columns,
        // the names accepted in client filters, and the sort mapping.
        private LookupPluginConfig _config;
        // Supplies Lookuppluginname for error and warning messages and Systemreference for the
        // import-style session, so Init must run before either is needed.
        private dtoLookuppluginconfiguration _dtoConfig;
        
        // Only switches the level of the entry message each public method writes in Log; it does
        // not add or remove any other output.
        [LookupPluginConfigurationValue(
FieldId = 1,
FieldName = "Debug",
FieldDescription = "Outputs Debug Information",
FieldPrompt = "Debug",
FieldType = "B",
Position = 0,
Required = false,
Visible = true)]
public bool Debug { get; set; }

        // When true, GetUserSession ignores the caller's session entirely and builds an admin
        // session in the import execution context.
        [LookupPluginConfigurationValue(
FieldId = 2,
FieldName = "UseDvImportContext",
FieldDescription = "Queries are executed with global rights like an import user",
FieldPrompt = "Extended rights (like Import)",
FieldType = "B",
Position = 0,
Required = false,
Visible = true)]
public bool UseDvImportContext { get; set; }
        
        // The default is a single expression matching every object whose objectid is greater than
        // 0; GetValidatedQueryDefinition parses this JSON on every call and rejects an empty
        // value.
        [LookupPluginConfigurationValue(
FieldId = 3,
FieldName = "QueryDefinition",
FieldDescription = "Complex query definition in json (like extended rules).",
FieldPrompt = "QueryDefinition",
FieldType = "S",
Position = 2,
Required = false,
Visible = true,
MultiLine = true,
FieldValueString = "{\n"
    + "    \"RuleElementType\": \"Expression\",\n"
    + "    \"Field\": \"obj.objectid\",\n"
    + "    \"Operator\": \">\",\n"
    + "    \"Values\": [\n"
    + "        \"0\"\n"
    + "    ],\n"
    + "    \"SubItems\": []\n"
    + "}")]
public string QueryDefinition { get; set; }
        
        // Must be greater than zero; GetValidatedQueryDefinition throws otherwise, and the value
        // also scopes the dummy object used to fetch the sortable property list.
        [LookupPluginConfigurationValue(
FieldId = 4,
FieldName = "Objecttype",
FieldDescription = "Objecttype which will be used for the query.",
FieldPrompt = "Objecttype",
FieldLookupType = dvFieldLookupType.ClassificationSet,
FieldType = "N",
Position = 5,
Required = false,
Visible = true,
FieldValueString = "1")]
public int Objecttype { get; set; }
        
        // When on, each client filter value on a field whose configured FieldType is "S" gets a
        // leading "*", so "Smith" is sent as "*Smith".
        [LookupPluginConfigurationValue(
FieldId = 5,
FieldName = "WildCardSearch",
FieldDescription = "Use wild card search for queries.",
FieldPrompt = "Activate wildcard search",
FieldType = "B",
Position = 6,
Required = false,
Visible = true)]
public bool WildCardSearch { get; set; }

        // Used only when the request carries no client sort conditions; the value is normalized to
        // the obj_ form before it is matched against the object type's properties.
        [LookupPluginConfigurationValue(
FieldId = 6,
FieldName = "DefaultSortField",
FieldDescription = "Sort field which is used if there is no client side sorting defined.",
FieldPrompt = "DefaultSortField",
FieldType = "S",
Position = 7,
Required = false,
Visible = true,
FieldValueString = "obj.Objectid",
LookupValuesOnly = true,
LookupValues = new[] { "obj.Approvalstatuscode",
                   "obj.Barcode",
                   "obj.Checkoutlocation",
                   "obj.Checkoutuser",
                   "obj.Datecreated",
                   "obj.Dateedited",
                   "obj.Deleteflag",
                   "obj.DeleteFlagSetBy",
                   "obj.DeleteFlagSetByName",
                   "obj.DeleteFlagSetDate",
                   "obj.DeleteReason",
                   "obj.DeleteReasonText",
                   "obj.Description",
                   "obj.Documentdate",
                   "obj.Documenttype",
                   "obj.Externalvouchernumber",
                   "obj.Extmetadata",
                   "obj.Filesize",
                   "obj.Fileextension",
                   "obj.Mailbcc",
                   "obj.Mailcc",
                   "obj.Mailfrom",
                   "obj.Mailmessageid",
                   "obj.Mailsubject",
                   "obj.Mailsenddate",
                   "obj.Mailto",
                   "obj.Name",
                   "obj.Objectid",
                   "obj.Objecttype",
                   "obj.Parentobject",
                   "obj.Status",
                   "obj.SubElementOf",
                   "obj.Transactionkey",
                   "obj.Transactiontype",
                   "obj.Usercreated",
                   "obj.Useredited",
                   "obj.Validfrom",
                   "obj.Validuntil",
                   "obj.Versioncount",
                   "obj.Voucherdate",
                   "obj.Vouchernumber",
                   "obj.Vouchertype"
               })]
public string DefaultSortField { get; set; }

        // Any value other than "ASC" (compared case-insensitively) is treated as descending in
        // TransferSortOrder.
        [LookupPluginConfigurationValue(
FieldId = 7,
FieldName = "DefaultSortOrder",
FieldDescription = "Sort order which is used if there is no client side sorting defined.",
FieldPrompt = "DefaultSortOrder",
FieldType = "S",
Position = 7,
Required = false,
Visible = true,
FieldValueString = "ASC",
LookupValuesOnly = true,
LookupValues = new[] { "ASC", "DESC" })]
public string DefaultSortOrder { get; set; }

        // Only stores references; nothing is validated here, so configuration errors surface on
        // the first query.
        public void Init(LookupPluginConfig config, dtoLookuppluginconfiguration dtoConfig)
        {
            _config = config;
            _dtoConfig = dtoConfig;
        }

        // Nothing is held that needs releasing, since Init only keeps two references.
        public void UnInit()
        {

        }

        // Log, GetUserSession, GetValidatedQueryDefinition and the error helpers all dereference
        // this host, so it has to be assigned before any public query method is called.
        public ILookupPluginHost LookupPluginHost { get; set; }
        
        // Runs the same combined query as GetLookupPluginResultSet but keeps only the total count
        // reported through the out parameter.
        public int GetTotalItemCount(GetLookupPluginResultSet request, object activeUserSession = null)
        {
            Log("Running lookup plugin GetTotalItemCount");
            
            var totalCount = 0;
            // If validation fails, HandleException throws, so the search below never runs with a
            // null constraint.
            Constr constrict = null;

            ExecuteWithValidatedUserSession(
                activeUserSession,
                (session, business) =>
                    {
                        try
                        {
                            // The request's QueryDetails is the client filter that gets ANDed with
                            // the configured QueryDefinition.
                            constrict = GetValidatedQueryDefinition(Objecttype, QueryDefinition, request.QueryDetails);
                        }
                        catch (Exception e)
                        {
                            HandleException("GetTotalItemCount", "Error validating query definition", e);
                        }

                        try
                        {
                            // The returned page of 25 rows from page 0 is discarded; the call is
                            // made only for the total count it reports.
                            business.Search.GetAdvancedQueryResults(
                                constrict,
                                new List<dvSort>(),
                                25,
                                0,
                                out totalCount);
                        }
                        catch (Exception e)
                        {
                            HandleException("GetTotalItemCount", "Error determining total item count", e);
                        }
                    });

            return totalCount;
        }

        // Validates the query, resolves sorting against the object type's property list, fetches
        // one page, then maps each object to a dictionary of configured field values.
        public IList<Dictionary<string, object>> GetLookupPluginResultSet(GetLookupPluginResultSet request, object activeUserSession = null)
        {
            Log("Running lookup plugin GetLookupPluginResultSet");

            IList<Dictionary<string, object>> resultList = null;
            List<Objects> objectList = null;
            // Stays an empty list when no usable sort could be mapped, since TransferSortOrder
            // never returns null.
            List<dvSort> sorting = null;
            Constr constrict = null;
            int totalCount = 0;

            ExecuteWithValidatedUserSession(
                activeUserSession,
                (session, business) =>
                    {
                        try
                        {
                            constrict = GetValidatedQueryDefinition(Objecttype, QueryDefinition, request.QueryDetails);
                        }
                        catch (Exception e)
                        {
                            HandleException("GetLookupPluginResultSet", "Error validating query definition", e);
                        }

                        try
                        {
                            // A placeholder object with id -1, full access rights and the
                            // configured type lets the property list for the type be read before
                            // any real object is loaded, so sort field names can be resolved.
                            var objsDummy = new Objects();
                            objsDummy.Objectid = -1;
                            objsDummy.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;
                            objsDummy.Objecttype = Objecttype;
                            var objectFields =
                                business.Browsing.GetObjectPropertyList(
                                    objsDummy,
                                    GetObjectProperties.RequestPurpose.AdvancedQuery).ToList();

                            // clinet side sort order
                            sorting = TransferSortOrder(request.ResultSortConditions, objectFields);
                        }
                        catch (Exception e)
                        {
                            HandleException("GetLookupPluginResultSet", "Error determining sort order", e);
                        }

                        try
                        {
                            // PageSize and PageNumber are passed straight through; totalCount is
                            // filled but not returned by this method.
                            objectList = business
                                .Search
                                .GetAdvancedQueryResults(
                                    constrict,
                                    sorting,
                                    request.PageSize,
                                    request.PageNumber,
                                    out totalCount)
                                .ToList();
                        }
                        catch (Exception e)
                        {
                            HandleException("GetLookupPluginResultSet", "Error reading results", e);
                        }

                        try
                        {
                            // The list is created here, so a failure in any earlier step leaves
                            // the method throwing rather than returning a partial list.
                            resultList = new List<Dictionary<string, object>>();
                            // Declared outside the loop but reassigned for every object, so each
                            // added row is a distinct dictionary.
                            Dictionary<string, object> line = null;

                            foreach (var element in objectList)
                            {
                                try
                                {
                                    // Refresh re-reads the entity's state from the database inside
                                    // this unit of work before its properties are read.
                                    session.Refresh(element);
                                    
                                    // get all properties from bus-layer
                                    var objectFields =
                                        business.Browsing.GetObjectPropertyList(
                                            element,
                                            GetObjectProperties.RequestPurpose.ObjectApi).ToList();

                                    // line items
                                    line = new Dictionary<string, object>
                                               {
                                                   {
                                                       StringEnum.GetStringValue(
                                                           dvStandardField.Object_ID),
                                                       element.Objectid
                                                   }
                                               };

                                    // The indexer assignment lets a configured field whose name
                                    // equals the Object_ID key overwrite the id instead of
                                    // throwing on a duplicate key.
                                    foreach (var objField in _config.Fields)
                                    {
                                        try
                                        {
                                            line[objField.FieldName] = GetFieldValue(objField, objectFields);
                                        }
                                        catch (Exception e)
                                        {
                                            // HandleException always throws, so one failing field
                                            // aborts the whole result; the exception is wrapped
                                            // again by the catches at the object and list levels
                                            // before it leaves the method.
                                            HandleException("GetLookupPluginResultSet", "Error reading fields", e);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    HandleException("GetLookupPluginResultSet", "Error reading results", e);
                                }

                                resultList.Add(line);
                            }
                        }
                        catch (Exception e)
                        {
                            HandleException("GetLookupPluginResultSet", "Error reading results", e);
                        }
                    });

            return resultList;
        }

        // Treats the reference as a numeric object id, confirms the object passes the configured
        // query, then returns one row shaped like the rows of GetLookupPluginResultSet.
        public Dictionary<string, object> GetObjectByReference(string externalReference, object activeUserSession)
        {
            Log("Running lookup plugin GetObjectByReference");

            Dictionary<string, object> result = null;

            ExecuteWithValidatedUserSession(
                activeUserSession,
                (session, business) =>
                    {
                        try
                        {
                            // A non-numeric reference throws FormatException here, which the outer
                            // catch wraps through HandleException.
                            var objectId = int.Parse(externalReference);

                            // The object must match the configured base rule and object type.
                            var idRule = new dvExtendedRuleElement
                            {
                                RuleElementType = dvExtendedRuleElementType.Expression,
                                Field = "obj.objectid",
                                Operator = "=",
                                Values = new List<string> { objectId.ToString() },
                                SubItems = new List<dvExtendedRuleElement>()
                            };
                            // The count is required by the search signature but not used; only
                            // membership of the id in the returned page matters.
                            int matchCount;
                            // The id rule has no SubItems, so TranslateRuleElement leaves it
                            // unchanged and obj.objectid is queried as written. The configured
                            // QueryDefinition is ANDed with it, so an object outside the lookup's
                            // base rule yields no row and is refused.
                            var permitted = business.Search.GetAdvancedQueryResults(
                                    GetValidatedQueryDefinition(Objecttype, QueryDefinition, idRule),
                                    new List<dvSort>(),
                                    1,
                                    0,
                                    out matchCount)
                                .Any(x => x.Objectid == objectId);

                            if (!permitted)
                            {
                                throw new InternalLookupPluginException("Object is not available in this lookup.");
                            }

                            // Loaded only after the permission check, so objects outside the
                            // lookup are never read here.
                            var theObj = business.Browsing.GetObject(objectId);

                            // get all properties from bus-layer
                            var objectFields =
                                business.Browsing.GetObjectPropertyList(
                                    theObj,
                                    GetObjectProperties.RequestPurpose.AdvancedQuery).ToList();

                            // line items
                            result = new Dictionary<string, object>
                                         {
                                             {
                                                 StringEnum.GetStringValue(
                                                     dvStandardField.Object_ID),
                                                 theObj.Objectid
                                             }
                                         };

                            foreach (var objField in _config.Fields)
                            {
                                try
                                {
                                    result[objField.FieldName] = GetFieldValue(
                                        objField,
                                        objectFields);
                                }
                                catch (Exception e)
                                {
                                    HandleException("GetObjectByReference", "Error reading fields", e);
                                }
                            }
                        }
                        catch (Exception e)
                        {

                            HandleException("GetObjectByReference", "Error reading results", e);
                        }
                    });

            return result;
        }

        // Projects the configured fields into column descriptions ordered by Position; it needs no
        // session or query and reads only _config.
        public IList<dvObjectProperty> GetColumnData()
        {
            return _config.Fields
                .OrderBy(x => x.Position)
                .Select(f => new dvObjectProperty
                {
                    FieldId = f.FieldId,
                    FieldName = f.FieldName,
                    FieldType = f.FieldType,
                    FieldPrompt = f.FieldPrompt,
                    Position = f.Position,
                    Visible = f.Visible
                })
                .ToList();
        }

        #region Helper-Methods

        // Writes the message at debug level when Debug is on and at info level otherwise, so the
        // message is logged in both cases.
        private void Log(string message)
        {
            if (Debug)
            {
                LookupPluginHost.Log.Debug(message);
            }
            else
            {
                LookupPluginHost.Log.Info(message);
            }
        }

        // Each call creates its own unit of work, runs the action at read-uncommitted isolation,
        // and hands it a business connector built on that session and the resolved user session.
        private void ExecuteWithValidatedUserSession(
            object activeUserSession,
            Action<ISession, BusinessConnector> action)
        {
            var uow = new UnitOfWork(null);

            uow.Run(
                session =>
                    {
                        action(
                            session,
                            new BusinessConnector(
                                new BusinessContext(session, GetUserSession(activeUserSession))));
                    }, System.Data.IsolationLevel.ReadUncommitted);
        }

        // Chooses between a synthetic import session and the caller's session; with neither
        // available it logs and throws.
        private Usersessions GetUserSession(object activeUserSession)
        {
            if (UseDvImportContext)
            {
                // The synthetic session is an admin with user and group 0, login and group name
                // "SYSTEM", in the import execution context, tied to the configured system
                // reference.
                var session = new Usersessions();
                session.CurrentExecutionContext = ExecutionContext.DvImportContext;
                session.IsAdmin = 1;
                session.User = 0;
                session.Usergroup = 0;
                session.Userloginname = "SYSTEM";
                session.Usergroupname = "SYSTEM";
                session.Sessiontype = 0;
                session.Systemreference = _dtoConfig.Systemreference;
                
                return session;
            }
            else if (activeUserSession != null)
            {
                // The as cast yields null when the object is not a Usersessions instance, and that
                // null is passed on to BusinessContext unchanged.
                return activeUserSession as Usersessions;
            }
            else
            {
                LookupPluginHost.Log.ErrorFormat(
                    "Invalid Usersession.");
                throw new InternalLookupPluginException("Invalid Usersession.");
            }
        }

        // Returns a translated copy of a client filter: each direct child's lookup field name is
        // swapped for its EXT database name and, with wildcards on, string values get a "*"
        // prefix.
        private dvExtendedRuleElement TranslateRuleElement(dvExtendedRuleElement ere)
        {
            // The JSON round trip produces a separate copy, so the caller's request object is not
            // modified by the translation below.
            var result = ere.ToJson().FromJson<dvExtendedRuleElement>();

            // Only the direct SubItems are translated; the root element's own Field and any deeper
            // nesting pass through unchanged.
            foreach (var subConstr in result.SubItems)
            {
                // The child's Field holds a lookup field name from _config, for example
                // "Customer", whose configuration supplies the FieldType checked below.
                var field = GetExternalFieldConfigurationByName(subConstr.Field);

                // With an EXT value of "obj_Name" this becomes "obj.Name"; a value already written
                // as "obj.Name" is kept as is.
                subConstr.Field = GetExternalFieldNameByName(subConstr.Field);

                // wildcard search
                if (WildCardSearch && field.FieldType.EqualsIgnoreCase("S"))
                {
                    subConstr.Values = subConstr.Values.Select(x => "*" + x).ToList();
                }
            }

            return result;
        }

        // Builds the constraint passed to the search: it checks the configured type and query,
        // parses the query JSON, and ANDs it with the translated filter.
        private Constr GetValidatedQueryDefinition(int objecttype, string queryDefinition, dvExtendedRuleElement filter)
        {
            dvExtendedRuleElement queryDef;
            dvExtendedRuleElement newFilter = null;

            // Both checks run before any parsing, so a missing type or empty query fails fast with
            // a logged error.
            if (Objecttype <= 0)
            {
                LookupPluginHost.Log.ErrorFormat("Invalid Objecttype.");
                throw new InternalLookupPluginException("Invalid Objecttype.");
            }

            if (string.IsNullOrEmpty(QueryDefinition))
            {
                LookupPluginHost.Log.ErrorFormat(
                    "Invalid QueryDefinition.");
                throw new InternalLookupPluginException("Invalid QueryDefinition.");
            }

            // A JSON parse error and a null parse result are both reported as
            // InternalLookupPluginException; the null case thrown inside the try is caught and
            // wrapped once more below.
            try
            {
                queryDef = queryDefinition.FromJson<dvExtendedRuleElement>();

                if (queryDef == null)
                {
                    LookupPluginHost.Log.ErrorFormat(
                        "Error in QueryDefinition.");
                    throw new InternalLookupPluginException("Error in QueryDefinition.");
                }
            }
            catch (Exception ex)
            {
                LookupPluginHost.Log.ErrorFormat(
                    "Error in QueryDefinition. Details:",
                    ex);
                throw new InternalLookupPluginException("Error in QueryDefinition. Details:", ex);
            }

            // Example: configured "objectid > 0" and client "Customer = X" become an AND node
            // whose two children are that rule and the translated client rule.
            newFilter = new dvExtendedRuleElement
            {
                RuleElementType = dvExtendedRuleElementType.AND,
                SubItems = new List<dvExtendedRuleElement>
                    {
                        queryDef,
                        TranslateRuleElement(filter)
                    }
            };

            // The combined tree is sent as JSON text in the constraint, scoped to the configured
            // object type.
            var result = new Constr { Objecttype = Objecttype, Constrainttype = "Q", Complexconstrtext = newFilter.ToJson() };
            return result;
        }
        // Always throws after logging, so any catch that calls it ends the current operation; the
        // message embeds the plugin name, method, context and the full exception text.
        private void HandleException(string methodName, string contextDescription, Exception ex)
        {
            var msg = string.Format(
                "Error in {0}:{1}. Context: {2}. Details: {3}",
                _dtoConfig.Lookuppluginname,
                methodName,
                contextDescription,
                ex);
            LookupPluginHost.Log.ErrorFormat(msg);
            throw new InternalLookupPluginException(msg, ex);
        }
        
        // Only logs; unlike HandleException it does not throw, so callers continue and simply skip
        // the item concerned.
        private void HandleWarning(string methodName, string contextDescription)
        {
            var msg = "Warning in "
                      + _dtoConfig.Lookuppluginname
                      + ":"
                      + methodName
                      + ". Context: "
                      + contextDescription
                      + ".";
            LookupPluginHost.Log.WarnFormat(msg);
        }

        // Maps client sort conditions to standard-field sorts via each field's EXT name, or falls
        // back to the configured default sort when the client sends none; unmappable entries are
        // skipped.
        private List<dvSort> TransferSortOrder(List<dvLookupSort> lookupSorts, List<dvObjectProperty> objecttypeFields)
        {
            var result = new List<dvSort>();
            LookupPluginFieldConfiguration lpFieldConfig;
            LookupPluginExtendedFieldConfigurationValue extFieldNameConfig;

            // A non-empty client sort list disables the default sort completely, even if none of
            // its entries can be mapped.
            if (lookupSorts != null && lookupSorts.Count > 0)
            {
                foreach (var lookupSort in lookupSorts)
                {
                    // lookup property
                    lpFieldConfig = _config.Fields.FirstOrDefault(f => f.FieldId == lookupSort.FieldId);

                    if (lpFieldConfig != null)
                    {
                        // lookup external name
                        extFieldNameConfig = lpFieldConfig.ExtendedConfigurationValues
                            .FirstOrDefault(x => x.FieldName.EqualsIgnoreCase("EXT"));

                        if (extFieldNameConfig != null)
                        {
                            // Normalize: if config contains "obj.Xyz", use list property name "obj_Xyz"
                            string normalizedName = NormalizeFieldNameForProperty(extFieldNameConfig.FieldValueString);
                            
                            // lookup objecttype fields
                            var objField = objecttypeFields
                                .FirstOrDefault(x => x.FieldName.EqualsIgnoreCase(normalizedName));

                            // check if field id is standard field
                            if (objField != null)
                            {
                                // Negative property FieldIds are treated as standard fields and
                                // cast to dvStandardField; non-negative ones are extended
                                // definitions that cannot be sorted and only produce a warning.
                                if (objField.FieldId < 0)
                                {
                                    result.Add(new dvSort
                                    {
                                        SortProperty = (dvStandardField)objField.FieldId,
                                        SortOrder = lookupSort.SortOrder
                                    });
                                }
                                else
                                {
                                    HandleWarning(
                                        "TransferSortOrder",
                                        string.Format(
                                            "It is not possible to sort the lookupresults by an extended objecttypedefinition '{0}'[{1}].",
                                            extFieldNameConfig.FieldValueString,
                                            objField.FieldId));
                                }
                            }
                            else
                            {
                                // An EXT name absent from the object type's property list is also
                                // skipped with a warning, keeping the remaining sorts.
                                HandleWarning(
                                    "TransferSortOrder",
                                    "Objecttype has no field named '"
                                    + extFieldNameConfig.FieldValueString
                                    + "'.");
                            }
                        }
                    }
                }
            }
            else
            {
                // default sort order
                if (!string.IsNullOrEmpty(DefaultSortOrder) && !string.IsNullOrEmpty(DefaultSortField))
                {
                    try
                    {
                        // Normalize: if config contains "obj.Xyz", use list property name "obj_Xyz"
                        string defaultSortProperty = NormalizeFieldNameForProperty(DefaultSortField);

                        // lookup objecttype fields
                        var objField = objecttypeFields.FirstOrDefault(x => x.FieldName.EqualsIgnoreCase(defaultSortProperty));

                        // check if field id is standard field
                        if (objField != null)
                        {
                            if (objField.FieldId < 0)
                            {
                                // get default sort order
                                var defaultSortOrder = DefaultSortOrder.EqualsIgnoreCase("ASC")
                                            ? dvSortOrder.Asc
                                            : dvSortOrder.Desc;

                                result.Add(new dvSort
                                {
                                    SortProperty = (dvStandardField)objField.FieldId,
                                    SortOrder = defaultSortOrder
                                });
                            }
                            else
                            {
                                HandleWarning(
                                    "TransferSortOrder",
                                    string.Format(
                                        "Default sort order: It is not possible to sort the lookupresults by an extended objecttypedefinition '{0}'[{1}].",
                                        defaultSortProperty,
                                        objField.FieldId));
                            }
                        }
                        else
                        {
                            HandleWarning(
                                "TransferSortOrder",
                                "Default sort order: Objecttype has no field named '"
                                + defaultSortProperty
                                + "'.");
                        }
                    }
                    catch (Exception e)
                    {
                        // Only an unexpected exception reaches this point; the missing-field and
                        // extended-field cases above warn and continue.
                        HandleException("TransferSortOrder", "Wrong configured default sort order. Details:", e);
                    }
                }
            }

            return result;
        }

        // Resolves one configured field's value for an object: the EXT property directly, or a
        // formatted string built from the DISP properties when both DISP and FORMAT are set.
        private object GetFieldValue(LookupPluginFieldConfiguration objField, List<dvObjectProperty> objectProperties)
        {
            // A null configuration produces an empty string rather than an exception.
            if (objField == null)
            {
                return string.Empty;
            }

            var dispFieldNameConfig = objField.ExtendedConfigurationValues
                .FirstOrDefault(x => x.FieldName.EqualsIgnoreCase("DISP"));
            var dispFieldName = dispFieldNameConfig?.FieldValueString;

            var extFieldNameConfig = objField.ExtendedConfigurationValues
                .FirstOrDefault(x => x.FieldName.EqualsIgnoreCase("EXT"));
            var extFieldName = extFieldNameConfig?.FieldValueString;

            var formatConfig = objField.ExtendedConfigurationValues
                .FirstOrDefault(x => x.FieldName.EqualsIgnoreCase("FORMAT"));
            var format = formatConfig?.FieldValueString;

            // A missing or empty DISP or FORMAT falls back to the raw EXT value, which keeps its
            // original type instead of becoming a string.
            if (dispFieldName.IsNullOrEmpty() || format.IsNullOrEmpty())
            {
                return GetDetailValue(extFieldName, objectProperties);
            }
            else
            {
                try
                {
                    if (dispFieldName.Length > 0 && format.Length > 0)
                    {
                        // Spaces are removed and the list is split on ";" or ",", so "obj.Name;
                        // obj.Barcode" gives two property names.
                        var splittedFieldName = dispFieldName.Replace(" ", "").Split(';', ',');

                        for (int i = 0; i <= splittedFieldName.Length - 1; i++)
                        {
                            // Each name is replaced in place by its value's string form, and
                            // missing properties become empty strings.
                            splittedFieldName[i] = GetDetailValue(splittedFieldName[i], objectProperties).ToString();
                        }

                        // The string array is passed as the format arguments, so FORMAT "{0}
                        // ({1})" with the two names above gives something like "Report (1234)"; a
                        // placeholder index beyond the number of names raises FormatException.
                        return string.Format(format, splittedFieldName);
                    }
                    else
                    {
                        return GetDetailValue(extFieldName, objectProperties);
                    }
                }
                catch (FormatException e)
                {
                    // The message names the lookup field and includes only the format error's
                    // text, without the original exception as inner exception.
                    var message = "Error while formatting string for field \"" + objField.FieldName + "\". Details: " + e.Message;
                    throw new InternalLookupPluginException(message);
                }
            }
        }

        // Looks up one property by name after converting "obj." or "Object." prefixes to "obj_",
        // since the property list uses the underscore form.
        private object GetDetailValue(string fieldName, List<dvObjectProperty> objectProperties)
        {
            // Normalize: if config contains "obj.Xyz", use list property name "obj_Xyz"
            string fldName = NormalizeFieldNameForProperty(fieldName);

            // Matching is case-insensitive and takes the first match, so "obj.name" finds
            // "obj_Name".
            var prop = objectProperties.FirstOrDefault(x => x.FieldName.EqualsIgnoreCase(fldName));

            // Both a missing property and a null value give an empty string, so callers can call
            // ToString on the result.
            return prop?.FieldValue ?? string.Empty;
        }

        // Finds the lookup field with this name and returns its EXT value in constraint form; the
        // name comparison is case-insensitive.
        private string GetExternalFieldNameByName(string fieldName)
        {
            var config = _config.Fields.FirstOrDefault(x => x.FieldName.EqualsIgnoreCase(fieldName));
            var configExt = config.ExtendedConfigurationValues.FirstOrDefault(x => x.FieldName.EqualsIgnoreCase("EXT"));
            return NormalizeFieldNameForConstr(configExt?.FieldValueString);
        }

        // Returns null when no configured field has this name.
        private LookupPluginFieldConfiguration GetExternalFieldConfigurationByName(string fieldName)
        {
            var config = _config.Fields.FirstOrDefault(x => x.FieldName.EqualsIgnoreCase(fieldName));
            return config;
        }

        /// <summary>
        /// Converts configured field name (obj.Xyz) to constraint format (obj.Xyz).
        /// Handles obj_Xyz → obj.Xyz and Object.Xyz → obj.Xyz (case-insensitive).
        /// </summary>
        private string NormalizeFieldNameForConstr(string fieldName)
        {
            // Null or empty input is returned as is.
            if (string.IsNullOrEmpty(fieldName))
            {
                return fieldName;
            }

            if (fieldName.StartsWith("obj_", StringComparison.OrdinalIgnoreCase))
            {
                // Only the prefix is compared case-insensitively; the rest keeps its case, so
                // "OBJ_Name" becomes "obj.Name".
                return "obj." + fieldName.Substring(4);
            }

            if (fieldName.StartsWith("object.", StringComparison.OrdinalIgnoreCase))
            {
                // "Object.Name" becomes "obj.Name"; input without either prefix, including
                // "obj.Name", is returned unchanged.
                return "obj." + fieldName.Substring(7);
            }

            return fieldName;
        }

        /// <summary>
        /// Converts configured field name (obj.Xyz) to property-level name (obj_Xyz) for list lookup.
        /// Handles Object.Xyz → obj_Xyz as well (case-insensitive).
        /// </summary>
        private string NormalizeFieldNameForProperty(string fieldName)
        {
            // Null or empty input is returned as is, and GetDetailValue then finds no property for
            // it.
            if (string.IsNullOrEmpty(fieldName))
            {
                return fieldName;
            }

            if (fieldName.StartsWith("obj.", StringComparison.OrdinalIgnoreCase))
            {
                // "obj.Name" becomes "obj_Name"; the prefix test ignores case, so "OBJ.Name" gives
                // the same result.
                return "obj_" + fieldName.Substring(4);
            }

            if (fieldName.StartsWith("object.", StringComparison.OrdinalIgnoreCase))
            {
                // "Object.Name" also becomes "obj_Name"; any other input, including names already
                // in "obj_" form, is returned unchanged.
                return "obj_" + fieldName.Substring(7);
            }

            return fieldName;
        }
        #endregion

        // The single exception type raised by this plugin's validation, session and error helpers,
        // so callers can catch it separately from other failures.
        public class InternalLookupPluginException : Exception
        {
            public InternalLookupPluginException()
            {
            }

            public InternalLookupPluginException(string message)
                : base(message)
            {
            }

            public InternalLookupPluginException(string message, Exception inner)
                : base(message, inner)
            {
            }

            /// <summary>
            /// The serialization constructor lets the exception be rebuilt from SerializationInfo
            /// through the base Exception implementation.
            /// </summary>
            protected InternalLookupPluginException(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }
        }
    }
}
