using System.Collections.Generic;
using CodingSeb.ExpressionEvaluator;

namespace cyravik.Services.Helper.ConditionHelper.ExpressionEvaluator
{
    /// <summary>
    /// The C#-like expression evaluator behind the "DynamicExpresso" condition setting
    /// (CodingSeb.ExpressionEvaluator), with single-quoted strings ('text') and an on/off switch
    /// for inline namespaces.
    /// </summary>
    public class dvExpressionEvaluator : CodingSeb.ExpressionEvaluator.ExpressionEvaluator
    {
        /// <summary>
        /// When true, 'text' is read as a string literal instead of a char.
        /// </summary>
        public bool OptionSingleQuotedStringEvaluationActive { get; set; }

        public bool OptionInlineNamespacesEvaluationActive
        {
            // Any rule other than BlockAll reads as true. Setting true maps to AllowAll and false
            // to BlockAll.
            get => OptionInlineNamespacesEvaluationRule != InlineNamespacesEvaluationRule.BlockAll;
            set => OptionInlineNamespacesEvaluationRule = value ? InlineNamespacesEvaluationRule.AllowAll : InlineNamespacesEvaluationRule.BlockAll;
        }

        /// <summary>
        /// Reads a single-quoted string, so 'it''s' yields it's.
        /// </summary>
        protected override bool EvaluateChar(string expression, Stack<object> stack, ref int i)
        {
            if (OptionSingleQuotedStringEvaluationActive && expression[i] == '\'')
            {
                var text = new System.Text.StringBuilder();
                int j = i + 1;
                while (j < expression.Length)
                {
                    if (expression[j] == '\'')
                    {
                        // '' inside a single-quoted string stands for one quote.
                        if (j + 1 < expression.Length && expression[j + 1] == '\'') { text.Append('\''); j += 2; continue; }
                        break;
                    }
                    text.Append(expression[j]);
                    j++;
                }
                // With no closing quote, i is unchanged and the base parser handles the character.
                if (j >= expression.Length)
                    return base.EvaluateChar(expression, stack, ref i);
                stack.Push(text.ToString());
                // i is left on the closing quote.
                i = j;
                return true;
            }
            return base.EvaluateChar(expression, stack, ref i);
        }
    }
}
