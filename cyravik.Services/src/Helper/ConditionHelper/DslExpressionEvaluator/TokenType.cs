/*
 * Token kinds of the expression language: an end-of-input marker, identifiers and literals,
 * keywords such as new and matches, arithmetic and comparison symbols, parentheses, comma and dot.
 */
namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
    internal enum TokenType
    {
        EndOfInput,
        Identifier,
        Number,
        String,
        True,
        False,
        Null,
        New,
        And,
        Or,
        Not,
        Matches,
        Plus,
        Minus,
        Star,
        Slash,
        Percent,
        EqualEqual,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual,
        LeftParen,
        RightParen,
        Comma,
        Dot,
    }
}
