/*
 * Evaluates a condition expression with Spring.NET's expression language against a root object and
 * named values. Eval copies the values under normalized keys and rewrites placeholders through
 * ContentXmlEvaluator into #-prefixed variable references. It then calls
 * ExpressionEvaluator.GetValue with the same dictionary as the variables. Placeholder parsing and
 * VARn numbering follow DynamicExpressionConditionEvaluator; only the '#' prefix differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Spring.Core.TypeResolution;
using Spring.Expressions;

namespace cyravik.Services.Helper.ConditionHelper
{
    public class SpringNetConditionEvaluator 
    {
        int _tempVariableCounter = 0;
        private Dictionary<string, object> _dictValues;

        /// <summary>
        /// Runs once per type before first use and registers the alias Environment in Spring's
        /// TypeRegistry for System.Environment.
        /// </summary>
        static SpringNetConditionEvaluator()
        {
            TypeRegistry.RegisterType("Environment", typeof(System.Environment));
        }

        public T Eval<T>(object root, string expression, Dictionary<string, object> dictValues)
        {            
            if(dictValues != null)
            {
                _dictValues = dictValues.ToDictionary(x => x.Key.ToUpper().Replace(".", "_").Replace(":", "_"), x => x.Value);
            }
            else
            {
                _dictValues = new Dictionary<string, object>();
            }
            _tempVariableCounter = 0;
            MatchEvaluator evaluator = new MatchEvaluator(ContentXmlEvaluator);
            string evalExpression = Regex.Replace(expression, clsHelper.InternalAnalyzerRegexString, evaluator);
            // The cast does not convert the object result, so T must match its runtime type, e.g.
            // bool for a Boolean result; otherwise it throws InvalidCastException.
            return (T)Spring.Expressions.ExpressionEvaluator.GetValue(root, evalExpression, _dictValues);
        }

        string ContentXmlEvaluator(Match mPlaceholder)
        {
            if (mPlaceholder.Success)
            {
                string strKey = mPlaceholder.Groups[1].Value;
                string strFormat = null;
                int indexDelimeter = strKey.IndexOf("::");

                if (indexDelimeter > 0 && strKey.Length > indexDelimeter+2)
                {
                    strFormat = strKey.Substring(indexDelimeter+2);
                    strKey = strKey.Substring(0, indexDelimeter).ToUpper().Replace(".", "_").Replace(":", "_");
                }
                else
                {
                    strKey = strKey.ToUpper().Replace(".", "_").Replace(":", "_");
                }
                
                if (!_dictValues.ContainsKey(strKey)) _dictValues.Add(strKey, null);

                if (strFormat == null)
                {
                    // '#' marks a variable reference in Spring expressions, so the name is
                    // resolved from the dictionary passed to GetValue.
                    return "#" + strKey;
                }
                else
                {
                    object o = _dictValues[strKey];
                    if(o != null)
                    {
                        string source = o.ToString();
                        string value = clsHelper.ProcessRegex(strFormat, source);
                        string key = "VAR" + (_tempVariableCounter++).ToString();
                        _dictValues[key] = value;


                        // VARn holds the string clsHelper.ProcessRegex returned for this value's
                        // text, and the counter restarts at 0 on each Eval call.
                        return "#" + key;
                    }
                    else
                    {
                        return "#" + strKey;
                    }

                }
            }
            else return string.Empty;          
        }
    }
}
