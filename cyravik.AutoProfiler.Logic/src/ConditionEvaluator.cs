/*
 * Evaluates a Spring.NET expression against named values and casts the result to T. Placeholders
 * matching clsHelper.InternalAnalyzerRegexString are first rewritten to #NAME variable references.
 * A name::pattern placeholder instead references a temporary variable that holds the
 * clsHelper.ProcessRegex output. Eval sets the static _dictValues and _tempVariableCounter before
 * Regex.Replace calls ContentXmlEvaluator, which reads and extends both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace cyravik.AutoProfiler.Logic
{
    public class ConditionEvaluator
    {
        private static Dictionary<string, object> _dictValues;
        private static int _tempVariableCounter;

        static ConditionEvaluator()
        {
            _tempVariableCounter = 0;
            // Lets expressions refer to System.Environment as Environment, for example
            // Environment.MachineName.
            Spring.Core.TypeResolution.TypeRegistry.RegisterType("Environment", typeof(System.Environment));
        }

        internal static bool Eval(string expression, Dictionary<string, string> dictValues, string sourceFileName)
        {
            var dictValuesObject = new Dictionary<string, object>(
                dictValues.ToDictionary(k => k.Key, v => (object)v.Value));
            return Eval<bool>(expression, dictValuesObject, sourceFileName);
        }

        public static T Eval<T>(string expression, Dictionary<string, object> dictValues, string sourceFileName)
        {
            // Copies the input with '.' and ':' in keys replaced by '_', so the caller's
            // dictionary is left unchanged. Keys such as a.b and a:b both become a_b, and
            // ToDictionary then throws before the try block is reached.
            _dictValues = dictValues.ToDictionary(x => x.Key.Replace(".", "_").Replace(":", "_"), x => x.Value);
            _dictValues["FILENAME"] = sourceFileName;
            _tempVariableCounter = 0;
            var matchEvaluator = new MatchEvaluator(ContentXmlEvaluator);
            var modifiedExpression = Regex.Replace(expression, clsHelper.InternalAnalyzerRegexString, matchEvaluator);
            try
            {
                // A result that is not a T makes the cast throw, and that exception is wrapped
                // below like any evaluation error.
                return (T)Spring.Expressions.ExpressionEvaluator.GetValue(null, modifiedExpression, _dictValues);
            }
            catch (Exception ex)
            {
                var message = string.Format("Error evaluating expression \"{0}\". Details: {1}", expression, ex.Message);
                throw new Exception(message);
            }
        }

        private static string ContentXmlEvaluator(Match mPlaceholder)
        {
            if (mPlaceholder.Success)
            {
                var name = mPlaceholder.Groups[1].Value;

                string filteringPattern = null;
                var delimiter = name.IndexOf("::");
                // Splits only when text both precedes and follows the ::. For example,
                // INVOICE.NO::\d+ gives the name INVOICE_NO and the pattern \d+, while NAME:: with
                // no pattern becomes the plain name NAME__.
                if (delimiter > 0 && name.Length > delimiter + 2)
                {
                    filteringPattern = name.Substring(delimiter + 2);
                    name = name.Substring(0, delimiter).ToUpper().Replace(".", "_").Replace(":", "_"); ;
                }
                else
                {
                    name = name.ToUpper().Replace(".", "_").Replace(":", "_"); ;
                }

                if (!_dictValues.ContainsKey(name))
                    _dictValues.Add(name, null);

                if (filteringPattern == null)
                {
                    return "#" + name;
                }

                var dictValue = _dictValues[name];
                // A missing or null value skips the filter and references the name directly.
                if (dictValue != null)
                {
                    var sourceValue = dictValue.ToString();
                    var targetValue = clsHelper.ProcessRegex(filteringPattern, sourceValue);

                    // The counter is reset on each Eval, so the filtered placeholders in one
                    // expression get VAR0, VAR1 and so on.
                    var tempname = "VAR" + _tempVariableCounter++.ToString();
                    _dictValues[tempname] = targetValue;
                    return "#" + tempname;
                }
                else
                {
                    return "#" + name;
                }
            }
            return string.Empty;
        }
    }
}
