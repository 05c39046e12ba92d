/*
 * Unary operators of the expression language: negation and logical not.
 */
namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
    internal enum UnaryOperator
    {
        Negate,
        Not,
    }
}
