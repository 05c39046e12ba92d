/*
 * Turns a stored constraint, a Constr with its ordered Constritems, into an NHibernate
 * DetachedCriteria over Objects under the alias obj. GetConstraintRules splits the items into
 * groups, gets one criterion per item from GetLocalCriterionForConstrItem, ANDs the items within a
 * group and ORs the groups. GetLocalCriterionForConstrItem normalizes the item's value and splits
 * it into alternatives. It sends each alternative either to a fixed obj column (negative field
 * numbers) or to a left-joined extended-attribute row (zero or positive field numbers), through
 * the typed GetCriterionForInternalField_* builders. Those builders parse text with the
 * GetValueForField_* helpers, which map any value containing #USER. to a fixed default. One
 * criteria instance is passed through all calls, so the joins added for dynamic fields build up on
 * the query being returned.
 */
using cyravik.AdminContract.Common;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using System;
using System.Collections.Generic;

namespace cyravik.Services.Constraints
{
    /// <summary>
    /// Uses Session to load parent objects and field definitions, and ActiveUserSession for
    /// localized errors and currency parsing; both come from BusinessBase, fed by either
    /// constructor.
    /// </summary>
    internal class BackendConstraintReader : BusinessBase
    {
        public BackendConstraintReader(ISession session) : base(session)
        {
        }

