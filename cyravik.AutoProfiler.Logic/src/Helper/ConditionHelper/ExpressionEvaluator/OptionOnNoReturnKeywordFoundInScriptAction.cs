using System.Collections.Concurrent;
using System.Dynamic;
using Microsoft.Scripting.Hosting;

namespace cyravik.AutoProfiler.Logic.Helper.ConditionHelper.ExpressionEvaluator;

/// <summary>
/// Defines the behavior if no return keyword found after the last statement or instruction was read.
/// </summary>
public enum OptionOnNoReturnKeywordFoundInScriptAction
{
    /// <summary>
    /// Returns the last evaluated expression.
    /// </summary>
    ReturnAutomaticallyLastEvaluatedExpression,
    /// <summary>
    /// Return null.
    /// </summary>
    ReturnNull,
    /// <summary>
    /// Throws a syntax exception.
    /// </summary>
    ThrowSyntaxException,
}
