/*
 * Turns a JSON rule tree stored on a constraint into an NHibernate detached criteria over Objects,
 * aliased "obj". GetExtendedConstraintRules parses the rule text and hands the root element to
 * GetICriterionForExtendedRule. That method recurses through AND and OR nodes into conjunctions
 * and disjunctions and sends each leaf to GetLocalCriterionForExpression. The leaf handler
 * resolves the field either to a built-in Objects column or to attribute definitions of the object
 * type, and the typed helpers turn the operator and value list into string, integer, date, boolean
 * or currency restrictions. One detached criteria object is passed down the whole recursion, so
 * attribute joins are added to it leaf by leaf before the finished criterion is attached at the
 * top.
 */
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace cyravik.Services.Constraints
{
    /// <summary>
    /// Keeps no state of its own. Session and Business, used for queries and object type lookups,
    /// are not declared in this class; they come from BusinessBase through either constructor.
    /// </summary>
    internal class BackendExtendedConstraintReader : BusinessBase
    {
        public BackendExtendedConstraintReader(ISession session) : base(session) { }

        public BackendExtendedConstraintReader(BusinessContext context) : base(context) { }

        /// <summary>
        /// Returns null when there is no constraint or its rule text is null or empty, so callers
        /// must read null as "no extended rule". Otherwise the criteria is rooted at Objects with
        /// alias "obj", and every property path built below, such as "obj.Name" or "obj.Objectid",
        /// depends on that alias.
        /// </summary>
        internal DetachedCriteria GetExtendedConstraintRules(int objectTypeId, Constr c)
        {
            if (c == null || string.IsNullOrEmpty(c.Complexconstrtext))
            {
                return null;
            }

            // The root element may be an AND or OR group or a single expression;
            // GetICriterionForExtendedRule handles all of these.
            var ruleElement = c.Complexconstrtext.FromJson<dvExtendedRuleElement>();

            DetachedCriteria complexRuleCriteria = DetachedCriteria.For<Objects>("obj");
            // The same criteria object is passed down so that joins created for attribute fields
            // are added to it. The returned criterion refers to those join aliases, so it is only
            // valid together with the criteria it was built against, and it must be added here
            // rather than to another criteria.
            var criterion = GetICriterionForExtendedRule(complexRuleCriteria, objectTypeId, ruleElement);
            complexRuleCriteria.Add(criterion);

            return complexRuleCriteria;
        }

        /// <summary>
        /// Bestimmt das ICriterion zu einem RuleElement
        /// </summary>
        /// <param name="complexRuleCriteria"></param>
        /// <param name="objectTypeId"></param>
        /// <param name="extendedRuleElement"></param>
        /// <returns></returns>
        internal ICriterion GetICriterionForExtendedRule(DetachedCriteria complexRuleCriteria, int objectTypeId, dvExtendedRuleElement extendedRuleElement)
        {
            // A null element yields null instead of a junction.
            if (extendedRuleElement == null)
            {
                return null;
            }

            // Any type other than AND or OR, including values this switch does not name, is
            // handled as a single expression.
            switch (extendedRuleElement.RuleElementType)
            {
                case dvExtendedRuleElementType.AND:
                    // Each child is converted recursively with the same criteria and object type,
                    // so joins made deep in the tree all end up on one query. An AND group with no
                    // sub-items gives an empty conjunction, which adds no restriction.
                    var conjunction = Restrictions.Conjunction();
                    foreach (var element in extendedRuleElement.SubItems)
                    {
                        conjunction.Add(GetICriterionForExtendedRule(complexRuleCriteria, objectTypeId, element));
                    }

                    return conjunction;
                case dvExtendedRuleElementType.OR:
                    // Example: an OR with children "obj.Status = 1" and "obj.Status = 2" becomes
                    // (Status = 1 OR Status = 2) on the Objects row.
                    Disjunction disjunction = Restrictions.Disjunction();
                    foreach (var orElement in extendedRuleElement.SubItems)
                    {
                        disjunction.Add(GetICriterionForExtendedRule(complexRuleCriteria, objectTypeId, orElement));
                    }

                    return disjunction;
                case dvExtendedRuleElementType.Expression:
                default:
                    // Leaf expressions may add left joins to the criteria as a side effect,
                    // besides returning their criterion.
                    var expressionCriteria = GetLocalCriterionForExpression(complexRuleCriteria, objectTypeId, extendedRuleElement);
                    return expressionCriteria;
            }
        }

        private ICriterion GetLocalCriterionForExpression(DetachedCriteria resultCriteria, int objectTypeId, dvExtendedRuleElement expr)
        {
            // An unknown object type id stops the whole rule build with an ApplicationException
            // instead of skipping this leaf.
            var ot = Business.ObjectTypes.GetObjectType(objectTypeId);
            if(ot == null)
            {
                throw new ApplicationException($"Object type ID {objectTypeId} not found!");
            }

            var field = expr.Field;
            // A field may be written as "TypeName.Field". Only a dot after the first character
            // counts as a separator, so a field that begins with a dot keeps its full text.
            var intOpDotIndex = field.IndexOf('.');
            if(intOpDotIndex > 0)
            {
                // there may by an objecttype in front of the attribute name
                var possibleObjectTypeName = field.Substring(0, intOpDotIndex);
                // The prefix is compared case-insensitively with the names of all known object
                // types. If no type has that name, the field is kept whole, dot included. This is
                // why "OBJ.Name" reaches the standard field check unchanged, unless some object
                // type is itself named "OBJ".
                var matchingObjectTypeNames = Business.ObjectTypes.ObjectTypesDictionary.baseDictionary.Values.ToList().Where(x => x.Name.ToUpper() == possibleObjectTypeName.ToUpper()).ToList();
                if (matchingObjectTypeNames.Any())
                {
                    // Example: for object type "Invoice", the field "invoice.Amount" becomes
                    // "Amount". A prefix naming a different known type makes this leaf an empty
                    // conjunction, which adds no restriction for the type being evaluated.
                    if(ot.Name.Equals(possibleObjectTypeName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        field = expr.Field.Substring(intOpDotIndex + 1);
                    }
                    else
                    {
                        // we ignore this expression, because we are evaluating another object type!
                        return Restrictions.Conjunction();
                    }
                }
            }

            // Issue 17044: Für den Operator * bei Nummern und Währungen wird immer "true" zurückgegeben. Bsp.: Externvouchernumber=*
            if(expr.Values.Count == 1 && expr.Values[0] == "*")
            {
                // A single "*" value is decided here for every field type, before the field is
                // resolved. Operators not listed fall through to the normal handling, where a
                // string field turns "*" into a LIKE wildcard.
                switch(expr.Operator)
                {
                    case "=":
                    case ">=":
                    case ">":
                        // An empty conjunction adds no restriction, so "= *", ">= *" and "> *"
                        // match every object.
                        return Restrictions.Conjunction();

                    case "<>":
                    case "!=":
                    case "<=":
                    case "<":
                        // Objectid < 0 excludes every object with a non-negative id.
                        return Restrictions.Lt("Objectid", 0);

                    default:
                        break;
                }
            }

            // here you can find the LEGACY enum dvStandardField: Always has a unique Value
            dvStandardField standardField = 0;

            // System Properties or Object Attributes
            IList<Objecttypedefinition> usedObjectAttributes = null;

            // Fields starting with "OBJ." in any case name built-in Objects columns. Any other
            // field is looked up case-insensitively in the object type's attribute definitions by
            // Fieldname, and that list drives the join branch below.
            if (field.StartsWith("OBJ.", StringComparison.CurrentCultureIgnoreCase))
            {
                // force to OBJ.OBJECTID
                if (field.Equals("obj.id", StringComparison.CurrentCultureIgnoreCase))
                {
                    // "obj.id" is rewritten so that it parses to the same enum member as
                    // "obj.objectid".
                    field = "obj.objectid";
                }

                // The parse ignores case, so "OBJ.NAME" and "obj.name" give the same member.
                standardField = (dvStandardField)StringEnum.Parse(typeof(dvStandardField), field, true);

                // document specific fields are only relevant for document object types!
                if (!ot.Typeidentifier.Equals("D", StringComparison.CurrentCultureIgnoreCase))
                {
                    // For types whose Typeidentifier is not "D", these fields are reset to 0. Such
                    // a leaf then skips the standard-field switch, finds no attribute list because
                    // usedObjectAttributes stays null on this path, and returns the empty
                    // conjunction.
                    switch (standardField)
                    {
                        // document specific fields
                        case dvStandardField.Object_CheckOutUser:
                        case dvStandardField.Object_CheckOutLocation:
                        case dvStandardField.Object_Approvalstatuscode:
                        case dvStandardField.Object_Documentdate:
                        case dvStandardField.Object_Barcode:
                        case dvStandardField.Object_Documenttype:
                        case dvStandardField.Object_Voucherdate:
                        case dvStandardField.Object_Vouchertype:
                        case dvStandardField.Object_Vouchernumber:
                        case dvStandardField.Object_Externalvouchernumber:
                        case dvStandardField.Object_Transactionkey:
                        case dvStandardField.Object_Transactiontype:
                        case dvStandardField.Object_Validfrom:
                        case dvStandardField.Object_Validuntil:
                        case dvStandardField.Object_Extmetadata:
                        case dvStandardField.Object_Mailfrom:
                        case dvStandardField.Object_Mailto:
                        case dvStandardField.Object_Mailcc:
                        case dvStandardField.Object_Mailbcc:
                        case dvStandardField.Object_Mailsubject:
                        case dvStandardField.Object_Mailmessageid:
                        case dvStandardField.Object_Mailsenddate:
                            // Zero serves as the "no standard field" marker tested after the
                            // lookup.
                            standardField = 0;
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // Property of an object ...
                usedObjectAttributes = Session.CreateCriteria<Objecttypedefinition>("otd")
                    .Add(Restrictions.Eq("otd.Objecttype.Objecttypeid", objectTypeId))
                    .Add(Restrictions.Eq("otd.Fieldname", field).IgnoreCase())
                    .List<Objecttypedefinition>();
            }
            // This is the default result. A field that maps to no standard field and no attribute
            // definition, or a standard field that the switch does not handle, adds no
            // restriction.
            ICriterion localCriterion = Restrictions.Conjunction();

            if (standardField != 0)
            {
                // A standard field
                switch (standardField)
                {
                    // applicable internal fields
                    case dvStandardField.Object_ID:
                        // Each standard field maps to one Objects property and to the helper for
                        // that column's type. The helper parses the values with the matching
                        // rules, so "obj.ID" values go through int.Parse and date fields through
                        // date conversion.
                        localCriterion = GetCriterionForInternalField_Int("obj.Objectid", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Name:
                        localCriterion = GetCriterionForInternalField_String("obj.Name", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Description:
                        localCriterion = GetCriterionForInternalField_String("obj.Description", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_DateCreated:
                        localCriterion = GetCriterionForInternalField_DateTime("obj.Datecreated", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_UserCreated:
                        localCriterion = GetCriterionForInternalField_Int("obj.Usercreated", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_DateEdited:
                        localCriterion = GetCriterionForInternalField_DateTime("obj.Dateedited", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_UserEdited:
                        localCriterion = GetCriterionForInternalField_Int("obj.Useredited", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_DeleteFlag:
                        localCriterion = GetCriterionForInternalField_Int("obj.Deleteflag", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Status:
                        localCriterion = GetCriterionForInternalField_Int("obj.Status", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_CheckOutUser:
                        localCriterion = GetCriterionForInternalField_Int("obj.Checkoutuser", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_CheckOutLocation:
                        localCriterion = GetCriterionForInternalField_String("obj.Checkoutlocation", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Barcode:
                        localCriterion = GetCriterionForInternalField_String("obj.Barcode", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Documenttype:
                        localCriterion = GetCriterionForInternalField_String("obj.Documenttype", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Documentdate:
                        localCriterion = GetCriterionForInternalField_DateTime("obj.Documentdate", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Voucherdate:
                        localCriterion = GetCriterionForInternalField_DateTime("obj.Voucherdate", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Vouchertype:
                        localCriterion = GetCriterionForInternalField_String("obj.Vouchertype", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Vouchernumber:
                        localCriterion = GetCriterionForInternalField_String("obj.Vouchernumber", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Externalvouchernumber:
                        localCriterion = GetCriterionForInternalField_String("obj.Externalvouchernumber", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Transactionkey:
                        localCriterion = GetCriterionForInternalField_String("obj.Transactionkey", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Transactiontype:
                        localCriterion = GetCriterionForInternalField_String("obj.Transactiontype", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Validfrom:
                        localCriterion = GetCriterionForInternalField_DateTime("obj.Validfrom", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Validuntil:
                        localCriterion = GetCriterionForInternalField_DateTime("obj.Validuntil", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Mailfrom:
                        localCriterion = GetCriterionForInternalField_String("obj.Mailfrom", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Mailto:
                        localCriterion = GetCriterionForInternalField_String("obj.Mailto", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Mailcc:
                        localCriterion = GetCriterionForInternalField_String("obj.Mailcc", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Mailbcc:
                        localCriterion = GetCriterionForInternalField_String("obj.Mailbcc", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Mailsubject:
                        localCriterion = GetCriterionForInternalField_String("obj.Mailsubject", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Mailmessageid:
                        localCriterion = GetCriterionForInternalField_String("obj.Mailmessageid", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Mailsenddate:
                        localCriterion = GetCriterionForInternalField_DateTime("obj.Mailsenddate", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Parentobject:
                        localCriterion = GetCriterionForInternalField_Int("obj.Parentobject", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.ObjFullpath:
                        // The full-path rule takes exactly one value, the id of an ancestor
                        // object. With any other number of values the empty conjunction from above
                        // is kept.
                        if (expr.Values.Count == 1)
                        {
                            // Convert.ToInt32 throws a FormatException on non-numeric text, which
                            // ends the whole rule build.
                            var objectId = Convert.ToInt32(expr.Values[0]);
                            var path = Session.Get<Objects>(objectId);
                            if (objectId <= 0)
                            {
                                // A zero or negative id makes this leaf return null instead of a
                                // criterion.
                                return null;
                            }
                            else
                            {
                                if (path == null)
                                {
                                    // When no object has the given id, Abspath is compared for
                                    // equality with a fixed literal instead of being matched
                                    // against a pattern.
                                    localCriterion = Restrictions.Eq("obj.Abspath", "CanNeverMatch");

                                }
                                else
                                {
                                    // Descendants are matched by their stored path prefix.
                                    // Example: object 42 with Abspath "1.7." gives the pattern
                                    // "1.7.42.%", which matches every object whose Abspath starts
                                    // with "1.7.42.". The object itself has Abspath "1.7." and so
                                    // does not match.
                                    string sqlPattern = $"{path.Abspath}{path.Objectid}.%";
                                    switch (expr.Operator)
                                    {
                                        case "=":
                                            // "=" keeps the subtree, and every other operator
                                            // keeps everything outside it.
                                            localCriterion = Restrictions.InsensitiveLike("obj.Abspath", sqlPattern);
                                            break;
                                        default:
                                            localCriterion = Restrictions.Not(Restrictions.InsensitiveLike("obj.Abspath", sqlPattern));
                                            break;
                                    }
                                }
                            }
                        }

                        break;
                    case dvStandardField.Object_Extmetadata:
                        localCriterion = GetCriterionForInternalField_String("obj.Extmetadata", expr.Operator, expr.Values);
                        break;
                    case dvStandardField.Object_Approvalstatuscode:
                        localCriterion = GetCriterionForInternalField_Int("obj.Approvalstatuscode", expr.Operator, expr.Values);
                        break;

                    // these functions are not supported in backend (are no real constraint rules) 
                    default:
                        // ignore this value
                        break;
                }
            }
            else
            {
                // Object Attributes
                if (usedObjectAttributes != null && usedObjectAttributes.Count > 0)
                {
                    // Each attribute definition with a matching Fieldname adds its own join.
                    // localCriterion is overwritten on each pass, so the value returned comes from
                    // the last definition that hit a handled table.
                    foreach (Objecttypedefinition oa in usedObjectAttributes)
                    {
                        // Table names may be schema-qualified. The text is lowercased and the part
                        // after the last dot is used, so "dbo.ExtendedStringAttributes" becomes
                        // "extendedstringattributes", which the switch below compares against.
                        var tableName = oa.Fieldtype.Table.ToLower();
                        var tableNameSplitted = tableName.Split('.');
                        var tableNameLastPart = tableNameSplitted[tableNameSplitted.Length - 1];

                        // The alias joins "ext", the character at index 8 of the table name in
                        // upper case, the definition id and five random characters. Index 8 is the
                        // first character after "extended", so "extendedstringattributes" gives
                        // "S" and an alias such as "extS_15_" plus the random suffix. The suffix
                        // keeps aliases distinct when the same definition appears in several
                        // leaves of one criteria.
                        var dbObjectTypeDefinitionAlias = $"ext{tableNameLastPart.Substring(8, 1).ToUpper()}_{oa.Objecttypedefinitionid}_{CryptoHelper.RandomString(5, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789")}";

                        switch (tableNameLastPart)
                        {
                            case "extendedboolattributes":
                                // A left outer join limited to this definition and this object
                                // keeps objects that have no value row; for them the joined Value
                                // is null. This is why the helpers pair "not equal" and "false"
                                // with an IS NULL test.
                                resultCriteria = resultCriteria.CreateAlias("ExBA", dbObjectTypeDefinitionAlias, JoinType.LeftOuterJoin, 
                                    Restrictions.Conjunction()
                                        .Add(Restrictions.Eq($"{dbObjectTypeDefinitionAlias}.Objecttypedefinition.Objecttypedefinitionid", oa.Objecttypedefinitionid))
                                        .Add(Restrictions.EqProperty($"{dbObjectTypeDefinitionAlias}.Object.Objectid", "obj.Objectid")));

                                // The restriction applies to the joined row's Value, not to a
                                // column of Objects.
                                localCriterion = GetCriterionForInternalField_Boolean($"{dbObjectTypeDefinitionAlias}.Value", expr.Operator, expr.Values);
                                break;

                            case "extendedcurrencyattributes":
                                resultCriteria = resultCriteria.CreateAlias("ExCA", dbObjectTypeDefinitionAlias, JoinType.LeftOuterJoin,
                                    Restrictions.Conjunction()
                                        .Add(Restrictions.Eq($"{dbObjectTypeDefinitionAlias}.Objecttypedefinition.Objecttypedefinitionid", oa.Objecttypedefinitionid))
                                        .Add(Restrictions.EqProperty($"{dbObjectTypeDefinitionAlias}.Object.Objectid", "obj.Objectid")));

                                // Currency values go through the currency helper, which adjusts
                                // the decimal separator and parses doubles.
                                localCriterion = GetCriterionForInternalField_Currency($"{dbObjectTypeDefinitionAlias}.Value", expr.Operator, expr.Values);
                                break;

                            case "extendeddatetimeattributes":
                                resultCriteria = resultCriteria.CreateAlias("ExDA", dbObjectTypeDefinitionAlias, JoinType.LeftOuterJoin,
                                    Restrictions.Conjunction()
                                        .Add(Restrictions.Eq($"{dbObjectTypeDefinitionAlias}.Objecttypedefinition.Objecttypedefinitionid", oa.Objecttypedefinitionid))
                                        .Add(Restrictions.EqProperty($"{dbObjectTypeDefinitionAlias}.Object.Objectid", "obj.Objectid")));

                                // Date attributes get the same whole-day handling at midnight as
                                // the built-in date fields.
                                localCriterion = GetCriterionForInternalField_DateTime($"{dbObjectTypeDefinitionAlias}.Value", expr.Operator, expr.Values);
                                break;

                            case "extendednumericattributes":
                                resultCriteria = resultCriteria.CreateAlias("ExNA", dbObjectTypeDefinitionAlias, JoinType.LeftOuterJoin,
                                    Restrictions.Conjunction()
                                        .Add(Restrictions.Eq($"{dbObjectTypeDefinitionAlias}.Objecttypedefinition.Objecttypedefinitionid", oa.Objecttypedefinitionid))
                                        .Add(Restrictions.EqProperty($"{dbObjectTypeDefinitionAlias}.Object.Objectid", "obj.Objectid")));

                                // Numeric attributes use the integer helper, so every value must
                                // parse with int.Parse; text such as "1.5" throws a
                                // FormatException.
                                localCriterion = GetCriterionForInternalField_Int($"{dbObjectTypeDefinitionAlias}.Value", expr.Operator, expr.Values);
                                break;

                            case "extendedstringattributes":
                                resultCriteria = resultCriteria.CreateAlias("ExSA", dbObjectTypeDefinitionAlias, JoinType.LeftOuterJoin,
                                    Restrictions.Conjunction()
                                        .Add(Restrictions.Eq($"{dbObjectTypeDefinitionAlias}.Objecttypedefinition.Objecttypedefinitionid", oa.Objecttypedefinitionid))
                                        .Add(Restrictions.EqProperty($"{dbObjectTypeDefinitionAlias}.Object.Objectid", "obj.Objectid")));

                                // String attributes get the wildcard and quote handling of the
                                // string helper.
                                localCriterion = GetCriterionForInternalField_String($"{dbObjectTypeDefinitionAlias}.Value", expr.Operator, expr.Values);
                                break;

                            case "extendedtextattributes":
                                // text attributes are not searchable here
                                break;
                        }
                    }
                }
            }
            // For a text attribute, no join is added and no restriction from it is kept.
            return localCriterion;
        }

        /// <summary>
        /// Builds a string restriction. An empty value list tests for presence, one value uses LIKE
        /// or an ordering comparison, and two or more values use IN or NOT IN.
        /// </summary>
        private ICriterion GetCriterionForInternalField_String(string propertyName, string constrOperator, List<string> values)
        {
            ICriterion localCriterion = null;
            if (values == null || values.Count == 0)
            {
                // With no values, "=" matches null or zero-length text. Every other operator
                // requires a length greater than 0, which SQL also does not satisfy for null.
                switch (constrOperator)
                {
                    case "=":
                        localCriterion = Restrictions.Disjunction()
                                         .Add(Restrictions
                                         .Eq(Projections.SqlFunction("length", NHibernateUtil.Int32, Projections.Property(propertyName)), 0))
                                         .Add(Restrictions.IsNull(propertyName));
                        break;
                    default:
                        localCriterion = Restrictions.Gt(Projections.SqlFunction("length", NHibernateUtil.Int32, Projections.Property(propertyName)), 0);
                        break;
                }
            }
            else if (values.Count == 1)
            {
                // only one value
                // check if value is enclosed with ""
                var valString = values[0];
                // valEnd holds the extra "%" that "=" and "!=" append to unquoted values.
                var valEnd = "";
                // A value in double quotes is used without its quotes, with no wildcards added;
                // otherwise "*" becomes "%", backslashes are doubled, and "%" is appended.
                var isQuoted = valString.StartsWith("\"") && valString.EndsWith("\"");
                // Trim removes every leading and trailing double quote, not only one pair.
                if (isQuoted) valString = valString.Trim('"');
                // compareString keeps the value before any wildcard conversion; the ordering
                // operators use it.
                var compareString = valString;

                // add additional criterion to search with wildcard
                if (!isQuoted)
                {
                    // replace wildcard and escape backslash
                    valString = valString.Replace("*", "%").Replace("\\", "\\\\") + "%";
                }

                switch (constrOperator)
                {
                    case "=":
                        if (!isQuoted) valEnd = "%";
                        // The match ignores case. A quoted value such as "\"Smith\"" matches
                        // "smith" or "SMITH" but not "Smithson".
                        localCriterion = Restrictions.InsensitiveLike(propertyName, valString + valEnd);
                        break;
                    case "!=":
                    case "<>":
                        if (!isQuoted) valEnd = "%";
                        // Rows with null are added explicitly, because NOT LIKE on null is not
                        // true in SQL. Without this, objects lacking the value would be dropped.
                        localCriterion = Restrictions.Disjunction()
                                         .Add(Restrictions.Not(Restrictions.InsensitiveLike(propertyName, valString + valEnd)))
                                         .Add(Restrictions.IsNull(propertyName));
                        break;
                    case "<=":
                        // The ordering operators compare the raw value case-insensitively, with no
                        // wildcards. An operator not listed here leaves the result null.
                        localCriterion = Restrictions.Le(propertyName, compareString).IgnoreCase();
                        break;
                    case "<":
                        localCriterion = Restrictions.Lt(propertyName, compareString).IgnoreCase();
                        break;
                    case ">":
                        localCriterion = Restrictions.Gt(propertyName, compareString).IgnoreCase();
                        break;
                    case ">=":
                        localCriterion = Restrictions.Ge(propertyName, compareString).IgnoreCase();
                        break;
                }
            }
            else
            {
                switch (constrOperator)
                {
                    case "=":
                        // With several values there is no quote stripping and no wildcard
                        // handling, only exact IN matching. Any operator other than "=" becomes
                        // NOT IN, so "<" with two values acts as "not one of".
                        localCriterion = Restrictions.In(propertyName, values);
                        break;
                    default:
                        localCriterion = Restrictions.Not(Restrictions.In(propertyName, values));
                        break;
                }
            }

            return localCriterion;
        }

        private ICriterion GetCriterionForInternalField_Int(string propertyName, string constrOperator, List<string> values)
        {
            ICriterion localCriterion = null;
            // With no values, "=" means IS NULL and every other operator means IS NOT NULL.
            if (values == null || values.Count == 0)
            {
                switch (constrOperator)
                {
                    case "=":
                        localCriterion = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        localCriterion = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else
            {
                // Remove '"' from values (if any)
                List<int> intValues = values.ConvertAll(s => int.Parse(s.Trim('"')));

                // Each value has its surrounding quotes stripped and goes through int.Parse, which
                // throws on text that is not an integer. Example: ["\"5\"", "7"] becomes [5, 7],
                // and "=" yields IN (5, 7).
                if (intValues.Count == 1)
                {
                    // only one value
                    var intVal = intValues[0];

                    switch (constrOperator)
                    {
                        case "=":
                            localCriterion = Restrictions.Eq(propertyName, intVal);
                            break;
                        case "!=":
                        case "<>":
                            // Null rows are included explicitly, because in SQL "value <> 5" is
                            // not true when the value is null.
                            localCriterion = Restrictions.Disjunction()
                                             .Add(Restrictions.Not(Restrictions.Eq(propertyName, intVal)))
                                             .Add(Restrictions.IsNull(propertyName));
                            break;
                        case "<=":
                            localCriterion = Restrictions.Le(propertyName, intVal);
                            break;
                        case "<":
                            localCriterion = Restrictions.Lt(propertyName, intVal);
                            break;
                        case ">":
                            localCriterion = Restrictions.Gt(propertyName, intVal);
                            break;
                        case ">=":
                            localCriterion = Restrictions.Ge(propertyName, intVal);
                            break;
                    }
                }
                else
                {
                    switch (constrOperator)
                    {
                        case "=":
                            // Operators other than "=" with several values all become NOT IN.
                            localCriterion = Restrictions.In(propertyName, intValues);
                            break;
                        default:
                            localCriterion = Restrictions.Not(Restrictions.In(propertyName, intValues));
                            break;
                    }
                }
            }

            return localCriterion;
        }

        private ICriterion GetCriterionForInternalField_DateTime(string propertyName, string constrOperator, List<string> values)
        {
            ICriterion localCriterion = null;
            if (values == null || values.Count == 0)
            {
                // With no values, "=" means IS NULL and every other operator means IS NOT NULL.
                switch (constrOperator)
                {
                    case "=":
                        localCriterion = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        localCriterion = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else if (values.Count == 1 && string.IsNullOrEmpty(values[0]))
            {
                // A single empty string is treated the same as no value at all.
                switch (constrOperator)
                {
                    case "=":
                        localCriterion = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        localCriterion = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else if (values.Count == 1)
            {
                // Convert.ToDateTime parses with the current culture after the quotes are
                // stripped. Text it cannot parse throws.
                DateTime dtVal = Convert.ToDateTime(values[0].Trim('"'));

                switch (constrOperator)
                {
                    case "=":
                        // A value at midnight stands for the whole day. For a day D, the range
                        // covers D 00:00 up to but not including D+1 00:00. A value with a
                        // time of day is compared exactly.
                        if (dtVal.Hour == 0 && dtVal.Minute == 0 && dtVal.Second == 0)
                        {
                            localCriterion = Restrictions.Conjunction()
                                             .Add(Restrictions.Ge(propertyName, dtVal))
                                             .Add(Restrictions.Lt(propertyName, dtVal.AddDays(1)));
                        }
                        else
                        {
                            localCriterion = Restrictions.Eq(propertyName, dtVal);
                        }
                        break;

                    case "!=":
                    case "<>":
                        // Unlike "=", the not-equal test does not widen midnight to a whole day:
                        // "<> D 00:00" still matches times later on day D.
                        localCriterion = Restrictions.Disjunction()
                                         .Add(Restrictions.Not(Restrictions.Eq(propertyName, dtVal)))
                                         .Add(Restrictions.IsNull(propertyName));
                        break;

                    case "<=":
                        // for DateTime nur bei 00:00:00.000 abschneiden. Bei expliziter Angabe der Uhrzeit, die Uhrzeit berücksichtigen
                        if (dtVal.Hour == 0 && dtVal.Minute == 0 && dtVal.Second == 0)
                        {
                            // Example: day D at 00:00 becomes D 23:59:59.999, so "<= D" includes
                            // all of day D. A value with a time of day is used exactly.
                            dtVal = (dtVal.Date.AddDays(1)).AddMilliseconds(-1);
                        }
                        localCriterion = Restrictions.Le(propertyName, dtVal);
                        break;

                    case "<":
                        // No adjustment is made, so "< D" at midnight means strictly before day D
                        // starts.
                        localCriterion = Restrictions.Lt(propertyName, dtVal);
                        break;

                    case ">":
                        // for DateTime nur bei 00:00:00.000 abschneiden. Bei expliziter Angabe der Uhrzeit, die Uhrzeit berücksichtigen
                        if (dtVal.Hour == 0 && dtVal.Minute == 0 && dtVal.Second == 0)
                        {
                            // Example: "> D" at midnight becomes ">= D+1 00:00", which leaves out
                            // the whole of day D instead of only its first instant.
                            localCriterion = Restrictions.Ge(propertyName, dtVal.Date.AddDays(1));
                        }
                        else
                            localCriterion = Restrictions.Gt(propertyName, dtVal);
                        break;

                    case ">=":
                        // A midnight value already starts the day, so ">= D" includes all of day D
                        // without adjustment.
                        localCriterion = Restrictions.Ge(propertyName, dtVal);
                        break;
                }
            }
            else
            {
                // multiple values
                List<DateTime> dtValues = values.ConvertAll(s => DateTime.Parse(s.Trim('"')));

                // Several dates are parsed with DateTime.Parse and compared exactly, so a midnight
                // value here matches only that instant, not the whole day.
                switch (constrOperator)
                {
                    case "=":
                        localCriterion = Restrictions.In(propertyName, dtValues);
                        break;
                    default:
                        localCriterion = Restrictions.Not(Restrictions.In(propertyName, dtValues));
                        break;
                }
            }

            return localCriterion;
        }

        private ICriterion GetCriterionForInternalField_Boolean(string propertyName, string constrOperator, List<string> values)
        {
            ICriterion localCriterion = null;
            if (values == null || values.Count == 0)
            {
                // With no values, "=" means IS NULL only. This differs from a single "false"
                // value, which also accepts stored false.
                switch (constrOperator)
                {
                    case "=":
                        localCriterion = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        localCriterion = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else if (values.Count == 1)
            {
                // Quotes are stripped before conversion, so "\"true\"" and "1" both read as true.
                bool b = GetBoolValue(values[0].Trim('"'));
                switch (constrOperator)
                {
                    case "=":
                        // this case is a little tricky: not set boolean values in the database are treated as false
                        if (b)
                            localCriterion = Restrictions.Eq(propertyName, true);
                        else
                            localCriterion = Restrictions.Disjunction()
                                .Add(Restrictions.Eq(propertyName, false))
                                .Add(Restrictions.IsNull(propertyName)); break;
                    case "!=":
                    case "<>":
                    case "<=":
                    case "<":
                    case ">":
                    case ">=":
                        // Every comparison operator is treated as negation. Example: "<> true" and
                        // "> true" match stored false or null, and "<> false" matches only true.
                        // An operator not listed leaves the result null.
                        if (b)
                            localCriterion = Restrictions.Disjunction()
                                .Add(Restrictions.Eq(propertyName, false))
                                .Add(Restrictions.IsNull(propertyName));
                        else
                            localCriterion = Restrictions.Eq(propertyName, true);
                        break;
                }
            }
            else
            {
                // A list of two or more values has no boolean meaning here, so it aborts the rule
                // build.
                throw new ApplicationException($"Cannot search multiple values on boolean field. Tried to search property: {propertyName}");
            }

            return localCriterion;
        }

        private ICriterion GetCriterionForInternalField_Currency(string propertyName, string constrOperator, List<string> values)
        {
            ICriterion localCriterion = null;
            // With no values, "=" means IS NULL and every other operator means IS NOT NULL.
            if (values == null || values.Count == 0)
            {
                switch (constrOperator)
                {
                    case "=":
                        localCriterion = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        localCriterion = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else
            {
                // Remove '"' from values (if any)
                // Convert any '.' to ',' ... because parsing would not work on dbl (. = thousand delimiter)

                for (int i = 0; i < values.Count; i++)
                {
                    // The dot check runs before the quotes are stripped, so a quoted "\"12.50\""
                    // is also rewritten to use a comma.
                    var v = values[i];

                    // Under a culture that uses a comma as the decimal separator, a value with
                    // exactly one dot has it replaced by a comma, so "12.50" becomes "12,50" and
                    // parses as 12.5. A value with two or more dots is left unchanged. The
                    // replacement writes back into the caller's list.
                    if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," && (v.Length - v.Replace(".", "").Length) == 1)
                    {
                        values[i] = v.Replace(".", ",");
                    }
                }

                // double.Parse uses the current culture, so after the rewrite above "12,50" parses
                // as 12.5. Text that is not a number throws a FormatException.
                List<double> doubleValues = values.ConvertAll(s => double.Parse(s.Trim('"')));

                if (doubleValues.Count == 1)
                {
                    // only one value
                    var dblVal = doubleValues[0];

                    switch (constrOperator)
                    {
                        case "=":
                            // Equality on doubles is exact, so the stored value must match the
                            // parsed number precisely.
                            localCriterion = Restrictions.Eq(propertyName, dblVal);
                            break;
                        case "!=":
                        case "<>":
                            // Null rows are included explicitly, because in SQL a not-equal test
                            // is not true when the value is null.
                            localCriterion = Restrictions.Disjunction()
                                             .Add(Restrictions.Not(Restrictions.Eq(propertyName, dblVal)))
                                             .Add(Restrictions.IsNull(propertyName));
                            break;
                        case "<=":
                            localCriterion = Restrictions.Le(propertyName, dblVal);
                            break;
                        case "<":
                            localCriterion = Restrictions.Lt(propertyName, dblVal);
                            break;
                        case ">":
                            localCriterion = Restrictions.Gt(propertyName, dblVal);
                            break;
                        case ">=":
                            localCriterion = Restrictions.Ge(propertyName, dblVal);
                            break;
                    }
                }
                else
                {
                    switch (constrOperator)
                    {
                        case "=":
                            // Several amounts use IN with no rounding; any operator other than "="
                            // becomes NOT IN.
                            localCriterion = Restrictions.In(propertyName, doubleValues);
                            break;
                        default:
                            localCriterion = Restrictions.Not(Restrictions.In(propertyName, doubleValues));
                            break;
                    }
                }
            }

            return localCriterion;
        }

        /// <summary>
        /// Null or empty text gives false, and "true" or "false" in any case map directly. Any
        /// other text must be an integer: non-zero gives true, so "2" is true and "0" is false.
        /// Convert.ToInt32 throws a FormatException on text such as "yes".
        /// </summary>
        private bool GetBoolValue(string boolValue)
        {
            if (string.IsNullOrEmpty(boolValue))
                return false;
            else if (boolValue.Equals("true", StringComparison.CurrentCultureIgnoreCase))
                return true;
            else if (boolValue.Equals("false", StringComparison.CurrentCultureIgnoreCase))
                return false;
            else
            {
                return Convert.ToBoolean(Convert.ToInt32(boolValue));
            }
        }
    }
}
