/*
 * Turns an expression string into a tree of Node objects by recursive descent over tokens pulled
 * one at a time from a Tokenizer. Each precedence level calls the next tighter one: ||, then &&,
 * then equality and matches, then relational, additive, multiplicative and unary operators, then
 * member chains and primary values. Binary levels loop to build left-associative nodes. _current
 * is the single lookahead token, consumed by Match and Expect, and the cast check rewinds the
 * tokenizer when its guess fails. A depth counter shared by the rule methods bounds recursion, and
 * ParseExpression requires the whole input to be used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace cyravik.Services.Helper.ConditionHelper.DslExpressionEvaluator
{
	internal sealed class Parser
	{
		/// <summary>
		/// Counted in rule entries, not in parentheses. Reaching a primary costs seven entries
		/// (ParseOr through ParseUnary), and each parenthesized or argument sub-expression adds
		/// seven more. So 8 nested parentheses reach 63, and a ninth level exceeds 64 and throws.
		/// </summary>
		private const int MaxDepth = 64;
		private readonly Tokenizer _tokenizer;
		/// <summary>
		/// The lookahead token; the tokenizer position is already past it.
		/// </summary>
		private Token _current;
		private int _depth;

		public Parser(string expression)
		{
			_tokenizer = new Tokenizer(expression);
			// Primes the lookahead, so a tokenizer error on the first token is thrown from this
			// constructor.
			_current = _tokenizer.NextToken();
		}

		public Node ParseExpression()
		{
			Node result = ParseOr();
			// Rejects trailing input: for a b, the parser reads a and then fails with Expected
			// token 'EndOfInput' but found 'b'.
			Expect(TokenType.EndOfInput);
			return result;
		}

		private void EnterRule()
		{
			// Raised on entry to every precedence level and lowered on normal exit; it throws as
			// soon as the 65th nested entry happens.
			_depth++;
			if (_depth > MaxDepth)
			{
				throw new InvalidOperationException(
					string.Format(CultureInfo.InvariantCulture,
						"Expression exceeds the maximum nesting depth of {0}.",
						MaxDepth));
			}
		}

		private void LeaveRule()
		{
			_depth--;
		}

		private Node ParseOr()
		{
			EnterRule();
			Node left = ParseAnd();
			// Loops instead of recursing on the right, so a || b || c becomes Or(Or(a, b), c). The
			// same shape holds at every binary level below.
			while (Match(TokenType.Or))
			{
				Node right = ParseAnd();
				left = new BinaryNode(BinaryOperator.Or, left, right);
			}
			LeaveRule();
			return left;
		}

		private Node ParseAnd()
		{
			EnterRule();
			Node left = ParseEquality();
			while (Match(TokenType.And))
			{
				Node right = ParseEquality();
				left = new BinaryNode(BinaryOperator.And, left, right);
			}
			LeaveRule();
			return left;
		}

		private Node ParseEquality()
		{
			EnterRule();
			// Equality, inequality and matches share one level and group left, so a == b matches c
			// compares a with b first and matches the result against c.
			Node left = ParseRelational();
			while (true)
			{
				if (Match(TokenType.EqualEqual))
				{
					Node right = ParseRelational();
					left = new BinaryNode(BinaryOperator.Equal, left, right);
					continue;
				}

				if (Match(TokenType.NotEqual))
				{
					Node right = ParseRelational();
					left = new BinaryNode(BinaryOperator.NotEqual, left, right);
					continue;
				}

				if (Match(TokenType.Matches))
				{
					Node right = ParseRelational();
					left = new BinaryNode(BinaryOperator.Matches, left, right);
					continue;
				}

				break;
			}

			LeaveRule();
			return left;
		}

		private Node ParseRelational()
		{
			EnterRule();
			Node left = ParseAdditive();
			while (true)
			{
				if (Match(TokenType.Less))
				{
					Node right = ParseAdditive();
					left = new BinaryNode(BinaryOperator.Less, left, right);
					continue;
				}

				if (Match(TokenType.LessOrEqual))
				{
					Node right = ParseAdditive();
					left = new BinaryNode(BinaryOperator.LessOrEqual, left, right);
					continue;
				}

				if (Match(TokenType.Greater))
				{
					Node right = ParseAdditive();
					left = new BinaryNode(BinaryOperator.Greater, left, right);
					continue;
				}

				if (Match(TokenType.GreaterOrEqual))
				{
					Node right = ParseAdditive();
					left = new BinaryNode(BinaryOperator.GreaterOrEqual, left, right);
					continue;
				}

				break;
			}

			LeaveRule();
			return left;
		}

		private Node ParseAdditive()
		{
			EnterRule();
			// Example: 1 - 2 - 3 gives Subtract(Subtract(1, 2), 3).
			Node left = ParseMultiplicative();
			while (true)
			{
				if (Match(TokenType.Plus))
				{
					Node right = ParseMultiplicative();
					left = new BinaryNode(BinaryOperator.Add, left, right);
					continue;
				}

				if (Match(TokenType.Minus))
				{
					Node right = ParseMultiplicative();
					left = new BinaryNode(BinaryOperator.Subtract, left, right);
					continue;
				}

				break;
			}

			LeaveRule();
			return left;
		}

		private Node ParseMultiplicative()
		{
			EnterRule();
			// Operands come from ParseUnary, so -a * b groups as Multiply(Negate(a), b).
			Node left = ParseUnary();
			while (true)
			{
				if (Match(TokenType.Star))
				{
					Node right = ParseUnary();
					left = new BinaryNode(BinaryOperator.Multiply, left, right);
					continue;
				}

				if (Match(TokenType.Slash))
				{
					Node right = ParseUnary();
					left = new BinaryNode(BinaryOperator.Divide, left, right);
					continue;
				}

				if (Match(TokenType.Percent))
				{
					Node right = ParseUnary();
					left = new BinaryNode(BinaryOperator.Modulo, left, right);
					continue;
				}

				break;
			}

			LeaveRule();
			return left;
		}

		private Node ParseUnary()
		{
			EnterRule();
			Node result;

			string castTypeName;
			// The cast is tried before ! and - because it also begins with '('. If the check
			// fails, the '(' reaches ParsePrimary through ParseMember and is read as a grouping.
			if (TryParseCastPrefix(out castTypeName))
			{
				// Prefix forms recurse into ParseUnary, so !!x nests two Not nodes and each prefix
				// adds one to the depth count.
				result = new CastNode(castTypeName, ParseUnary());
			}
			else if (Match(TokenType.Not))
			{
				result = new UnaryNode(UnaryOperator.Not, ParseUnary());
			}
			else if (Match(TokenType.Minus))
			{
				result = new UnaryNode(UnaryOperator.Negate, ParseUnary());
			}
			else
			{
				result = ParseMember();
			}

			LeaveRule();
			return result;
		}

		/// <summary>
		/// Detects a C-style cast prefix: <c>(IDENT) operand</c> where the operand
		/// starts as a unary/primary expression. Any other shape (e.g. a parenthesized
		/// expression or anything that continues as part of a chain) is NOT a cast and the
		/// lexer position is restored so the caller can parse the parenthesized form.
		/// </summary>
		private bool TryParseCastPrefix(out string castTypeName)
		{
			castTypeName = null;

			if (_current.Type != TokenType.LeftParen)
			{
				return false;
			}

			// Tokenizer.Position already points past _current, so saving both restores exactly the
			// state before the '(' was consumed.
			int savedPosition = _tokenizer.Position;
			Token saved = _current;

			// consume '('
			Next();

			if (_current.Type != TokenType.Identifier)
			{
				_tokenizer.Position = savedPosition;
				_current = saved;
				return false;
			}

			string typeName = _current.Text;
			Next();

			if (_current.Type != TokenType.RightParen)
			{
				_tokenizer.Position = savedPosition;
				_current = saved;
				return false;
			}

			Next();

			// Example: (int) x reaches this point with x as the next token and is a cast. In (x) +
			// 1 the parser finds '+' here, so it rewinds and reads a parenthesized x.
			if (!IsUnaryStartToken(_current.Type))
			{
				_tokenizer.Position = savedPosition;
				_current = saved;
				return false;
			}

			// On success the position stays after ')', leaving the operand for ParseUnary. The
			// type name is not checked against any list here.
			castTypeName = typeName;
			return true;
		}

		/// <summary>
		/// Tokens that can begin a unary operand. A right parenthesis, binary operators and
		/// EndOfInput end the cast check with false.
		/// </summary>
		private static bool IsUnaryStartToken(TokenType type)
		{
			switch (type)
			{
				case TokenType.Identifier:
				case TokenType.Number:
				case TokenType.String:
				case TokenType.True:
				case TokenType.False:
				case TokenType.Null:
				case TokenType.New:
				case TokenType.Not:
				case TokenType.Minus:
				case TokenType.LeftParen:
					return true;
				default:
					return false;
			}
		}

		private Node ParseMember()
		{
			Node current = ParsePrimary();

			// Each .name wraps the previous node, so a.b.c() is Member(Member(a, b, null), c, []).
			// Null marks a property access and an empty list marks a call without arguments.
			while (Match(TokenType.Dot))
			{
				string name = Expect(TokenType.Identifier).Text;
				List<Node> args = null;
				if (Match(TokenType.LeftParen))
				{
					args = ParseArguments();
					Expect(TokenType.RightParen);
				}

				current = new MemberAccessNode(current, name, args);
			}

			return current;
		}

		private Node ParsePrimary()
		{
			// A grouping restarts at ParseOr, which is where nested parentheses add seven to the
			// depth count.
			if (Match(TokenType.LeftParen))
			{
				Node inner = ParseOr();
				Expect(TokenType.RightParen);
				return inner;
			}

			if (Match(TokenType.New))
			{
				string typeName = Expect(TokenType.Identifier).Text;
				// Only DateTime is accepted, matched ignoring case, so new datetime(...) passes
				// and any other type name throws.
				if (!typeName.Equals("DateTime", StringComparison.OrdinalIgnoreCase))
				{
					throw new InvalidOperationException("Only 'new DateTime(...)' is allowed.");
				}

				Expect(TokenType.LeftParen);
				List<Node> args = ParseArguments();
				Expect(TokenType.RightParen);
				return new NewDateTimeNode(args);
			}

			if (_current.Type == TokenType.Identifier)
			{
				string name = _current.Text;
				Next();

				// Function call or variable?
				if (Match(TokenType.LeftParen))
				{
					List<Node> args = ParseArguments();
					Expect(TokenType.RightParen);
					return new FunctionCallNode(name, args);
				}

				return new IdentifierNode(name);
			}

			if (_current.Type == TokenType.Number)
			{
				string raw = _current.Text;
				Next();
				// A dot in the number text selects decimal, otherwise long: 42 is a long and 4.2 a
				// decimal. Text such as 1.2.3 throws FormatException, and digits beyond the long
				// range throw OverflowException.
				if (raw.IndexOf('.') >= 0)
				{
					return new LiteralNode(decimal.Parse(raw, CultureInfo.InvariantCulture));
				}

				return new LiteralNode(long.Parse(raw, CultureInfo.InvariantCulture));
			}

			if (_current.Type == TokenType.String)
			{
				// The tokenizer has already resolved escape sequences, so the text is the literal
				// value.
				string value = _current.Text;
				Next();
				return new LiteralNode(value);
			}

			if (Match(TokenType.True))
			{
				return new LiteralNode(true);
			}

			if (Match(TokenType.False))
			{
				return new LiteralNode(false);
			}

			if (Match(TokenType.Null))
			{
				return new LiteralNode(null);
			}

			// At the end of input the token text is empty, so a dangling operator, as in a +,
			// reports Unexpected token ''.
			throw new InvalidOperationException("Unexpected token '" + _current.Text + "'.");
		}

		private List<Node> ParseArguments()
		{
			var args = new List<Node>();
			// An immediate ')' means no arguments, and the caller consumes it. A trailing comma,
			// as in f(a,), sends ')' into ParseOr and fails in ParsePrimary.
			if (_current.Type == TokenType.RightParen)
			{
				return args;
			}

			args.Add(ParseOr());
			while (Match(TokenType.Comma))
			{
				args.Add(ParseOr());
			}
			return args;
		}

		private bool Match(TokenType type)
		{
			// Consumes the lookahead only on a match and leaves it in place otherwise, so the
			// caller can test another type.
			if (_current.Type == type)
			{
				Next();
				return true;
			}

			return false;
		}

		private Token Expect(TokenType type)
		{
			if (_current.Type != type)
			{
				// The message names the TokenType member, for example RightParen, rather than the
				// character.
				throw new InvalidOperationException(
					string.Format(CultureInfo.InvariantCulture,
						"Expected token '{0}' but found '{1}'.",
						type,
						_current.Text));
			}
			Token token = _current;
			Next();
			return token;
		}

		private void Next()
		{
			_current = _tokenizer.NextToken();
		}
	}
}
