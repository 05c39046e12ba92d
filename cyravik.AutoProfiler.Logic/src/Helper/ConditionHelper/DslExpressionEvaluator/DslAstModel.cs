/*
 * Defines the token kinds a lexer yields and the unary and binary operators a syntax tree uses,
 * all internal to this assembly. Keywords such as true, null, new and matches each get their own
 * token kind, and EndOfInput marks the end of the stream.
 */
using System;

namespace cyravik.AutoProfiler.Logic.Helper.ConditionHelper.DslExpressionEvaluator;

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

internal enum UnaryOperator
{
    Negate,
    Not,
}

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
