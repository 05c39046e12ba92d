/*
 * Looks up an existing object whose key field values match an import row, using a constraint
 * definition of AND-ed equality conditions on one object type. AddConstraintRow appends one
 * condition per field. RunQuery then either runs the definition as an external query, for type
 * identifier "E", or turns it into NHibernate criteria against stored objects, returning the first
 * match or null. RunQueryForDuplicates runs the same conditions without a row limit. The
 * definition is bound to the import session's system reference, or to the active user session's
 * when there is no import session.
 */
namespace cyravik.Services.BatchImportAPI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using cyravik.Contract.Common;
    using cyravik.Contract.Dto;
    using cyravik.Data.Dal;
    using cyravik.Services.Common;
    using NHibernate;
    using NHibernate.Criterion;
    using NHibernate.Transform;

    internal class clsQueryBuilder : BusinessBase
    {
        private BatchImportWorker.ImportOperationMode _importOperationMode;
        private Batchimportsessions _batchImportSession = null;
        private Constr _queryDefinition = null;
        private Objecttypes _ot = null;
        private bool _isExternalQuery = false;
        private bool _isGlobalBatchImport = false; // true if batchImportSession's user is an administrator

        /// <summary>
        /// Wraps a match; IsNewObject and IsDirty are filled only by external lookups, and internal
        /// queries always report both as false.
        /// </summary>
        internal class BatchImportObjectQueryResult
        {
            internal Objects ResultObject { get; set; }
            internal bool IsNewObject { get; set; }
            internal bool IsDirty { get; set; }
        }

        /// <summary>
        /// Starts an empty definition named "dvImport". Only type identifier "E", in any case,
        /// makes it external; any other identifier, including "S" and "U", yields a normal query
        /// "Q".
        /// </summary>
        public clsQueryBuilder(BusinessContext context, Objecttypes ot, Batchimportsessions batchImportSession, BatchImportWorker.ImportOperationMode importOperationMode)
            : base(context)
        {
            this._batchImportSession = batchImportSession;
            this._ot = ot;
            this._importOperationMode = importOperationMode;

            this._queryDefinition = new Constr();
            this._queryDefinition.Objecttype = ot.Objecttypeid;
            this._queryDefinition.Constritems = new List<Constritems>();

            // batchImportSession may be null; then the active user session's system reference is
            // used and the import is never global.
            if (batchImportSession != null)
            {
                this._queryDefinition.Systemreference = batchImportSession.Batchimport.Systemreference.Systemreferenceid;
                this._isGlobalBatchImport = (this._batchImportSession.Startedbyuser.Batchimportusertype == 1);
            }
            else
            {
                this._queryDefinition.Systemreference = context.ActiveUserSession.Systemreference;
            }

            this._queryDefinition.Constraintname = "dvImport";
            switch(ot.Typeidentifier.ToUpper())
            {
                case "S":
                case "U":
                default:
                    this._queryDefinition.Constrainttype = "Q";
                    break;
                case "E":
                    this._queryDefinition.Constrainttype = "E";
                    this._isExternalQuery = true;
                    break;
            }
        }

        /// <summary>
        /// Adds one AND-ed equality condition at the next position. Names starting with "OBJ." in
        /// any case are parsed as standard fields; any other name is looked up as a metadata field
        /// of the object type, and a failed lookup propagates to the caller.
        /// </summary>
        internal void AddConstraintRow(string fieldName, string fieldValue)
        {
            // local vars
            int _field = 0;
            string _fieldValue = fieldValue;
            int position;
            Constritems newConstraintItem;

            if (fieldName.ToUpper().StartsWith("OBJ."))
            { // regular dvStandardFields
                _field = (int)StringEnum.Parse(typeof(dvStandardField), fieldName, true);
            }
            else
            { // asume field to be a regular metadatafield
                try
                {
                    Objecttypedefinition _definition = this.Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(this._ot, fieldName, false);
                    _field = _definition.Objecttypedefinitionid;

                    // For internal queries on string-backed fields, the value is wrapped in double
                    // quotes, so Smith becomes "Smith"; external queries receive it unchanged.
                    if (_definition.Fieldtype.Table.ToUpper().IndexOf("STRING") != -1 &&
                        !this._isExternalQuery)
                    {
                        _fieldValue = String.Format("\"{0}\"", fieldValue);
                    }
                }
                catch
                {
                    throw;
                }
            }

            // Positions follow insertion order (0, 1, 2); Constraintitemid -1 marks an unsaved
            // item.
            position = this._queryDefinition.Constritems.Count;
            newConstraintItem = new Constritems
            {
                Constr = _queryDefinition,
                Constraintitemid = -1,
                Position = position,
                Andor = (int)AndOrValue.AND,
                Field = _field,
                Operator = "=",
                Value = _fieldValue
            };

            this._queryDefinition.Constritems.Add(newConstraintItem);
        }

        public bool HasConstraintItems
        {
            get
            {
                return this._queryDefinition.Constritems.Count > 0;
            }
        }

        /// <summary>
        /// Returns the match wrapped in a result, or null when nothing matches; the type identifier
        /// is checked again here to pick the external or internal path.
        /// </summary>
        public BatchImportObjectQueryResult RunQuery()
        {
            // start query-request-stuff
            if (_ot.Typeidentifier.ToUpper() == "E")
            { // external query
                int totalQueryRowCount = 0; // dummy
                IList<Objects> externalQueryResult = null;

                // determine whether it is a WebService or a DotNetLookupPlugin type of external query
                if (Business.ProviderFunctions.IsSystemLinkQuery(_ot))
                {
                    // Requests at most 3 rows starting at offset 0, which is enough to tell a
                    // single match from several.
                    externalQueryResult = Business.ProviderFunctions.GetExternalQueryResult(this._queryDefinition, 3, 0, out totalQueryRowCount);
                }
                else if (Business.LookupPluginManagement.IsLookupPluginQuery(_ot))
                {
                    externalQueryResult = Business.LookupPluginManagement.GetExternalQueryResult(this._queryDefinition, new List<dvSort>(), 3, 0, out totalQueryRowCount);
                }

                // More than one external row throws for every type, whereas internal queries fail
                // on several matches only for documents.
                if (externalQueryResult.Count > 1)
                {
                    throw new ApplicationException("Error: search criteria for object returned more than one row.");
                }
                else if (externalQueryResult.Count == 1)
                {
                    bool isNew = false;
                    bool isDirty = false;
                    Objects entity = null;
                    // get external object
                    if (Business.ProviderFunctions.IsSystemLinkQuery(_ot))
                    {
                        entity = Business.ProviderFunctions.GetExternalObjectByReference(base.ActiveUserSession.Systemreference, externalQueryResult[0].Extmetadata, _ot, out isNew, out isDirty);
                    }
                    else if (Business.LookupPluginManagement.IsLookupPluginQuery(_ot))
                    {
                        entity = Business.LookupPluginManagement.GetExternalObjectByReference(base.ActiveUserSession.Systemreference, externalQueryResult[0].Extmetadata, _ot, out isNew, out isDirty);
                    }

                    // The resolved external object is returned only if its system reference equals
                    // the query's; otherwise the call returns null, as if nothing had matched.
                    if (entity.Systemreference == this._queryDefinition.Systemreference)
                    {
                        return new BatchImportObjectQueryResult { ResultObject = entity, IsDirty = isDirty, IsNewObject = isNew };
                    }
                    else
                        return null;
                }
                else
                {
                    // no result
                    return null;
                }
            }
            else
            { // query
                DetachedCriteria baseCriteria = Business.BackendConstraintReader.GetConstraintRules(this._queryDefinition);
                int iTopN = 4; // search for 4 objects to ensure that the search criteria has at least two results

                ICriteria executableCriteria = baseCriteria.GetExecutableCriteria(base.Business.CurrentSession);
                // Deleteflag is limited to at most dvDeleteFlag.All, and the object type to the
                // builder's type.
                executableCriteria.Add(Restrictions.Le("obj.Deleteflag", (int)dvDeleteFlag.All));
                executableCriteria.Add(Restrictions.Eq("obj.Objecttype", _ot.Objecttypeid));

                // don't set this criteria for all-administrators so that they can reimport Metadata
                if (!this._isGlobalBatchImport)
                {
                    executableCriteria.Add(Restrictions.Eq("obj.Systemreference", _queryDefinition.Systemreference));
                }

                // Results are capped at 4 and sorted by ascending ID, with a 240-second timeout,
                // so the match returned is always the one with the lowest ID.
                executableCriteria.SetMaxResults(iTopN);
                executableCriteria.AddOrder(Order.Asc("obj.Objectid"));
                executableCriteria.SetTimeout(240);
                IList<Objects> foundObjects = executableCriteria.List<Objects>();
                // Several matches log a warning on the lowest ID, then up to three matches are
                // listed, and "(and more objects)" is added when the cap of 4 was reached; for 5
                // matches, 4 are fetched, 3 are listed and the marker is added.
                if (foundObjects.Count > 1)
                {
                    this.Business.BatchImportEventLogger(this._batchImportSession, this._importOperationMode).Warn("IMPORT", "Search criteria for object returned more than one row.", foundObjects[0].Objectid, null, null);

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0, iCount = Math.Min(3, foundObjects.Count); i < iCount; i++)
                    { // log first three substitutive keyfield objects to clearify for admin
                        Objects object_found_by_query = foundObjects[i];
                        sb.AppendLine(String.Format("Found key field violation for object {0} (ID: {1})", object_found_by_query.Name, object_found_by_query.Objectid));
                    }
                    if (foundObjects.Count == iTopN)
                        sb.AppendLine("(and more objects)");

                    // Documents ("D") abort with the listing; other types log it as a second
                    // warning and continue with the lowest-ID match.
                    if (_ot.Typeidentifier.ToUpper() == "D")
                    {
                        // don't allow this on documents
                        throw new ApplicationException("Search criteria for document returned more than one row. Details:" + Environment.NewLine + sb.ToString());
                    }
                    else
                    {
                        // log silently on folders
                        this.Business.BatchImportEventLogger(this._batchImportSession, this._importOperationMode).Warn("IMPORT", sb.ToString(), foundObjects[0].Objectid, null, null);
                    }
                }

                if (foundObjects.Count > 0)
                {
                    return new BatchImportObjectQueryResult { ResultObject = foundObjects[0], IsNewObject = false, IsDirty = false };
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns every match ordered by ID, with no row limit; unlike RunQuery, it always filters
        /// by system reference, even for global imports.
        /// </summary>
        public IList<Objects> RunQueryForDuplicates()
        {
            DetachedCriteria baseCriteria = Business.BackendConstraintReader.GetConstraintRules(this._queryDefinition);
            ICriteria executableCriteria = baseCriteria.GetExecutableCriteria(base.Business.CurrentSession);
            executableCriteria.Add(Restrictions.Conjunction()
                .Add(Restrictions.Eq("obj.Systemreference", this._queryDefinition.Systemreference))
                .Add(Restrictions.Le("obj.Deleteflag", (int)dvDeleteFlag.All))
                .Add(Restrictions.Eq("obj.Objecttype", this._ot.Objecttypeid)));
            executableCriteria.AddOrder(Order.Asc("obj.Objectid"));

            IList<Objects> duplicateObjects = executableCriteria.List<Objects>();

            return duplicateObjects;
        }
    }
}
