/*
 * Lists the token kinds the expression tokenizer produces: literals and identifiers, punctuation,
 * arithmetic, comparison and logical operators, the matches and new keywords, and an end marker.
 */
using System;
using System.Runtime.ExceptionServices;

namespace cyravik.AutoProfiler.Logic.Helper.ConditionHelper.DslExpressionEvaluator
{
    internal enum TokenType
    {
        Identifier,
        Number,
        String,
        True,
        False,
        Null,

        LeftParen,
        RightParen,
        Comma,
        Dot,

        Plus,
        Minus,
        Star,
        Slash,
        Percent,

        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual,
        EqualEqual,
        NotEqual,

        And,
        Or,
        Not,

        Matches,
        New,

        EndOfInput
    }

}
