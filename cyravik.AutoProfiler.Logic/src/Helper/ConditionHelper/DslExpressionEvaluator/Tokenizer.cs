/*
 * Splits an expression string into tokens on demand. Each NextToken call skips whitespace and then
 * reads one identifier or keyword, number, quoted string or operator at the current position.
 * Keywords are recognised case-insensitively but keep their original spelling as token text.
 * String literals are returned without quotes and with escapes resolved. The settable, clamped
 * Position lets a caller save a position and rewind to it. Unknown characters and unterminated
 * strings throw InvalidOperationException.
 */
using System;
using System.Text;

namespace cyravik.AutoProfiler.Logic.Helper.ConditionHelper.DslExpressionEvaluator
{
    /// <summary>
    /// For String tokens, Text holds the unescaped content without quotes. For all other kinds it
    /// holds the source characters, such as "and" or "&lt;=".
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

    internal sealed class Tokenizer
    {
        private readonly string _text;
        private int _pos;

        internal int Position
        {
            get => _pos;
            // Values are clamped into 0 to text length. On a 10-character text, -3 becomes 0 and
            // 50 becomes 10.
            set => _pos = value < 0 ? 0 : (value > _text.Length ? _text.Length : value);
        }

        public Tokenizer(string text)
        {
            // Null input is treated as empty, so the first token is EndOfInput.
            _text = text ?? string.Empty;
        }

        public Token NextToken()
        {
            SkipWhitespace();

            // Once the end is reached, every further call returns EndOfInput again.
            if (_pos >= _text.Length)
            {
                return new Token(TokenType.EndOfInput, string.Empty);
            }

            char c = _text[_pos];

            // Letters and underscore start identifiers. Digits start numbers, so an identifier
            // cannot begin with a digit.
            if (char.IsLetter(c) || c == '_')
                return ReadIdentifierOrKeyword();
            if (char.IsDigit(c))
                return ReadNumber();
            if (c == '"' || c == '\'')
                return ReadString();

            // Consumes the single character before the switch, so Match inspects the character
            // after it.
            _pos++;

            switch (c)
            {
                case '(': return new Token(TokenType.LeftParen, "(");
                case ')': return new Token(TokenType.RightParen, ")");
                case ',': return new Token(TokenType.Comma, ",");
                case '.': return new Token(TokenType.Dot, ".");
                case '+': return new Token(TokenType.Plus, "+");
                case '-': return new Token(TokenType.Minus, "-");
                case '*': return new Token(TokenType.Star, "*");
                case '/': return new Token(TokenType.Slash, "/");
                case '%': return new Token(TokenType.Percent, "%");

                case '!':
                    if (Match('=')) return new Token(TokenType.NotEqual, "!=");
                    return new Token(TokenType.Not, "!");

                case '=':
                    if (Match('=')) return new Token(TokenType.EqualEqual, "==");
                    // allow single '=' as synonym for '==' to be forgiving
                    return new Token(TokenType.EqualEqual, "=");

                case '<':
                    if (Match('=')) return new Token(TokenType.LessOrEqual, "<=");
                    return new Token(TokenType.Less, "<");

                case '>':
                    if (Match('=')) return new Token(TokenType.GreaterOrEqual, ">=");
                    return new Token(TokenType.Greater, ">");

                // A lone '&' or '|' falls out of the switch and reaches the exception below.
                case '&':
                    if (Match('&')) return new Token(TokenType.And, "&&");
                    break;

                case '|':
                    if (Match('|')) return new Token(TokenType.Or, "||");
                    break;
            }

            throw new InvalidOperationException($"Unexpected character '{c}'.");
        }

        private Token ReadIdentifierOrKeyword()
        {
            int start = _pos;
            while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_'))
            {
                _pos++;
            }

            string text = _text.Substring(start, _pos - start);
            // Upper-casing the text makes "and", "And" and "AND" all produce And.
            string upper = text.ToUpperInvariant();

            switch (upper)
            {
                case "AND": return new Token(TokenType.And, text);
                case "OR": return new Token(TokenType.Or, text);
                case "NOT": return new Token(TokenType.Not, text);
                case "MATCHES": return new Token(TokenType.Matches, text);
                case "NEW": return new Token(TokenType.New, text);
                case "TRUE": return new Token(TokenType.True, text);
                case "FALSE": return new Token(TokenType.False, text);
                case "NULL": return new Token(TokenType.Null, text);
                default: return new Token(TokenType.Identifier, text);
            }
        }

        private Token ReadNumber()
        {
            int start = _pos;
            // Digits and dots are taken without validation. "1.2.3" becomes a single Number token,
            // and "1e5" becomes Number "1" followed by Identifier "e5". A leading minus is a
            // separate Minus token.
            while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
            {
                _pos++;
            }

            string text = _text.Substring(start, _pos - start);
            return new Token(TokenType.Number, text);
        }

        private Token ReadString()
        {
            // The opening quote decides the terminator, so the other quote kind is literal inside.
            // For example, 'say "hi"' yields say "hi".
            char quote = _text[_pos++];
            var sb = new StringBuilder();

            while (_pos < _text.Length)
            {
                char c = _text[_pos++];
                if (c == quote)
                {
                    return new Token(TokenType.String, sb.ToString());
                }

                // A backslash as the final character goes to the else branch and is appended. The
                // loop then ends and the literal is reported as unterminated.
                if (c == '\\' && _pos < _text.Length)
                {
                    char next = _text[_pos++];
                    switch (next)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case '\\': sb.Append('\\'); break;
                        case '"': sb.Append('"'); break;
                        case '\'': sb.Append('\''); break;
                        // Unknown escapes keep only the escaped character, so \d yields d.
                        default: sb.Append(next); break;
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }

            throw new InvalidOperationException("Unterminated string literal.");
        }

        /// <summary>
        /// Advances only when the expected character is present, so a failed match leaves the
        /// position unchanged.
        /// </summary>
        private bool Match(char expected)
        {
            if (_pos < _text.Length && _text[_pos] == expected)
            {
                _pos++;
                return true;
            }

            return false;
        }

        private void SkipWhitespace()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
            {
                _pos++;
            }
        }
    }
}
