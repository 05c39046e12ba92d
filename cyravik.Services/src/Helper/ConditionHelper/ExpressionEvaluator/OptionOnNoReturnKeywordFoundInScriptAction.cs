namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
    //
    // Summary:
    //     Script Evaluator option that indicate which action to perform when no return keyword [return] found in expression
    public enum OptionOnNoReturnKeywordFoundInScriptAction
    {
        /// <summary>
        /// This member is zero and is therefore the option in effect when none is set.
        /// </summary>
        ReturnAutomaticallyLastEvaluatedExpression,
        //
        // Summary:
        //     Occurs when no return keyword [return] found in expression
        ReturnNull,
        ThrowSyntaxException
    }
}