        public BackendConstraintReader(BusinessContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns null for a null constraint; otherwise it returns a criteria holding either the
        /// combined rule or, when no item produced any criterion, a filter on obj.Objectid equal to
        /// 0. An item with Andor 0 closes the current group and opens a new one, and any other
        /// Andor value adds the item to the current group. Example: items A(0), B(1), C(0), D(1)
        /// give groups [A,B] and [C,D], so the rule is (A and B) or (C and D). A first item with a
        /// non-zero Andor still opens the first group.
        /// </summary>
        internal DetachedCriteria GetConstraintRules(Constr constr)
        {
            if (constr == null)
                return null;

            List<List<Constritems>> listOfConstraintItemLists = new List<List<Constritems>>();
            List<Constritems> currentConstraintItemList = new List<Constritems>();
            // Items are grouped in the order the collection yields them, so that order decides
            // which items share a group.
            foreach (Constritems constritemTemp in constr.Constritems)
            {
                if (constritemTemp.Andor == 0)
                {
                    // The Count check keeps a leading Andor-0 item from pushing an empty group.
                    if (currentConstraintItemList.Count > 0)
                    {
                        listOfConstraintItemLists.Add(currentConstraintItemList);
                        currentConstraintItemList = new List<Constritems>();
                    }
                }
                currentConstraintItemList.Add(constritemTemp);
            }

            // Flushes the last open group; with no items at all the list stays empty and the
            // fallback below applies.
            if(currentConstraintItemList.Count > 0)
                listOfConstraintItemLists.Add(currentConstraintItemList);

            // Every property path in the helper methods starts with obj, and dynamic-field joins
            // compare against obj.Objectid, so renaming this alias means renaming all of them.
            DetachedCriteria currentCriteria = DetachedCriteria.For<Objects>("obj");
            Disjunction allConstraintListsOr = Restrictions.Disjunction();

            foreach (List<Constritems> constritemList in listOfConstraintItemLists)
            {
                // Items within one group are ANDed; an item that returns null simply drops out of
                // its group.
                Conjunction constraintListAnd = Restrictions.Conjunction();

                foreach (Constritems constritemTemp in constritemList)
                {
                    // The same criteria instance goes to every item so that dynamic-field aliases
                    // land on the query built here; those joins stay on it even when the item
                    // returns no criterion.
                    ICriterion constraintItemCriterion = GetLocalCriterionForConstrItem(currentCriteria, constr.Objecttype, constritemTemp);
                    if (constraintItemCriterion != null)
                        constraintListAnd.Add(constraintItemCriterion);
                }

                if (constraintListAnd.ToString() != "()")  // There can be an empty conjunction if only joins are in the item list
                    allConstraintListsOr.Add(constraintListAnd);
            }


            // An empty disjunction also prints as (), which happens when every group came out
            // empty.
            if (allConstraintListsOr.ToString() != "()")
            {
                currentCriteria.Add(allConstraintListsOr);
            }
            else
            {
                // Without this branch the criteria would have no restriction at all; instead a
                // constraint that yields no usable condition is reduced to obj.Objectid = 0.
                currentCriteria.Add(Restrictions.Eq("obj.Objectid", 0));
            }

            return currentCriteria;
        }

        /// <summary>
        /// Builds the condition for one item: rewrites a bare * value, strips surrounding quotes,
        /// splits the value on semicolons, builds one criterion per part and ORs them. Returns null
        /// when no part yields a criterion, the single criterion when exactly one does, and a
        /// disjunction otherwise. For dynamic fields each part also adds a left join to
        /// resultCriteria.
        /// </summary>
        private ICriterion GetLocalCriterionForConstrItem(DetachedCriteria resultCriteria, int objectTypeId, Constritems constritem)
        {
            int field = constritem.Field;
            string constrOperator = constritem.Operator;
            string constrItemValue = constritem.Value;

            // A value of exactly * becomes a test of the object id against 0, whatever field the
            // item named: =, >= and > turn into Objectid > 0, while <>, !=, <= and < turn into
            // Objectid < 0. Any other operator keeps field, operator and the * value unchanged.
            if(constrItemValue == "*")
            {
                switch(constrOperator)
                {
                    case "=":
                    case ">=":
                    case ">":
                        field = (int)dvStandardField.Object_ID;
                        constrOperator = ">";
                        constrItemValue = "0";
                        break;
                    case "<>":
                    case "!=":
                    case "<=":
                    case "<":
                        field = (int)dvStandardField.Object_ID;
                        constrOperator = "<";
                        constrItemValue = "0";
                        break;
                    default:
                        break;
                }
            }

            // A null value is handled as empty, which later selects the IS NULL or not-null style
            // branches of the typed builders.
            string currentConstraintItemValue = constrItemValue ?? string.Empty;
            

            // jokerValue is appended to string patterns, so an unquoted value matches as a prefix;
            // for example abc becomes the pattern abc%.
            string jokerValue = "%";
            if(!string.IsNullOrEmpty(currentConstraintItemValue))
            {
                // A value wrapped in double quotes is matched exactly, with no trailing % and no
                // splitting on semicolons. Trim removes every leading and trailing quote, so a
                // value made of a single quote character ends up empty and takes the empty-value
                // branches.
                if (currentConstraintItemValue.StartsWith("\"") && currentConstraintItemValue.EndsWith("\""))
                {
                    jokerValue = string.Empty;
                    currentConstraintItemValue = currentConstraintItemValue.Trim('"');
                }
            }

            List<ICriterion> result = new List<ICriterion>();
            // Unquoted values are alternatives separated by semicolons: a;b yields two criteria
            // that are ORed at the end. An empty value still yields one empty part, so the
            // empty-value branches run once.
            string[] values = currentConstraintItemValue.Split(';');

            // A quoted value stays whole, so a semicolon inside quotes is part of the searched
            // text.
            if (string.IsNullOrEmpty(jokerValue))
            {
                values = new string[] { currentConstraintItemValue };
            }

            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i];
                ICriterion whereClause = null;

                // Negative field numbers name fixed columns of the object row through
                // dvStandardField; zero and positive numbers are ids of user-defined field
                // definitions.
                if (field < 0)
                {
                    #region static fields
                    dvStandardField standardField = (dvStandardField)field;

                    // Each case calls the typed builder that matches the column; only the string
                    // builder receives jokerValue, so prefix matching applies to text columns
                    // alone. AdditionaloptionValue and any field number without a case leave
                    // whereClause null.
                    switch (standardField)
                    {
                        case dvStandardField.Object_ID:
                            whereClause = GetCriterionForInternalField_Int("obj.Objectid", constrOperator, value);
                            break;
                        case dvStandardField.Object_Name:
                            whereClause = GetCriterionForInternalField_String("obj.Name", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Description:
                            whereClause = GetCriterionForInternalField_String("obj.Description", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_DateCreated:
                            whereClause = GetCriterionForInternalField_DateTime("obj.Datecreated", constrOperator, value);
                            break;
                        case dvStandardField.Object_UserCreated:
                            whereClause = GetCriterionForInternalField_Int("obj.Usercreated", constrOperator, value);
                            break;
                        case dvStandardField.Object_DateEdited:
                            whereClause = GetCriterionForInternalField_DateTime("obj.Dateedited", constrOperator, value);
                            break;
                        case dvStandardField.Object_UserEdited:
                            whereClause = GetCriterionForInternalField_Int("obj.Useredited", constrOperator, value);
                            break;
                        case dvStandardField.Object_DeleteFlag:
                            whereClause = GetCriterionForInternalField_Int("obj.Deleteflag", constrOperator, value);
                            break;
                        case dvStandardField.Object_Status:
                            whereClause = GetCriterionForInternalField_Int("obj.Status", constrOperator, value);
                            break;
                        case dvStandardField.Object_CheckOutUser:
                            whereClause = GetCriterionForInternalField_Int("obj.Checkoutuser", constrOperator, value);
                            break;
                        case dvStandardField.Object_CheckOutLocation:
                            whereClause = GetCriterionForInternalField_String("obj.Checkoutlocation", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Barcode:
                            whereClause = GetCriterionForInternalField_String("obj.Barcode", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Documenttype:
                            whereClause = GetCriterionForInternalField_String("obj.Documenttype", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Documentdate:
                            whereClause = GetCriterionForInternalField_DateTime("obj.Documentdate", constrOperator, value);
                            break;
                        case dvStandardField.Object_Voucherdate:
                            whereClause = GetCriterionForInternalField_DateTime("obj.Voucherdate", constrOperator, value);
                            break;
                        case dvStandardField.Object_Vouchertype:
                            whereClause = GetCriterionForInternalField_String("obj.Vouchertype", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Vouchernumber:
                            whereClause = GetCriterionForInternalField_String("obj.Vouchernumber", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Externalvouchernumber:
                            whereClause = GetCriterionForInternalField_String("obj.Externalvouchernumber", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Transactionkey:
                            whereClause = GetCriterionForInternalField_String("obj.Transactionkey", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Transactiontype:
                            whereClause = GetCriterionForInternalField_String("obj.Transactiontype", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Validfrom:
                            whereClause = GetCriterionForInternalField_DateTime("obj.Validfrom", constrOperator, value);
                            break;
                        case dvStandardField.Object_Validuntil:
                            whereClause = GetCriterionForInternalField_DateTime("obj.Validuntil", constrOperator, value);
                            break;
                        case dvStandardField.Object_Mailfrom:
                            whereClause = GetCriterionForInternalField_String("obj.Mailfrom", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Mailto:
                            whereClause = GetCriterionForInternalField_String("obj.Mailto", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Mailcc:
                            whereClause = GetCriterionForInternalField_String("obj.Mailcc", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Mailbcc:
                            whereClause = GetCriterionForInternalField_String("obj.Mailbcc", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Mailsubject:
                            whereClause = GetCriterionForInternalField_String("obj.Mailsubject", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Mailmessageid:
                            whereClause = GetCriterionForInternalField_String("obj.Mailmessageid", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Mailsenddate:
                            whereClause = GetCriterionForInternalField_DateTime("obj.Mailsenddate", constrOperator, value);
                            break;
                        case dvStandardField.Object_Parentobject:
                            whereClause = GetCriterionForInternalField_Int("obj.Parentobject", constrOperator, value);
                            break;
                        case dvStandardField.Object_SubElementOf:
                            {
                                // The value is parsed as the id of the ancestor object; a value
                                // containing #USER. parses to 0.
                                int currentValue = GetValueForField_Numeric("obj.SubElementOf", value);
                                Objects parentObject = Session.Get<Objects>(currentValue);

                                // A non-positive id returns null for the whole item at once,
                                // dropping any criteria already collected from earlier semicolon
                                // parts.
                                if (currentValue <= 0)
                                {
                                    return null;
                                }
                                else if (parentObject == null)
                                {                                                                   //Parentobject falsch, deswegen wird folgende Senstenz erstmal as NICHT true gewertet
                                    whereClause = Restrictions.Eq("obj.Abspath", "CanNeverMatch");  //"obj.Abspath" == null ist einfach falscher Sql Syntax, deswegen wird ein "wird auch falsch" gewählt
                                }
                                else
                                {
                                    // Descendants are found by path prefix: the parent's Abspath
                                    // followed by its id and a dot. For example, if Abspath were
                                    // 1.5. and Objectid 12, the pattern would be 1.5.12.% .
                                    string currentValue2 = string.Format("{0}{1}.%", parentObject.Abspath, parentObject.Objectid);
                                    switch (constrOperator)
                                    {
                                        case "=":
                                            // = matches, case-insensitively, any object whose path
                                            // starts with that prefix.
                                            whereClause = Restrictions.InsensitiveLike("obj.Abspath", currentValue2);
                                            break;
                                        // Every operator other than = counts as not below the
                                        // parent; rows whose Abspath is null fail the NOT LIKE as
                                        // well, under SQL null rules.
                                        default:
                                        case "!=":
                                            whereClause = Restrictions.Not(Restrictions.InsensitiveLike("obj.Abspath", currentValue2));
                                            break;
                                    }
                                }
                            }

                            break;
                        case dvStandardField.Object_Extmetadata:
                            whereClause = GetCriterionForInternalField_String("obj.Extmetadata", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Approvalstatuscode:
                            whereClause = GetCriterionForInternalField_Int("obj.Approvalstatuscode", constrOperator, value);
                            break;
                        case dvStandardField.Object_Fileextension:
                            whereClause = GetCriterionForInternalField_String("obj.Fileextension", constrOperator, value, jokerValue);
                            break;
                        case dvStandardField.Object_Versioncount:
                            whereClause = GetCriterionForInternalField_Int("obj.Versioncount", constrOperator, value);
                            break;
                        case dvStandardField.AdditionaloptionValue:
                            break;
                        default:
                            break;
                    }
                    #endregion
                }
                else
                {
                    #region dynamic fields
                    // Zero and positive field values are loaded as Objecttypedefinition ids; a
                    // missing definition aborts the whole constraint with an exception rather than
                    // skipping the item.
                    Objecttypedefinition objecttypedefinition = Session.Get<Objecttypedefinition>(field);
                    if (objecttypedefinition == null)
                    {
                        // Without an active user session there is nothing to localize against, so
                        // a plain ApplicationException is thrown; otherwise an AccessRuleException
                        // carries the user's login name and a localized message.
                        if (ActiveUserSession == null)
                            throw new ApplicationException(string.Format("User defined field {0} not found!", field));

                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetConstraintRules", "GetConstraintRules_AccessRuleException_FieldNotFound", new object[] { field });
                        throw new AccessRuleException(ActiveUserSession.Userloginname, message);
                    }

                    // The mapped table name is lowercased and any dotted prefix removed, so
                    // Dbo.ExtendedStringAttributes gives extendedstringattributes, which the
                    // switch below matches.
                    string[] tableNameParts = objecttypedefinition.Fieldtype.Table.ToLower().Split('.');
                    string objRowName = tableNameParts[tableNameParts.Length - 1];

                    // All objectattribute2objecttypes must have uniqe alias names
                    string objAttributeName = string.Format("ext{0}_{1}_{2}", objRowName.Substring(8, 1).ToUpper(), field, CryptoHelper.RandomString(5, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"));
                    // The alias built above is ext, then the uppercased ninth character of the
                    // table name, the field id and five random characters, e.g. extS_42_k3Xa9 for
                    // string field 42. The random part keeps aliases distinct when one field
                    // appears in several items or semicolon parts. Each case joins its attribute
                    // collection, ties the joined row to this definition and to obj in the join
                    // condition, then filters on the joined Value.
                    switch (objRowName)
                    {
                        case "extendedboolattributes":
                            // A left join keeps objects that have no row for this field; their
                            // Value is null, which the empty-value = branch and the not-equal
                            // branches count as a match.
                            resultCriteria = resultCriteria.CreateAlias("ExBA", objAttributeName, JoinType.LeftOuterJoin, Restrictions.Conjunction().Add(Restrictions.Eq(objAttributeName + ".Objecttypedefinition.Objecttypedefinitionid", field)).Add(Restrictions.EqProperty(objAttributeName + ".Object.Objectid", "obj.Objectid")));
                            whereClause = GetCriterionForInternalField_Boolean(objAttributeName + ".Value", constrOperator, value);
                            break;
                        case "extendedcurrencyattributes":
                            resultCriteria = resultCriteria.CreateAlias("ExCA", objAttributeName, JoinType.LeftOuterJoin, Restrictions.Conjunction().Add(Restrictions.Eq(objAttributeName + ".Objecttypedefinition.Objecttypedefinitionid", field)).Add(Restrictions.EqProperty(objAttributeName + ".Object.Objectid", "obj.Objectid")));
                            whereClause = GetCriterionForInternalField_Currency(objAttributeName + ".Value", constrOperator, value);
                            break;
                        case "extendeddatetimeattributes":
                            resultCriteria = resultCriteria.CreateAlias("ExDA", objAttributeName, JoinType.LeftOuterJoin, Restrictions.Conjunction().Add(Restrictions.Eq(objAttributeName + ".Objecttypedefinition.Objecttypedefinitionid", field)).Add(Restrictions.EqProperty(objAttributeName + ".Object.Objectid", "obj.Objectid")));
                            whereClause = GetCriterionForInternalField_DateTime(objAttributeName + ".Value", constrOperator, value);
                            break;
                        case "extendednumericattributes":
                            resultCriteria = resultCriteria.CreateAlias("ExNA", objAttributeName, JoinType.LeftOuterJoin, Restrictions.Conjunction().Add(Restrictions.Eq(objAttributeName + ".Objecttypedefinition.Objecttypedefinitionid", field)).Add(Restrictions.EqProperty(objAttributeName + ".Object.Objectid", "obj.Objectid")));
                            // Numeric attributes are compared as 32-bit integers, so input such as
                            // 1.5 throws from Convert.ToInt32 instead of matching.
                            whereClause = GetCriterionForInternalField_Int(objAttributeName + ".Value", constrOperator, value);
                            break;
                        case "extendedstringattributes":
                            resultCriteria = resultCriteria.CreateAlias("ExSA", objAttributeName, JoinType.LeftOuterJoin, Restrictions.Conjunction().Add(Restrictions.Eq(objAttributeName + ".Objecttypedefinition.Objecttypedefinitionid", field)).Add(Restrictions.EqProperty(objAttributeName + ".Object.Objectid", "obj.Objectid")));
                            whereClause = GetCriterionForInternalField_String(objAttributeName + ".Value", constrOperator, value, jokerValue);
                            break;
                        // Text attributes and unknown tables add neither a join nor a criterion.
                        case "extendedtextattributes":
                            break;
                        default:
                            break;
                    }
                    #endregion
                }

                if (whereClause != null)
                    result.Add(whereClause);
            }

            // No criterion from any part means the item adds nothing to its group.
            if (result.Count == 0)
                return null;

            if (result.Count == 1)
                return result[0];

            // The parts are alternatives, so a;b on a string field matches a% or b%.
            Disjunction disjunction = Restrictions.Disjunction();
            foreach (ICriterion item in result)
            {
                disjunction.Add(item);
            }

            return disjunction;
        }

        /// <summary>
        /// Builds a text condition. With an empty value, = matches zero-length or null text, and
        /// every other operator, unknown ones included, matches text longer than zero. With a
        /// value, = is a case-insensitive LIKE in which * becomes % and each backslash is doubled
        /// before jokerValue is appended; for example a*b with jokerValue % becomes a%b%. Operators
        /// not listed return null.
        /// </summary>
        private ICriterion GetCriterionForInternalField_String(string propertyName, string constrOperator, string currentConstraintItemValue, string jokerValue)
        {
            ICriterion whereClause = null;
            if (string.IsNullOrEmpty(currentConstraintItemValue))
            {
                switch (constrOperator)
                {
                    case "=":
                        whereClause = Restrictions.Disjunction()
                            .Add(Restrictions.Eq(Projections.SqlFunction("length",
                           NHibernate.NHibernateUtil.Int32,
                           Projections.Property(propertyName)),
                           0))
                            .Add(Restrictions.IsNull(propertyName));
                        break;
                    default:
                        whereClause =
                            Restrictions.Gt(Projections.SqlFunction("length",
                            NHibernate.NHibernateUtil.Int32,
                            Projections.Property(propertyName)),
                            0);
                        break;
                }
            }
            else
            {
                switch (constrOperator)
                {
                    case "=":
                        // For InterBase the column is wrapped in upper() and compared with the
                        // uppercased pattern; every other engine uses InsensitiveLike.
                        switch (StaticObjects.CurrentSettings.CurrentBaseSettings.ConnectionDatabaseEngine)
                        {
                            case dvDatabaseEngine.InterBaseSql:
                                whereClause = Restrictions.Like(Projections.SqlFunction("upper",
                            NHibernate.NHibernateUtil.String,
                            Projections.Property(propertyName)),
                            currentConstraintItemValue.ToUpper().Replace("*", "%").Replace("\\", "\\\\") + jokerValue);  //Wandel * in % und \ in \\ ( _ nicht beachten )
                                break;
                            default:
                                whereClause = Restrictions.InsensitiveLike(propertyName, currentConstraintItemValue.Replace("*", "%").Replace("\\", "\\\\") + jokerValue);  //Wandel * in % und \ in \\ ( _ nicht beachten )
                                break;
                        }

                        break;
                    case "!=":
                    case "<>":
                        // Not-equal also matches null text, because NOT LIKE alone would leave out
                        // rows whose column is null; unlike =, this branch does not depend on the
                        // database engine.
                        whereClause = Restrictions.Disjunction()
                            .Add(Restrictions.Not(Restrictions.InsensitiveLike(propertyName, currentConstraintItemValue.Replace("*", "%").Replace("\\", "\\\\") + jokerValue)))
                            .Add(Restrictions.IsNull(propertyName));

                        break;
                    case "<=":
                        // Range operators compare strings with the value as given, without the
                        // wildcard conversion and the joker suffix.
                        whereClause = Restrictions.Le(propertyName, currentConstraintItemValue).IgnoreCase();
                        break;
                    case "<":
                        whereClause = Restrictions.Lt(propertyName, currentConstraintItemValue).IgnoreCase();
                        break;
                    case ">":
                        whereClause = Restrictions.Gt(propertyName, currentConstraintItemValue).IgnoreCase();
                        break;
                    case ">=":
                        whereClause = Restrictions.Ge(propertyName, currentConstraintItemValue).IgnoreCase();
                        break;
                }
            }

            return whereClause;
        }

        /// <summary>
        /// Builds an integer condition. With an empty value, = becomes IS NULL and any other
        /// operator IS NOT NULL. Otherwise the value goes through GetValueForField_Numeric, so text
        /// such as abc, or a number beyond the Int32 range, throws from Convert.ToInt32. Not-equal
        /// also matches nulls, and operators not listed return null.
        /// </summary>
        private ICriterion GetCriterionForInternalField_Int(string propertyName, string constrOperator, string currentConstraintItemValue)
        {
            ICriterion whereClause = null;
            if (string.IsNullOrEmpty(currentConstraintItemValue))
            {
                switch (constrOperator)
                {
                    case "=":
                        whereClause = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        whereClause = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else
            {
                int currentValue = GetValueForField_Numeric(propertyName, currentConstraintItemValue);

                switch (constrOperator)
                {
                    case "=":
                        whereClause = Restrictions.Eq(propertyName, currentValue);
                        break;
                    case "!=":
                    case "<>":
                        whereClause = Restrictions.Disjunction()
                            .Add(Restrictions.Not(Restrictions.Eq(propertyName, currentValue)))
                            .Add(Restrictions.IsNull(propertyName));
                        break;
                    case "<=":
                        whereClause = Restrictions.Le(propertyName, currentValue);
                        break;
                    case "<":
                        whereClause = Restrictions.Lt(propertyName, currentValue);
                        break;
                    case ">":
                        whereClause = Restrictions.Gt(propertyName, currentValue);
                        break;
                    case ">=":
                        whereClause = Restrictions.Ge(propertyName, currentValue);
                        break;
                }
            }

            return whereClause;
        }

        /// <summary>
        /// Builds a date condition in which a value whose hour, minute and second are all zero
        /// stands for a whole day. For such a day D, = covers D 00:00:00.000 through D
        /// 23:59:59.999, &lt;= moves its bound to D 23:59:59.999, and &gt; starts at the next
        /// midnight, while &lt; and &gt;= use the midnight itself. Milliseconds are not checked, so
        /// a value with only milliseconds set still counts as a whole day. A #USER. value gives
        /// DateTime.MinValue, which is a midnight and therefore takes the whole-day paths.
        /// </summary>
        private ICriterion GetCriterionForInternalField_DateTime(string propertyName, string constrOperator, string currentConstraintItemValue)
        {
            ICriterion whereClause = null;
            if (string.IsNullOrEmpty(currentConstraintItemValue))
            {
                switch (constrOperator)
                {
                    case "=":
                        whereClause = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        whereClause = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else
            {
                DateTime currentValue = GetValueForField_DateTime(propertyName, currentConstraintItemValue);

                switch (constrOperator)
                {
                    case "=":
                        if (currentValue.Hour == 0 && currentValue.Minute == 0 && currentValue.Second == 0)
                            whereClause = Restrictions.Between(propertyName, currentValue, currentValue.AddDays(1.0).AddMilliseconds(-1.0));
                        else
                            whereClause = Restrictions.Eq(propertyName, currentValue);
                        break;
                    case "!=":
                    case "<>":
                        // Unlike =, not-equal compares the exact instant, midnight values
                        // included, and it also matches nulls.
                        whereClause = Restrictions.Disjunction()
                            .Add(Restrictions.Not(Restrictions.Eq(propertyName, currentValue)))
                            .Add(Restrictions.IsNull(propertyName));
                        break;
                    case "<=":
                        if (currentValue.Hour == 0 && currentValue.Minute == 0 && currentValue.Second == 0)
                            currentValue = currentValue.Date.AddDays(1.0).AddMilliseconds(-1.0);
                        whereClause = Restrictions.Le(propertyName, currentValue);
                        break;
                    case "<":
                        whereClause = Restrictions.Lt(propertyName, currentValue);
                        break;
                    case ">":
                        if (currentValue.Hour == 0 && currentValue.Minute == 0 && currentValue.Second == 0)
                            whereClause = Restrictions.Ge(propertyName, currentValue.Date.AddDays(1.0));
                        else
                            whereClause = Restrictions.Gt(propertyName, currentValue);
                        break;
                    case ">=":
                        whereClause = Restrictions.Ge(propertyName, currentValue);
                        break;
                }
            }

            return whereClause;
        }

        /// <summary>
        /// Builds a yes/no condition in which null counts as false: = false, and any other operator
        /// with true, match false or null, while = true, and any other operator with false, match
        /// only true. Every listed operator other than =, including &lt; and &gt;=, acts as a
        /// negation.
        /// </summary>
        private ICriterion GetCriterionForInternalField_Boolean(string propertyName, string constrOperator, string currentConstraintItemValue)
        {
            ICriterion whereClause = null;
            if (string.IsNullOrEmpty(currentConstraintItemValue))
            {
                switch (constrOperator)
                {
                    case "=":
                        whereClause = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        whereClause = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else
            {
                // The trim covers split parts that kept a quote: an unquoted list such as "1";0
                // leaves "1" as its first part, and the trim turns it into 1.
                bool value = GetValueForField_Boolean(propertyName, currentConstraintItemValue.Trim('"'));

                switch (constrOperator)
                {
                    case "=":
                        if (value)
                            whereClause = Restrictions.Eq(propertyName, true);
                        else
                            whereClause = Restrictions.Disjunction()
                                .Add(Restrictions.Eq(propertyName, false))
                                .Add(Restrictions.IsNull(propertyName));
                        break;
                    case "!=":
                    case "<>":
                    case "<=":
                    case "<":
                    case ">":
                    case ">=":
                        if (value)
                            whereClause = Restrictions.Disjunction()
                                .Add(Restrictions.Eq(propertyName, false))
                                .Add(Restrictions.IsNull(propertyName));
                        else
                            whereClause = Restrictions.Eq(propertyName, true);
                        break;
                }
            }

            return whereClause;
        }

        /// <summary>
        /// Builds a condition on a double parsed by GetValueForField_Currency. Apart from the value
        /// type it follows the rules of the integer builder: IS NULL or IS NOT NULL for an empty
        /// value, and nulls included for not-equal.
        /// </summary>
        private ICriterion GetCriterionForInternalField_Currency(string propertyName, string constrOperator, string currentConstraintItemValue)
        {
            ICriterion whereClause = null;
            if (string.IsNullOrEmpty(currentConstraintItemValue))
            {
                switch (constrOperator)
                {
                    case "=":
                        whereClause = Restrictions.IsNull(propertyName);
                        break;
                    default:
                        whereClause = Restrictions.IsNotNull(propertyName);
                        break;
                }
            }
            else
            {
                double value = GetValueForField_Currency(propertyName, currentConstraintItemValue);

                switch (constrOperator)
                {
                    case "=":
                        whereClause = Restrictions.Eq(propertyName, value);
                        break;
                    case "!=":
                    case "<>":
                        whereClause = Restrictions.Disjunction()
                            .Add(Restrictions.Not(Restrictions.Eq(propertyName, value)))
                            .Add(Restrictions.IsNull(propertyName));
                        break;
                    case "<=":
                        whereClause = Restrictions.Le(propertyName, value);
                        break;
                    case "<":
                        whereClause = Restrictions.Lt(propertyName, value);
                        break;
                    case ">":
                        whereClause = Restrictions.Gt(propertyName, value);
                        break;
                    case ">=":
                        whereClause = Restrictions.Ge(propertyName, value);
                        break;
                }
            }

            return whereClause;
        }

        /// <summary>
        /// Parses a yes/no value: true and false in any letter case, otherwise an integer where 0
        /// is false and any other number true, so 2 gives true; other text throws from
        /// Convert.ToInt32. The #USER. test runs first, so a value containing it anywhere returns
        /// false before any parsing.
        /// </summary>
        private bool GetValueForField_Boolean(string propertyName, string currentConstraintItemValue)
        {
            if (string.IsNullOrEmpty(currentConstraintItemValue))
                throw new NullReferenceException("No value for " + propertyName + " specified!");

            if (currentConstraintItemValue.IndexOf("#USER.", StringComparison.CurrentCultureIgnoreCase) >= 0)
                return false;

            if (currentConstraintItemValue.Equals("true", StringComparison.CurrentCultureIgnoreCase))
                return true;

            if (currentConstraintItemValue.Equals("false", StringComparison.CurrentCultureIgnoreCase))
                return false;

            return Convert.ToBoolean(Convert.ToInt32(currentConstraintItemValue));
        }

        private double GetValueForField_Currency(string propertyName, string currentConstraintItemValue)
        {
            if (string.IsNullOrEmpty(currentConstraintItemValue))
                throw new NullReferenceException("No value for " + propertyName + " specified!");

            if (currentConstraintItemValue.IndexOf("#USER.", StringComparison.CurrentCultureIgnoreCase) >= 0)
                return 0;

            return clsHelper.ToDoubleDv(currentConstraintItemValue, ActiveUserSession, null);
        }

        /// <summary>
        /// Returns DateTime.MinValue for #USER. values; other text is read by Convert.ToDateTime,
        /// which follows the current culture's date format.
        /// </summary>
        private DateTime GetValueForField_DateTime(string propertyName, string currentConstraintItemValue)
        {
            if (string.IsNullOrEmpty(currentConstraintItemValue))
                throw new NullReferenceException("No value for " + propertyName + " specified!");

            if (currentConstraintItemValue.IndexOf("#USER.", StringComparison.CurrentCultureIgnoreCase) >= 0)
                return DateTime.MinValue;

            return Convert.ToDateTime(currentConstraintItemValue);
        }

        /// <summary>
        /// Used by the integer builder and by the sub-element lookup; because #USER. values return
        /// 0, a sub-element item with such a value yields no criterion at all.
        /// </summary>
        private int GetValueForField_Numeric(string propertyName, string currentConstraintItemValue)
        {
            if (string.IsNullOrEmpty(currentConstraintItemValue))
                throw new NullReferenceException("No value for " + propertyName + " specified!");

            if (currentConstraintItemValue.IndexOf("#USER.", StringComparison.CurrentCultureIgnoreCase) >= 0)
                return 0;

            return Convert.ToInt32(currentConstraintItemValue);
        }
    }
}
