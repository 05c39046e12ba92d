using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Constraints;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.ObjectFunctions
{
    /// <summary>
    /// This internal class makes sure that objects are unique by objects keyfields by creating the required query structures.
    /// </summary>
    class ObjectKeyfieldChecker : BusinessBase
    {
        private Constr _queryDefinition = null;
        private Objects _o = null;
        private Objecttypes _ot = null;
        private bool _isExternalQuery = false;

        public ObjectKeyfieldChecker(BusinessContext context, Objects o, Objecttypes ot) : base(context) 
        {
            this._o = o;
            this._ot = ot;
            _queryDefinition = new Constr();
            _queryDefinition.Objecttype = ot.Objecttypeid;
            _queryDefinition.Constritems = new List<Constritems>();
            _queryDefinition.Systemreference = ValidatedRequestContext.SystemReferenceId;
            _queryDefinition.Constraintname = "KeyFieldChecker";

            switch (ot.Typeidentifier.ToUpper())
            {
                case "S":
                case "U":
                case "W":
                case "D":
                case "N":
                default:
                    _queryDefinition.Constrainttype = "Q";
                    break;
                case "E":
                    _queryDefinition.Constrainttype = "E";
                    _isExternalQuery = true;
                    break;
            }
        }

        internal bool FindDuplicate(out string searchString, out int firstDuplicateObjectId)
        {
            searchString = string.Empty;
            firstDuplicateObjectId = 0;

            if (string.IsNullOrEmpty(_ot.Updatekeyfields) || !_ot.Updateloctype.HasValue)
                return false;
            
            //By whatever reason we have admin rights for an object. 
            //This leads to no restricting constraints being applied.
            //To prevent this we set additional accessright to a value that none of the
            //admin privileges will be fulfilled throw an access right exception.
            _o.AccessRight = (int)cyravik.Contract.Common.AccessRights.CreateFullAccessRights().AccessRight;

            var newObjProps = Business.Browsing.GetObjectPropertyList(_o, cyravik.Contract.Operations.Browsing.GetObjectProperties.RequestPurpose.DataView);

            List<string> analyzedItems = new List<string>();
            string[] searchFields = _ot.Updatekeyfields.Split(new char[] { ',', ';' });
            foreach (string searchField in searchFields)
            {
                string searchFieldValue = null;
                string searchFieldNameOrg = searchField.Trim().ToUpper();
                string searchFieldName = searchFieldNameOrg.Replace("OBJ.", "OBJ_");

                var prop = newObjProps.Where(x => x.FieldName.Equals(searchFieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                if (prop != null)
                {
                    switch (prop.FieldType.ToUpper())
                    {
                        case "B":
                            searchFieldValue = (prop.FieldValueBool.HasValue && prop.FieldValueBool.HasValue ? prop.FieldValueBool.Value.ToString() : "false");
                            break;
                        case "C":
                            searchFieldValue = (prop.FieldValueCurrency.HasValue && prop.FieldValueCurrency.HasValue ? prop.FieldValueCurrency.Value.ToString() : "0");
                            break;
                        case "D":
                            searchFieldValue = (prop.FieldValueDateTime.HasValue && prop.FieldValueDateTime.HasValue ? prop.FieldValueDateTime.Value.ToString() : null);
                            break;
                        case "N":
                            searchFieldValue = (prop.FieldValueNumeric.HasValue && prop.FieldValueNumeric.HasValue ? prop.FieldValueNumeric.Value.ToString() : "0");
                            break;
                        case "S":
                            searchFieldValue = prop.FieldValueString;
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(searchFieldValue))
                {
                    AddConstraintRow(searchFieldNameOrg, searchFieldValue);

                    string fieldPrompt = (searchFieldName.StartsWith("OBJ_", StringComparison.CurrentCultureIgnoreCase) ? LocalizedMessageHelper.GetFixedFieldPrompt(ActiveUserSession, searchFieldName) : searchFieldNameOrg);
                    analyzedItems.Add(string.Format("{0}={1}", fieldPrompt, searchFieldValue));
                }
            }

            //Did we have any searchable value?
            if (_queryDefinition.Constritems.Count == 0)
            {
                return false;
            }

            //add parent object and similar check if not checked by other mechanisms
            if (!_ot.Updateloctype.HasValue || _ot.Updateloctype.Value == (short)Contract.Common.VdkUpdateLocationOptions.Object)
            {
                string name = "obj.Parentobject";
                AddConstraintRow(name, _o.Parentobject.ToString());
                analyzedItems.Add(string.Format("{0}={1}", LocalizedMessageHelper.GetFixedFieldPrompt(ActiveUserSession, "OBJ_SUBELEMENTOF"), _o.Parentobject));
            }

            string dupeQueryInfo = string.Join(", ", analyzedItems);
            searchString = dupeQueryInfo;

            //In most cases this exectution will return 1 or no results. If returned objects > 1 a potential constraint bug bas been identified
            //and logged for further analysis.
            IList<Objects> dupes = RunQuery();
            if (dupes == null || dupes.Count == 0)
                return false;
            else if (dupes.Count == 1) //So far everything OK. return the single object and decide if its a duplicate or not.
            {
                firstDuplicateObjectId = dupes[0].Objectid;
                //Make sure the found object is different from the created object.
                if (dupes[0].Objectid == _o.Objectid)
                    return false;
#if DEBUG
                aku.DebugFormat("ObjectKeyfieldChecker: Found a single duplicate \"{0}\"!", dupeQueryInfo);
#endif
                return true;
            }
            else if (dupes.Count > 1)
            {
                //Ok, this failure basically should not happen. Log it for further analysis.
                aku.WarnFormat("ObjectKeyfieldChecker: Found {0} objects for key criteria \"{1}\"! Please check database consistency!", dupes.Count, dupeQueryInfo);

                //The constraint query did not work. Most probably not suitable constrainitem.Operator was used
                //or the constraints could not be build up.
                //We can do a final plausibility check to search for the found object ids and check if one of
                //them is the object we are just searching duplicates for. If it is the case no duplicate will
                //be returned and the original status quo of the object will be restored.
                int returnFirstOID = dupes.First().Objectid;
                AddConstraintRow("obj.Objectid", _o.Objectid.ToString());
                analyzedItems.Add(string.Format("obj.Objectid={0}", _o.Objectid.ToString()));
                dupes = RunQuery();
                if (dupes.Count == 1)
                    return false;
                else if (dupes.Count == 0)
                {
                    firstDuplicateObjectId = returnFirstOID;
                    return true;
                }
                else
                {
                    aku.WarnFormat("ObjectKeyfieldChecker: Found {0} results for unique object ID query {1}. Please check database consistency!", dupes.Count, dupeQueryInfo);
                    return true;
                }
            }
            return true;
        }

        private void AddConstraintRow(string fieldName, string fieldValue)
        {
            int field = 0;
            string val = fieldValue;

            if (fieldName.ToUpper().StartsWith("OBJ."))
            {
                field = (int)Contract.Common.StringEnum.Parse(typeof(Contract.Common.dvStandardField), fieldName, true);
                val = string.Format("\"{0}\"", val);
            }
            else
            {
                try
                {
                    var objectTypeDefinition = Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(_ot.Objecttypeid, fieldName, true);
                    field = objectTypeDefinition.Objecttypedefinitionid;
                    if (objectTypeDefinition.Fieldtype.Table.ToUpper().IndexOf("STRING") != -1 && !_isExternalQuery)
                    {
                        val = string.Format("\"{0}\"", val);
                    }
                }
                catch
                {
                    throw;
                }
            }

            int pos = _queryDefinition.Constritems.Count;

            //To make the query compatible with the Lucene storage we have to set all values for standard fields to string values.
            //Constraint query does not work without the additional hyphens.
            Constritems item = new Constritems()
            {
                Constr = _queryDefinition,
                Constraintitemid = -1,
                Position = pos,
                Andor = 1,
                Field = field,
                Operator = "=",
                Value = val
            };

            _queryDefinition.Constritems.Add(item);
        }

        public bool HasConstraintItems { get { return _queryDefinition.Constritems.Count > 0; } }

        private IList<Objects> RunQuery()
        {
            if (_ot.Typeidentifier.ToUpper() == "E")
            {
                int totalCount = 0;
                IList<Objects> extItems = null;
                if (Business.ProviderFunctions.IsSystemLinkQuery(_ot))
                {
                    extItems = Business.ProviderFunctions.GetExternalQueryResult(_queryDefinition, 
                        3,
                        0,
                        out totalCount);
                }
                else if (Business.LookupPluginManagement.IsLookupPluginQuery(_ot))
                {
                    extItems = Business.LookupPluginManagement.GetExternalQueryResult(_queryDefinition, 
                        new List<Contract.Common.dvSort>(),
                        3,
                        0,
                        out totalCount);
                }

                if (extItems.Count > 1)
                {
                    //we can't jet handle multiple external queries
                    throw new ApplicationException("Error: search criteria for object returned more than one row.");
                }
                else if (extItems.Count == 1)
                {
                    bool readOnly, editable;
                    Objects obj = null;

                    if (Business.ProviderFunctions.IsSystemLinkQuery(_ot))
                    {
                        obj = Business.ProviderFunctions.GetExternalObjectByReference(
                                    ValidatedRequestContext.SystemReferenceId,
                                    extItems[0].Extmetadata,
                                    _ot,
                                    out readOnly,
                                    out editable);
                    }
                    else if (Business.LookupPluginManagement.IsLookupPluginQuery(_ot))
                    {
                        obj = Business.LookupPluginManagement.GetExternalObjectByReference(
                                    ValidatedRequestContext.SystemReferenceId,
                                    extItems[0].Extmetadata,
                                    _ot,
                                    out readOnly,
                                    out editable);
                    }

                    if (obj.Systemreference == _queryDefinition.Systemreference)
                    {
                        return new List<Objects>() { obj };
                    }
                    else
                        return null;
                }
                else
                    return null;

            }
            else
            {
                BackendConstraintReader constrReader = new BackendConstraintReader(Session);
                DetachedCriteria dc = constrReader.GetConstraintRules(_queryDefinition);
                ICriteria criteria = dc.GetExecutableCriteria(Session);
#pragma warning disable NHQL0030
                criteria.Add(
                            (Conjunction)Restrictions.Conjunction()
#pragma warning disable NHQL0010
                            .Add(Restrictions.Eq("obj.Systemreference", _queryDefinition.Systemreference))
#pragma warning restore NHQL0010
                            .Add(Restrictions.Le("obj.Deleteflag", 2))
#pragma warning disable NHQL0010
                            .Add(Restrictions.Eq("obj.Objecttype", _ot.Objecttypeid))
#pragma warning restore NHQL0010
                            );
#pragma warning restore NHQL0030

                criteria.SetMaxResults(3);
                criteria.AddOrder(Order.Asc("obj.Objectid"));
                return criteria.List<Objects>();
            }
        }
    }
}
