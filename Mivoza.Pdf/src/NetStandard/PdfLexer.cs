/*
 * Splits the bytes of a PdfStream into PDF tokens, one token per ReadToken call. ReadToken reads
 * one byte, skips whitespace and comments, and then hands the rest of the token to a reader for
 * numbers, names, literal strings or hex strings. It fills the caller's buffer and returns a
 * ConnectionStack value for the token's kind. Each reader leaves the stream just past what it
 * used. It steps back one byte when it has read ahead into the next token, so the next call starts
 * on the delimiter.
 */
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class PdfLexer
	{
		/// <summary>
		/// The lexer has no position of its own and works at the stream's current position, so any
		/// other code that reads from or seeks in the same stream changes the next token.
		/// </summary>
		private PdfStream stream;

		internal PdfLexer(PdfStream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Tests for ASCII 0-9, A-F and a-f.
		/// </summary>
		internal static bool IsHexDigit(int value)
		{
			return ((value >= 48 && value <= 57) || (value >= 65 && value <= 70)) || (value >= 97 && value <= 102);
		}

		/// <summary>
		/// Returns 0 for a non-hex byte, which is also the value of '0', so callers check
		/// IsHexDigit first. Example: 'F' (70) gives 70 - 65 + 10 = 15.
		/// </summary>
		internal static int HexDigitValue(int value)
		{
			if (value >= 48 && value <= 57)
			{
				return value - 48;
			}
			if (value >= 65 && value <= 70)
			{
				return value - 65 + 10;
			}
			if (value >= 97 && value <= 102)
			{
				return value - 97 + 10;
			}
			return 0;
		}

		/// <summary>
		/// Compares the first length buffer bytes as ASCII against the fixed keywords. An empty or
		/// unmatched word, including any case variant such as "True", gives idCount.
		/// </summary>
		internal static ConnectionStack GetKeywordType(byte[] buffer, int length)
		{
			if (length > 0)
			{
				switch (Encoding.ASCII.GetString(buffer, 0, length))
				{
				case "R":
					return ConnectionStack.userDataLength;
				case "true":
					return ConnectionStack.propStoreMap;
				case "trailer":
					return ConnectionStack.captionHandle;
				case "false":
					return ConnectionStack.generatorAvailable;
				case "null":
					return ConnectionStack.activeHandler;
				case "obj":
					return ConnectionStack.urlHandle;
				case "endobj":
					return ConnectionStack.propStoreInstance;
				case "endstream":
					return ConnectionStack.dataAvailable;
				case "stream":
					return ConnectionStack.parentQuery;
				case "startxref":
					return ConnectionStack.nextContainer;
				case "xref":
					return ConnectionStack.categoryHandle;
				}
			}
			return ConnectionStack.idCount;
		}

		/// <summary>
		/// Reads until the first byte that is not whitespace and steps back over it, so that byte
		/// is read next. At end of stream there is nothing to step back over.
		/// </summary>
		internal void SkipWhitespace()
		{
			int num;
			bool flag;
			do
			{
				num = this.stream.ReadByte();
				flag = PdfSyntaxHelper.IsWhiteSpace(num);
			}
			while (flag);
			if (num != -1)
			{
				this.stream.Seek(-1L, SeekOrigin.Current);
			}
		}

		/// <summary>
		/// Consumes the comment text and the byte that ends the line. After a CR LF pair only the
		/// CR is used, and ReadToken later skips the LF as whitespace.
		/// </summary>
		internal void SkipComment()
		{
			int num;
			do
			{
				num = this.stream.ReadByte();
				if (num == 10)
				{
					break;
				}
			}
			while (num != 13 && num != -1);
		}

		/// <summary>
		/// Example: "-12.5x" writes '-', '1' and '2'. The '.' switches to the fraction loop, which
		/// adds '5', stops at 'x' and steps back over it. The call returns 5 with rootSession. A
		/// first byte that cannot start a number is pushed back, and the call returns 0 with
		/// variableToken.
		/// </summary>
		internal int ReadNumber(byte[] buffer, out ConnectionStack tokenType)
		{
			int num = 0;
			tokenType = ConnectionStack.variableToken;
			bool hasFraction = false;
			bool hasInteger = false;
			int num2 = this.stream.ReadByte();
			if (num2 == 46)
			{
				buffer[num++] = (byte)num2;
				tokenType = ConnectionStack.rootSession;
				hasFraction = true;
			}
			else if (num2 == 43 || num2 == 45 || (num2 >= 48 && num2 <= 57))
			{
				buffer[num++] = (byte)num2;
				hasInteger = true;
			}
			else if (num2 != -1)
			{
				this.stream.Seek(-1L, SeekOrigin.Current);
			}
			if (hasInteger)
			{
				while (num < buffer.Length)
				{
					num2 = this.stream.ReadByte();
					if (num2 == 46)
					{
						buffer[num++] = (byte)num2;
						tokenType = ConnectionStack.rootSession;
						hasFraction = true;
						break;
					}
					if (num2 == 43 || num2 == 45 || (num2 >= 48 && num2 <= 57))
					{
						buffer[num++] = (byte)num2;
					}
					else
					{
						if (num2 != -1)
						{
							this.stream.Seek(-1L, SeekOrigin.Current);
						}
						break;
					}
				}
			}
			// Only digits may follow the '.', and the call stops early once the buffer is full,
			// leaving the remaining digits in the stream.
			if (hasFraction)
			{
				while (num < buffer.Length)
				{
					num2 = this.stream.ReadByte();
					if (num2 >= 48 && num2 <= 57)
					{
						buffer[num++] = (byte)num2;
					}
					else
					{
						if (num2 != -1)
						{
							this.stream.Seek(-1L, SeekOrigin.Current);
						}
						break;
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Reads name bytes after the '/' until a delimiter, whitespace, end of stream or a full
		/// buffer. The delimiter is pushed back, so ReadToken sees it as the start of the next
		/// token.
		/// </summary>
		internal int ReadName(byte[] buffer)
		{
			int num = 0;
			bool flag = false;
			while (num < buffer.Length)
			{
				int num2 = this.stream.ReadByte();
				switch (num2)
				{
				case -1:
					flag = true;
					break;
				case 0:
				case 9:
				case 10:
				case 12:
				case 13:
				case 32:
				case 37:
				case 40:
				case 41:
				case 47:
				case 60:
				case 62:
				case 91:
				case 93:
				case 123:
				case 125:
					this.stream.Seek(-1L, SeekOrigin.Current);
					flag = true;
					break;
				// A '#' followed by two hex digits becomes one byte. Example: "#41" gives (4 << 4)
				// + 1 = 65. The seeks of -2 and -3 below put the whole unread escape back, so the
				// stream again starts at the '#'.
				case 35:
				{
					int high = this.stream.ReadByte();
					if (high == -1)
					{
						if (num + 2 > buffer.Length)
						{
							this.stream.Seek(-1L, SeekOrigin.Current);
							flag = true;
							break;
						}
						buffer[num++] = 35;
						buffer[num++] = (byte)high;
						flag = true;
					}
					else if (!PdfLexer.IsHexDigit(high))
					{
						// A '#' not followed by a hex digit is kept literally. Two or three bytes
						// are written per escape; if they do not fit, the escape is returned to
						// the stream and the name ends.
						if (num + 2 > buffer.Length)
						{
							this.stream.Seek(-2L, SeekOrigin.Current);
							flag = true;
							break;
						}
						buffer[num++] = 35;
						buffer[num++] = (byte)high;
					}
					else
					{
						int low = this.stream.ReadByte();
						if (low == -1)
						{
							if (num + 2 > buffer.Length)
							{
								this.stream.Seek(-2L, SeekOrigin.Current);
								flag = true;
								break;
							}
							buffer[num++] = 35;
							buffer[num++] = (byte)high;
							flag = true;
						}
						else if (!PdfLexer.IsHexDigit(low))
						{
							if (num + 3 > buffer.Length)
							{
								this.stream.Seek(-3L, SeekOrigin.Current);
								flag = true;
								break;
							}
							buffer[num++] = 35;
							buffer[num++] = (byte)high;
							buffer[num++] = (byte)low;
						}
						else
						{
							buffer[num++] = (byte)((PdfLexer.HexDigitValue(high) << 4) + PdfLexer.HexDigitValue(low));
						}
					}
					break;
				}
				default:
					buffer[num++] = (byte)num2;
					break;
				}
				if (flag)
				{
					break;
				}
			}
			return num;
		}

		/// <summary>
		/// Called after the opening '(' has been read, so depth starts at 1. Nested parentheses are
		/// copied into the buffer, and the string ends at the ')' that brings depth back to 0. That
		/// parenthesis is consumed but not stored.
		/// </summary>
		internal int ReadLiteralString(byte[] buffer)
		{
			int num = 0;
			int depth = 1;
			while (num < buffer.Length)
			{
				int num2 = this.stream.ReadByte();
				switch (num2)
				{
				case -1:
					return num;
				case 40:
					depth++;
					buffer[num++] = (byte)num2;
					break;
				case 41:
					depth--;
					if (depth == 0)
					{
						return num;
					}
					buffer[num++] = (byte)num2;
					break;
				// A backslash before a line break drops both, so the string continues on the next
				// line. A CR may be followed by an LF, which is also dropped.
				case 92:
					num2 = this.stream.ReadByte();
					switch (num2)
					{
					case -1:
						return num;
					case 10:
						break;
					case 13:
						num2 = this.stream.ReadByte();
						if (num2 != 10 && num2 != -1)
						{
							this.stream.Seek(-1L, SeekOrigin.Current);
						}
						break;
					case 98:
						buffer[num++] = 8;
						break;
					case 102:
						buffer[num++] = 12;
						break;
					case 110:
						buffer[num++] = 10;
						break;
					case 114:
						buffer[num++] = 13;
						break;
					case 116:
						buffer[num++] = 9;
						break;
					case 48:
					case 49:
					case 50:
					case 51:
					case 52:
					case 53:
					case 54:
					case 55:
					case 56:
					case 57:
					{
						// Up to three digits are read, and the first byte that is not a digit is
						// pushed back. Example: "\101" gives (1 * 8 + 0) * 8 + 1 = 65. The cast
						// keeps the low 8 bits, so "\777" (511) is stored as 255.
						int code = num2 - 48;
						num2 = this.stream.ReadByte();
						if (num2 >= 48 && num2 <= 57)
						{
							code = code * 8 + (num2 - 48);
							num2 = this.stream.ReadByte();
							if (num2 >= 48 && num2 <= 57)
							{
								code = code * 8 + (num2 - 48);
							}
							else if (num2 != -1)
							{
								this.stream.Seek(-1L, SeekOrigin.Current);
							}
						}
						else if (num2 != -1)
						{
							this.stream.Seek(-1L, SeekOrigin.Current);
						}
						buffer[num++] = (byte)code;
						break;
					}
					default:
						buffer[num++] = (byte)num2;
						break;
					}
					break;
				default:
					buffer[num++] = (byte)num2;
					break;
				}
			}
			return 0;
		}

		/// <summary>
		/// Skips every byte that is not a hex digit, such as whitespace, and stops at '&gt;', which
		/// is consumed. Digits are paired, the first being the high nibble: "&lt;4 1&gt;" gives one
		/// byte, 0x41.
		/// </summary>
		internal int ReadHexString(byte[] buffer)
		{
			int num = 0;
			bool flag = false;
			int num2 = 0;
			while (num < buffer.Length)
			{
				int num3 = this.stream.ReadByte();
				if (num3 == -1 || num3 == 62)
				{
					return num;
				}
				if (PdfLexer.IsHexDigit(num3))
				{
					if (flag)
					{
						buffer[num] = (byte)(num2 * 16 + PdfLexer.HexDigitValue(num3));
						num++;
					}
					else
					{
						num2 = PdfLexer.HexDigitValue(num3);
					}
					flag = !flag;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns the byte count for strings, names and numbers. Delimiter tokens return 0. A
		/// stray ')' or a single '&gt;' returns -1 with generatorLength.
		/// </summary>
		internal int ReadToken(byte[] buffer, out ConnectionStack tokenType)
		{
			int num = 0;
			while (true)
			{
				int num2 = this.stream.ReadByte();
				switch (num2)
				{
				case -1:
					tokenType = ConnectionStack.parentGenerator;
					return num;
				case 0:
				case 9:
				case 10:
				case 12:
				case 13:
				case 32:
					// Whitespace and comments leave no token, so the loop continues to the next
					// byte.
					this.SkipWhitespace();
					break;
				case 37:
					this.SkipComment();
					break;
				case 40:
					num = this.ReadLiteralString(buffer);
					tokenType = ConnectionStack.generator;
					return num;
				case 41:
					tokenType = ConnectionStack.generatorLength;
					return -1;
				case 43:
				case 45:
				case 46:
				case 48:
				case 49:
				case 50:
				case 51:
				case 52:
				case 53:
				case 54:
				case 55:
				case 56:
				case 57:
					// Steps back so ReadNumber sees the sign, the '.' or the first digit.
					this.stream.Seek(-1L, SeekOrigin.Current);
					num = this.ReadNumber(buffer, out tokenType);
					return num;
				case 47:
					num = this.ReadName(buffer);
					tokenType = ConnectionStack.reasonHeader;
					return num;
				// Tells "<<" apart from the start of a hex string by one byte of lookahead. For a
				// hex string that byte is pushed back.
				case 60:
					num2 = this.stream.ReadByte();
					if (num2 == 60)
					{
						tokenType = ConnectionStack.filterList;
					}
					else
					{
						this.stream.Seek(-1L, SeekOrigin.Current);
						num = this.ReadHexString(buffer);
						tokenType = ConnectionStack.generator;
					}
					return num;
				case 62:
					num2 = this.stream.ReadByte();
					if (num2 == 62)
					{
						tokenType = ConnectionStack.firstUri;
						return num;
					}
					tokenType = ConnectionStack.generatorLength;
					return -1;
				case 91:
					tokenType = ConnectionStack.sessionCollection;
					return num;
				case 93:
					tokenType = ConnectionStack.nextVersion;
					return num;
				case 123:
					tokenType = ConnectionStack.captionInstance;
					return num;
				case 125:
					tokenType = ConnectionStack.activeAddress;
					return num;
				// The byte cannot be a delimiter, because every delimiter has its own case. It is
				// pushed back and read as a bare word, which is then checked against the keywords.
				default:
					this.stream.Seek(-1L, SeekOrigin.Current);
					num = this.ReadName(buffer);
					tokenType = PdfLexer.GetKeywordType(buffer, num);
					return num;
				}
			}
		}
	}
}
