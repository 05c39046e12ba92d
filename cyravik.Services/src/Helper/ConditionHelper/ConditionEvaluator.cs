using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using cyravik.AdminContract.Common;
using cyravik.Services.Common;

namespace cyravik.Services.Helper.ConditionHelper
{
    /// <summary>
    /// Evaluates conditions and default values with the expression engine chosen in the settings
    /// (SelectedExpressionEvaluator): Spring.NET, the C#-like ExpressionEvaluator or the internal DSL.
    /// </summary>
    public class ConditionEvaluator
    {
        private static readonly string[] AllowedContextMethods = new[] { "Me", "Next", "Top" };

        public static T Eval<T>(object root, string expression, Dictionary<string, object> dictValues)
        {
            // Unknown setting values fall back to the internal DSL evaluator.
            switch (StaticObjects.CurrentSettings.CurrentBaseSettings.SelectedExpressionEvaluator)
            {
                case dvConditionEvaluator.SpringNet:
                    return new SpringNetConditionEvaluator().Eval<T>(root, expression, dictValues);
                case dvConditionEvaluator.DynamicExpressoEvaluator:
                    return new DynamicExpressionConditionEvaluator().Eval<T>(root, expression, dictValues);
                case dvConditionEvaluator.InternalEvaluator:
                default:
                    if (expression == null)
                        throw new ArgumentNullException(nameof(expression));
                    // "@@Doc.Size@@ > 5" becomes "Doc.Size > 5"; variables are looked up ignoring case.
                    string normalized = Regex.Replace(expression, @"@@([A-Za-z0-9_\.]+)@@", "$1");
                    var variables = dictValues == null
                        ? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                        : new Dictionary<string, object>(dictValues, StringComparer.OrdinalIgnoreCase);
                    var evaluator = root == null
                        ? new DslExpressionEvaluator.DslExpressionEvaluator(null, null, null)
                        : new DslExpressionEvaluator.DslExpressionEvaluator(root, AllowedContextMethods, null);
                    return evaluator.Evaluate<T>(normalized, variables);
            }
        }
    }
}
