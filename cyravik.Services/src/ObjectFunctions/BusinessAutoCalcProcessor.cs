/*
 * Turns an auto-calculation expression into a typed field value for one object. AutoCalcFieldValue
 * replaces each regex match in the expression with the result of evaluating that match's first
 * group through ConditionEvaluator and the facade built over this processor. It then converts the
 * combined text according to the field's attribute table. Me, Next and Top read field values from
 * the current object and from its parent chain. Each object's property list is loaded once and
 * kept in a list that all three share for the life of the processor. Evaluation failures are
 * logged and end in an empty string, null or false rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using cyravik.Services.Common;
using NHibernate.Linq;
using cyravik.Services.Helper.ConditionHelper;
using Log = cyravik.Services.LogWrapper<cyravik.Services.ObjectFunctions.BusinessAutoCalcProcessor>;
using cyravik.Services.Helper;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Browsing;
using cyravik.Data.Dal;


namespace cyravik.Services.ObjectFunctions
{
    /// <summary>
    /// Bound to one object at construction; the lookup cache it fills is only ever appended to
    /// here, so values read once stay as loaded for this instance.
    /// </summary>
    internal class BusinessAutoCalcProcessor : BusinessBase
    {
        /// <summary>
        /// Created in the constructor with this processor passed in, and used for every expression
        /// evaluated by AutoCalcFieldValue and EvaluateBooleanExpression.
        /// </summary>
        private AutoCalcExpressionEvaluationFacade _autoCalcExpressionEvaluatorFacade = null;
        /// <summary>
        /// The object whose field is being calculated; Me reads its own properties, while Next and
        /// Top start their search at its Parentobject.
        /// </summary>
        private Objects _o = null;

        /// <summary>
        /// Pairs a loaded object with its property list, so repeated lookups of the same object id
        /// skip reloading it.
        /// </summary>
        internal class AutoCalcValueLookupElement
        {
            internal Objects DvObject { get; set; }
            internal IList<dvObjectProperty> PropertyList { get; set; }
        }

        /// <summary>
        /// Cache searched linearly by object id; InitializeLookupList creates it on first use, and
        /// Me, Next and Top append to it in the order objects are first loaded.
        /// </summary>
        List<AutoCalcValueLookupElement> _objValueLookupList = null;

        internal BusinessAutoCalcProcessor(BusinessContext context, Objects o) : base(context)
        {
            _o = o;
            _autoCalcExpressionEvaluatorFacade = new AutoCalcExpressionEvaluationFacade(this);
        }

        /// <summary>
        /// Returns null when the definition has no expression, when substitution yields an empty
        /// string, when the field's table is none of the six handled, or when any step throws;
        /// otherwise it returns the substituted text converted to the table's type.
        /// </summary>
        public object AutoCalcFieldValue(Objecttypedefinition otd)
        {
            if (string.IsNullOrEmpty(otd.Autocalcexpression)) return null;

            try
            {
                // Automatische Berechnung des Feldwerts
                MatchEvaluator contentAutocalcExpressionEvaluatorDelegate =
                    new MatchEvaluator(ContentAutocalcExpressionEvaluator);
                // Each match is evaluated on its own, and a failing match becomes an empty string,
                // so the rest of the expression is still substituted and literal text between
                // matches is kept.
                string autocalcValue = Regex.Replace(otd.Autocalcexpression,
                    clsHelper.InternalAnalyzerRegexString,
                    contentAutocalcExpressionEvaluatorDelegate,
                    RegexOptions.Compiled);

                if (string.IsNullOrEmpty(autocalcValue)) return null;

                // The table name is compared case-insensitively through ToUpper; string and text
                // fields get the substituted text unchanged.
                switch (otd.Fieldtype.Table.ToUpper())
                {
                    case "DWADMIN.EXTENDEDSTRINGATTRIBUTES":
                    case "DWADMIN.EXTENDEDTEXTATTRIBUTES":
                        return autocalcValue;
                    case "DWADMIN.EXTENDEDNUMERICATTRIBUTES":
                        // Text such as 42 becomes the int 42, while text with a fraction such as
                        // 3.5 throws here; the exception is logged below and the method returns
                        // null.
                        return Convert.ToInt32(autocalcValue);
                    case "DWADMIN.EXTENDEDDATETIMEATTRIBUTES":
                        return Convert.ToDateTime(autocalcValue);
                    case "DWADMIN.EXTENDEDCURRENCYATTRIBUTES":
                        return clsHelper.ToDoubleDv(autocalcValue, ActiveUserSession, otd.Fieldformat);
                    case "DWADMIN.EXTENDEDBOOLATTRIBUTES":
                        return Convert.ToBoolean(autocalcValue);
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                // Only the exception message is logged, and the caller gets null, the same result
                // as an empty expression.
                Log.ErrorFormat("Error trying to auto-calculate field value {0}. Details: {1}",
                    otd.Autocalcexpression, exc.Message);
            }

            return null;
        }

        /// <summary>
        /// Evaluates group 1 of one regex match and returns its text form; a null result and an
        /// exception both become an empty string, so Regex.Replace is never aborted by one bad
        /// match.
        /// </summary>
        private string ContentAutocalcExpressionEvaluator(Match match)
        {
            string expression = match.Groups[1].Value;

            try
            {
                object result = ConditionEvaluator.Eval<object>(_autoCalcExpressionEvaluatorFacade, expression, null);

                if (result == null) return string.Empty;

                // Doubles are formatted with the invariant culture so the decimal separator is
                // always a period: 2.5 stays 2.5 rather than 2,5 under a comma-decimal culture,
                // and the currency branch may later parse this text.
                if (result is double)
                {
                    string resultStr = ((double)result).ToString(
                                System.Globalization.CultureInfo.InvariantCulture);
                    return resultStr;
                }
                else
                {
                    return result.ToString();
                }
            }
            catch (Exception exc)
            {
                Log.WarnFormat("Error evaluating field expression {0}. Details: {1}", expression, exc.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// An empty condition counts as met and returns true, while an evaluation error is logged
        /// and returns false, so a broken condition is treated as not met.
        /// </summary>
        internal bool EvaluateBooleanExpression(string ifCondition)
        {
            if (string.IsNullOrEmpty(ifCondition)) return true;

            try
            {
                return ConditionEvaluator.Eval<bool>(_autoCalcExpressionEvaluatorFacade, ifCondition, null);
            }
            catch (Exception exc)
            {
                Log.ErrorFormat("Error trying to calculate if-attribute {0}. Details: {1}", ifCondition, exc.Message);
                return false;
            }
        }


        /// <summary>
        /// Called at the start of each public lookup, so the cache exists before Me, Next or Top
        /// search it.
        /// </summary>
        private void InitializeLookupList()
        {
            if (_objValueLookupList == null)
            {
                _objValueLookupList = new List<AutoCalcValueLookupElement>();
            }
        }

        /// <summary>
        /// Rewrites an OBJ. prefix in any letter case to obj_ and keeps the rest as typed, so
        /// Obj.Price becomes obj_Price; other names, null and empty pass through unchanged.
        /// </summary>
        private string CleanFieldName(string fieldName)
        {
            if (!string.IsNullOrEmpty(fieldName) && fieldName.ToUpper().StartsWith("OBJ."))
            {
                return "obj_" + fieldName.Substring(4);
            }

            return fieldName;
        }

        /// <summary>
        /// Reads a field of the current object itself. A null or empty name gives an empty string,
        /// while a name with no matching property gives null.
        /// </summary>
        internal object Me(string fieldName)
        {
            InitializeLookupList();

            fieldName = CleanFieldName(fieldName);

            if (string.IsNullOrEmpty(fieldName)) return string.Empty;

            // The current object is loaded once, and later calls reuse its cached property list.
            AutoCalcValueLookupElement currentObjectValueLookupElement = _objValueLookupList.Where(x => x.DvObject.Objectid == _o.Objectid).FirstOrDefault();
            if (currentObjectValueLookupElement == null)
            {
                // Full access rights are set on the object before its property list is fetched;
                // the assignment changes _o itself, not a copy.
                _o.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;
                currentObjectValueLookupElement = new AutoCalcValueLookupElement()
                {
                    DvObject = _o,
                    PropertyList = Business.Browsing.GetObjectPropertyList(_o, GetObjectProperties.RequestPurpose.Undefined)
                };
                _objValueLookupList.Add(currentObjectValueLookupElement);
            }

            // Field names match ignoring case under the current culture, and the first match wins.
            var property = currentObjectValueLookupElement
                .PropertyList
                .Where(x => x.FieldName.Equals(fieldName, StringComparison.CurrentCultureIgnoreCase))
                .FirstOrDefault();

            if (property != null)
            {
                return property.FieldValue;
            }

            return null;
        }

        /// <summary>
        /// Finds the nearest ancestor that has the field and, if typeName is given, is of that
        /// type; the search starts at the parent, not at the current object.
        /// </summary>
        internal object Next(string fieldName, string typeName)
        {
            InitializeLookupList();

            fieldName = CleanFieldName(fieldName);

            if (string.IsNullOrEmpty(fieldName)) return string.Empty;

            return Next(_o.Parentobject, fieldName, typeName);
        }

        /// <summary>
        /// Recursive walk up the chain. Example: parent 10 has parent 5, whose parent is 0. With
        /// typeName naming the type of 5, object 10 is skipped because of its type and 5 is checked
        /// for the field. If 5 lacks the field, the call reaches id 0 and returns an empty string.
        /// </summary>
        private object Next(int objectId, string fieldName, string typeName)
        {
            if (objectId > 0)
            {
                AutoCalcValueLookupElement objectValueLookupElement = _objValueLookupList.Where(x => x.DvObject.Objectid == objectId).FirstOrDefault();
                if (objectValueLookupElement == null)
                {
                    Objects dvObject = Session.Get<Objects>(objectId);
                    // A missing object, or one whose Deleteflag is above 2, ends the search with
                    // an empty string instead of continuing past it.
                    if (dvObject != null && dvObject.Deleteflag <= 2)
                    {
                        dvObject.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;
                        objectValueLookupElement = new AutoCalcValueLookupElement()
                        {
                            DvObject = dvObject,
                            PropertyList = Business.Browsing.GetObjectPropertyList(dvObject, GetObjectProperties.RequestPurpose.Undefined)
                        };
                        _objValueLookupList.Add(objectValueLookupElement);
                    }
                    else
                    {
                        return string.Empty; // Deleted
                    }
                }

                // The type name is resolved again on each recursion step; an unknown name logs a
                // warning and ends the search with an empty string.
                if (!string.IsNullOrEmpty(typeName))
                {
                    var requestedType = Business.ObjectTypes.GetObjectTypeByName(typeName);

                    if (requestedType != null)
                    {
                        if (requestedType.Objecttypeid != objectValueLookupElement.DvObject.Objecttype)
                        {
                            return Next(objectValueLookupElement.DvObject.Parentobject, fieldName, typeName);
                        }
                    }
                    else
                    {
                        Log.WarnFormat("Requested AutoCalc expression references unknown type {0}", typeName);
                        return string.Empty;
                    }
                }

                var property = objectValueLookupElement.PropertyList.Where(x => x.FieldName.Equals(fieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                if (property != null)
                {
                    return property.FieldValue;
                }
                else
                {
                    // An object of the right type that lacks the field does not end the search;
                    // the walk continues to its parent.
                    return Next(objectValueLookupElement.DvObject.Parentobject, fieldName, typeName);
                }
            }
            else
            {
                // An id of zero or below marks the top of the chain.
                return string.Empty;
            }
        }

        /// <summary>
        /// Works like Next but favours objects farther up. It first loads the whole reachable chain
        /// and then searches the cache.
        /// </summary>
        internal object Top(string fieldName, string typeName)
        {
            InitializeLookupList();

            fieldName = CleanFieldName(fieldName);

            if (string.IsNullOrEmpty(fieldName)) return string.Empty;

            return Top(_o.Parentobject, fieldName, typeName);
        }

        private object Top(int objectId, string fieldName, string typeName)
        {
            // Climbs from the parent until the id is zero or less, or an object is missing or has
            // Deleteflag above 2, caching each object loaded on the way.
            while (objectId > 0)
            {
                // Figure out up to the topmost parent object the we can reach
                AutoCalcValueLookupElement objectValueLookupElement = _objValueLookupList.Where(x => x.DvObject.Objectid == objectId).FirstOrDefault();
                if (objectValueLookupElement == null)
                {
                    Objects dvObject = Session.Get<Objects>(objectId);
                    if (dvObject != null && dvObject.Deleteflag <= 2)
                    {
                        dvObject.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;
                        objectValueLookupElement = new AutoCalcValueLookupElement()
                        {
                            DvObject = dvObject,
                            PropertyList = Business.Browsing.GetObjectPropertyList(dvObject, GetObjectProperties.RequestPurpose.Undefined)
                        };
                        _objValueLookupList.Add(objectValueLookupElement);
                    }
                    else
                    {
                        break; // nothing found anymore! Stop here!
                    }
                }

                objectId = objectValueLookupElement.DvObject.Parentobject;
            }

            // On final step back down to starting object and return 1st entry that matches the requested type or has thr typename null (n/a) and contains at least the field we want!
            for (int i = _objValueLookupList.Count - 1; i >= 0; i--)
            {
                // Scans the whole cache from the newest entry back to the oldest, so objects
                // cached by earlier Me or Next calls are candidates too. It returns the first
                // entry that matches the type and has the field.
                AutoCalcValueLookupElement objectValueLookupElement = _objValueLookupList[i];

                // An unknown type name stops the scan with a warning and an empty string, even if
                // other entries remain.
                if (!string.IsNullOrEmpty(typeName))
                {
                    var requestedType = Business.ObjectTypes.GetObjectTypeByName(typeName);

                    if (requestedType != null)
                    {
                        if (requestedType.Objecttypeid != objectValueLookupElement.DvObject.Objecttype)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        Log.WarnFormat("Requested AutoCalc expression references unknown type {0}", typeName);
                        return string.Empty;
                    }
                }

                var property = objectValueLookupElement.PropertyList.Where(x => x.FieldName.Equals(fieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                if (property != null)
                {
                    return property.FieldValue;
                }
            }

            // When no candidate has the field the result is an empty string, whereas Me returns
            // null in that case.
            return string.Empty;
        }

    }
}
