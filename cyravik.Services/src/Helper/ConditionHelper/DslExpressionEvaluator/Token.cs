namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
    /// <summary>
    /// Immutable pair of kind and source text; for strings Text holds the unescaped content without
    /// quotes.
    /// </summary>
    internal readonly struct Token
    {
        public Token(TokenType type, string text)
        {
            Type = type;
            Text = text;
        }

        public TokenType Type { get; }

        public string Text { get; }
    }
}
