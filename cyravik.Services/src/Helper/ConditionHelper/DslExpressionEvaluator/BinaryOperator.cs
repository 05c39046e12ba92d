/*
 * Binary operators of the expression language: arithmetic, logical and/or, equality, ordering
 * comparisons and Matches.
 */
namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
    internal enum BinaryOperator
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        Modulo,
        And,
        Or,
        Equal,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual,
        Matches,
    }
}
