/*
 * Splits an expression string into tokens on demand. Each NextToken call skips whitespace and
 * reads one identifier or keyword, number, quoted string or operator from the current position.
 * Position exposes that offset so the parser can save and rewind it, and its setter clamps values
 * into the text. Keywords are recognized in any case, string escapes are resolved while reading,
 * and characters that form no token raise InvalidOperationException.
 */
using System;
using System.Text;

namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
	internal sealed class Tokenizer
	{
		private readonly string _text;
		private int _pos;

		public Tokenizer(string text)
		{
			// Null input is treated as empty, which yields EndOfInput at once.
			_text = text ?? string.Empty;
		}

		/// <summary>Gets or sets the current lexer position.</summary>
		internal int Position
		{
			get
			{
				return _pos;
			}

			set
			{
				// Clamps to the range 0 through the text length. On a 10-character text, -3
				// becomes 0 and 15 becomes 10, which makes the next token EndOfInput.
				_pos = value < 0 ? 0 : value > _text.Length ? _text.Length : value;
			}
		}

		public Token NextToken()
		{
			SkipWhitespace();

			// The position does not move at the end, so every later call returns EndOfInput again.
			if (_pos >= _text.Length)
			{
				return new Token(TokenType.EndOfInput, string.Empty);
			}

			char currentChar = _text[_pos];

			if (char.IsLetter(currentChar) || currentChar == '_')
			{
				return ReadIdentifierOrKeyword();
			}

			// Numbers start with a digit only: a leading '.' is read as a Dot token and a leading
			// '-' as Minus.
			if (char.IsDigit(currentChar))
			{
				return ReadNumber();
			}

			if (currentChar == '"' || currentChar == '\'')
			{
				return ReadString();
			}

			// Advances before the switch, so the position is past the character even when it is
			// rejected below.
			_pos++;
			switch (currentChar)
			{
				case '(':
					return new Token(TokenType.LeftParen, "(");
				case ')':
					return new Token(TokenType.RightParen, ")");
				case ',':
					return new Token(TokenType.Comma, ",");
				case '.':
					return new Token(TokenType.Dot, ".");
				case '+':
					return new Token(TokenType.Plus, "+");
				case '-':
					return new Token(TokenType.Minus, "-");
				case '*':
					return new Token(TokenType.Star, "*");
				case '/':
					return new Token(TokenType.Slash, "/");
				case '%':
					return new Token(TokenType.Percent, "%");
				case '!':
					if (Match('=')) return new Token(TokenType.NotEqual, "!=");
					return new Token(TokenType.Not, "!");
				case '=':
					if (Match('=')) return new Token(TokenType.EqualEqual, "==");
					// single '=' is accepted as equality too
					return new Token(TokenType.EqualEqual, "=");
				case '<':
					if (Match('=')) return new Token(TokenType.LessOrEqual, "<=");
					return new Token(TokenType.Less, "<");
				case '>':
					if (Match('=')) return new Token(TokenType.GreaterOrEqual, ">=");
					return new Token(TokenType.Greater, ">");
				// A lone & or | breaks out of the switch and ends in the unexpected-character
				// error. Only the doubled forms, or the words and and or, are operators.
				case '&':
					if (Match('&')) return new Token(TokenType.And, "&&");
					break;
				case '|':
					if (Match('|')) return new Token(TokenType.Or, "||");
					break;
			}

			throw new InvalidOperationException("Unexpected character '" + currentChar + "'.");
		}

		private Token ReadIdentifierOrKeyword()
		{
			int start = _pos;
			while (_pos < _text.Length && (char.IsLetterOrDigit(_text[_pos]) || _text[_pos] == '_'))
			{
				_pos++;
			}

			string text = _text.Substring(start, _pos - start);
			// Keywords match in any case, for example And or NULL, and the token keeps the text as
			// written. Every other word becomes an identifier.
			string upper = text.ToUpperInvariant();
			switch (upper)
			{
				case "AND":
					return new Token(TokenType.And, text);
				case "OR":
					return new Token(TokenType.Or, text);
				case "NOT":
					return new Token(TokenType.Not, text);
				case "MATCHES":
					return new Token(TokenType.Matches, text);
				case "NEW":
					return new Token(TokenType.New, text);
				case "TRUE":
					return new Token(TokenType.True, text);
				case "FALSE":
					return new Token(TokenType.False, text);
				case "NULL":
					return new Token(TokenType.Null, text);
				default:
					return new Token(TokenType.Identifier, text);
			}
		}

		private Token ReadNumber()
		{
			int start = _pos;
			// Accepts any run of digits and dots, so 1..2 is one Number token, and the parser
			// decides whether it is valid.
			while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.'))
			{
				_pos++;
			}

			string text = _text.Substring(start, _pos - start);
			return new Token(TokenType.Number, text);
		}

		private Token ReadString()
		{
			char quote = _text[_pos++];
			var sb = new StringBuilder();
			while (_pos < _text.Length)
			{
				char c = _text[_pos++];
				if (c == quote)
				{
					return new Token(TokenType.String, sb.ToString());
				}

				// A backslash escapes the next character, and an unlisted escape keeps just that
				// character, so \q gives q. A backslash as the very last character is appended as
				// itself, and the loop then ends unterminated.
				if (c == '\\' && _pos < _text.Length)
				{
					char esc = _text[_pos++];
					switch (esc)
					{
						case 'n':
							sb.Append('\n');
							break;
						case 'r':
							sb.Append('\r');
							break;
						case 't':
							sb.Append('\t');
							break;
						case '\\':
							sb.Append('\\');
							break;
						case '"':
							sb.Append('"');
							break;
						case '\'':
							sb.Append('\'');
							break;
						default:
							sb.Append(esc);
							break;
					}
					continue;
				}

				sb.Append(c);
			}

			// Reached when the text ends before a quote of the opening kind; the other quote kind
			// inside the string is plain text.
			throw new InvalidOperationException("Unterminated string literal.");
		}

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
