/*
 * Evaluates a condition expression with dvExpressionEvaluator against a root object and a set of
 * named values. Eval copies the values into _dictValues under normalized keys (upper case, with
 * '.' and ':' turned into '_'). It then has ContentXmlEvaluator rewrite each placeholder matched
 * by clsHelper.InternalAnalyzerRegexString into a plain variable name. ContentXmlEvaluator reads
 * and adds to that same dictionary and numbers derived values with _tempVariableCounter, so Eval
 * resets both fields on every call. The rewritten text is then evaluated with a fixed list of
 * allowed and blocked types.
 */
using System;
using cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace cyravik.Services.Helper.ConditionHelper
{
    public class DynamicExpressionConditionEvaluator 
    {
        /// <summary>
        /// Numbers the VARn variables created for formatted placeholders within one Eval call.
        /// </summary>
        int _tempVariableCounter = 0;
        /// <summary>
        /// Holds the variables for the current call, keyed by normalized name. The evaluator gets
        /// this same dictionary, so entries added during placeholder replacement are visible to the
        /// expression.
        /// </summary>
        private Dictionary<string, object> _dictValues;

        public T Eval<T>(object root, string expression, Dictionary<string, object> dictValues)
        {
            if (dictValues != null)
            {
                // ToDictionary builds a new dictionary, so VARn entries and null placeholders
                // added later never reach the caller's dictionary. Two keys that normalize alike,
                // such as "a.b" and "A_B", make ToDictionary throw ArgumentException.
                _dictValues = dictValues.ToDictionary(x => x.Key.ToUpper().Replace(".", "_").Replace(":", "_"), x => x.Value);
            }
            else
            {
                _dictValues = new Dictionary<string, object>();
            }
            // Resetting here makes the first formatted placeholder of every call VAR0 and the next
            // VAR1.
            _tempVariableCounter = 0;
            MatchEvaluator evaluator = new MatchEvaluator(ContentXmlEvaluator);
            // Each match is replaced by the string ContentXmlEvaluator returns, so the expression
            // passed on names dictionary keys instead of placeholders.
            string evalExpression = Regex.Replace(expression, clsHelper.InternalAnalyzerRegexString, evaluator);

            dvExpressionEvaluator expressionEvaluator = new dvExpressionEvaluator();
            // Clearing the default lists means only the types added below are registered by name
            // for expressions.
            expressionEvaluator.Assemblies.Clear();
            expressionEvaluator.Types.Clear();
            expressionEvaluator.Types.Add(typeof(String));
            expressionEvaluator.Types.Add(typeof(DateTime));
            expressionEvaluator.Types.Add(typeof(TimeSpan));
            expressionEvaluator.Types.Add(typeof(short));
            expressionEvaluator.Types.Add(typeof(int));
            expressionEvaluator.Types.Add(typeof(long));
            expressionEvaluator.Types.Add(typeof(ushort));
            expressionEvaluator.Types.Add(typeof(uint));
            expressionEvaluator.Types.Add(typeof(ulong));
            expressionEvaluator.Types.Add(typeof(float));
            expressionEvaluator.Types.Add(typeof(double));
            expressionEvaluator.Types.Add(typeof(decimal));
            expressionEvaluator.Types.Add(typeof(Byte));
            expressionEvaluator.Types.Add(typeof(Boolean));
            expressionEvaluator.Types.Add(typeof(Math));
            expressionEvaluator.Types.Add(typeof(Regex));
            expressionEvaluator.Types.Add(typeof(Match));
            expressionEvaluator.Types.Add(typeof(MatchCollection));
            expressionEvaluator.Types.Add(typeof(System.Convert));
            // These types go into the evaluator's block list, separate from the allow list above.
            expressionEvaluator.TypesToBlock.Add(typeof(Process));
            expressionEvaluator.TypesToBlock.Add(typeof(ProcessStartInfo));
            expressionEvaluator.TypesToBlock.Add(typeof(System.IO.File));
            expressionEvaluator.TypesToBlock.Add(typeof(System.IO.FileInfo));
            expressionEvaluator.TypesToBlock.Add(typeof(System.IO.FileStream));
            expressionEvaluator.TypesToBlock.Add(typeof(System.IO.StreamWriter));
            expressionEvaluator.TypesToBlock.Add(typeof(System.IO.StreamReader));
            expressionEvaluator.TypesToBlock.Add(typeof(System.IO.Directory));
            expressionEvaluator.TypesToBlock.Add(typeof(System.IO.DirectoryInfo));
            expressionEvaluator.TypesToBlock.Add(typeof(System.IO.Path));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Net.WebClient));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Net.HttpWebRequest));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Net.Sockets.Socket));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Net.Sockets.TcpClient));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Net.Sockets.UdpClient));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Reflection.Assembly));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Reflection.MethodInfo));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Reflection.FieldInfo));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Reflection.PropertyInfo));
            expressionEvaluator.TypesToBlock.Add(typeof(Activator));
            expressionEvaluator.TypesToBlock.Add(typeof(AppDomain));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Environment));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Runtime.InteropServices.Marshal));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Runtime.CompilerServices.RuntimeHelpers));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Type));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Threading.Thread));
            expressionEvaluator.TypesToBlock.Add(typeof(System.Threading.Tasks.Task));
            expressionEvaluator.TypesToBlock.Add(typeof(CodingSeb.ExpressionEvaluator.ExpressionEvaluator));
            expressionEvaluator.OptionNewKeywordEvaluationActive = true;
            expressionEvaluator.OptionNewFunctionEvaluationActive = false;
            expressionEvaluator.OptionInlineNamespacesEvaluationActive = false;
            expressionEvaluator.OptionScriptEvaluateFunctionActive = false;
            expressionEvaluator.OptionEvaluateFunctionActive = false;
            expressionEvaluator.Context = root;
            // This is the dictionary ContentXmlEvaluator filled, so every name it returned during
            // replacement has an entry here.
            expressionEvaluator.Variables = _dictValues;
            // Keys were uppercased during normalization, and case-sensitive evaluation is switched
            // off so names written in another case in the expression can still match them.
            expressionEvaluator.OptionCaseSensitiveEvaluationActive = false;
            expressionEvaluator.OptionSingleQuotedStringEvaluationActive = true;
            expressionEvaluator.OptionCharEvaluationActive = false;

            expressionEvaluator.CacheTypesResolutions = false;
            return expressionEvaluator.Evaluate<T>(evalExpression);
        }

        /// <summary>
        /// Called once per regex match, this turns the match's first group into the variable name
        /// written into the expression. "Order.Id::fmt" splits into format "fmt" and key
        /// "ORDER_ID". "a::" has nothing after the delimiter and "::x" has it at index 0, so
        /// neither splits; the whole text is normalized instead, giving "A__" and "__X".
        /// </summary>
        string ContentXmlEvaluator(Match mPlaceholder)
        {
            if (mPlaceholder.Success)
            {
                string strKey = mPlaceholder.Groups[1].Value;
                string strFormat = null;
                int indexDelimeter = strKey.IndexOf("::");

                if (indexDelimeter > 0 && strKey.Length > indexDelimeter + 2)
                {
                    strFormat = strKey.Substring(indexDelimeter + 2);
                    strKey = strKey.Substring(0, indexDelimeter).ToUpper().Replace(".", "_").Replace(":", "_");
                }
                else
                {
                    strKey = strKey.ToUpper().Replace(".", "_").Replace(":", "_");
                }

                // Unknown keys are added with a null value, so every name returned below exists in
                // the dictionary the evaluator receives.
                if (!_dictValues.ContainsKey(strKey)) _dictValues.Add(strKey, null);

                if (strFormat == null)
                {
                    return strKey;
                }
                else
                {
                    // A format is applied only when the key has a non-null value; otherwise the
                    // plain key is returned and the format is dropped.
                    object o = _dictValues[strKey];
                    if (o != null)
                    {
                        string source = o.ToString();
                        string value = clsHelper.ProcessRegex(strFormat, source);
                        // The derived string is stored under a fresh VARn name, and that name
                        // replaces the placeholder, so the value under strKey stays unchanged. The
                        // indexer overwrites any existing entry with that name.
                        string key = "VAR" + (_tempVariableCounter++).ToString();
                        _dictValues[key] = value;


                        return key;
                    }
                    else
                    {
                        return strKey;
                    }

                }
            }
            else return string.Empty;          
        }
    }
}
