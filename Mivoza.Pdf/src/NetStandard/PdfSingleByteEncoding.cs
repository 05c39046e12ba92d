/*
 * Implements single-byte encodings with two parallel tables: position i of characters holds the
 * text for the byte codes[i], so every lookup finds a position in one table and reads the other.
 * The constructor only allocates the 256 codes, so characters must be set before any lookup.
 */
namespace Mivoza.Pdf.NetStandard
{
	using System;
	using Mivoza.Pdf.Core.Encodings;
	internal class PdfSingleByteEncoding : PdfEncoding
	{
		protected string characters;
		protected byte[] codes;
		internal PdfSingleByteEncoding()
		{
			this.codes = new byte[256];
		}
		/// <summary>
		/// A code not found in codes is ignored; otherwise the character at its position is
		/// replaced by the given text.
		/// </summary>
		internal override void RemoveConfig(int variableToken, string rootSession)
		{
			int index = Array.IndexOf<byte>(this.codes, (byte)variableToken);
			if (index != -1)
			{
				string text = this.characters.Substring(0, index);
				string text2 = this.characters.Substring(index + 1);
				this.characters = text + rootSession + text2;
			}
		}
		/// <summary>
		/// Returns the position in the tables, not the byte code.
		/// </summary>
		internal override int InsertGroup(char variableToken)
		{
			return this.characters.IndexOf(variableToken);
		}
		internal override char[] AllocateCommand(int variableToken)
		{
			int index = Array.IndexOf<byte>(this.codes, (byte)variableToken);
			return new char[]
			{
				this.characters[index]
			};
		}
		internal override byte[] DetachDatabase(string variableToken)
		{
			if (variableToken == null)
			{
				return null;
			}
			byte[] bytes = new byte[variableToken.Length];
			for (int i = 0; i < variableToken.Length; i++)
			{
				int index = this.characters.IndexOf(variableToken[i]);
				byte code;
				// A character missing from the table is written as its own value when it is at
				// most U+00FF and otherwise as a space, so U+0100 becomes 32.
				if (index < 0)
				{
					code = ((variableToken[i] <= 'ÿ') ? ((byte)variableToken[i]) : (byte)32);
				}
				else
				{
					code = this.codes[index];
				}
				bytes[i] = code;
			}
			return bytes;
		}
		/// <summary>
		/// Writes into the caller's buffer only as many bytes as both the text and the buffer allow
		/// and returns that count; null or empty text gives 0.
		/// </summary>
		internal override int DetachDatabase(string variableToken, byte[] rootSession)
		{
			if (string.IsNullOrEmpty(variableToken))
			{
				return 0;
			}
			int count = Math.Min(variableToken.Length, rootSession.Length);
			for (int i = 0; i < count; i++)
			{
				int index = this.characters.IndexOf(variableToken[i]);
				rootSession[i] = ((index >= 0) ? this.codes[index] : ((variableToken[i] <= 'ÿ') ? ((byte)variableToken[i]) : (byte)32));
			}
			return count;
		}
		internal override string HideOptions(byte[] variableToken, int rootSession, int userDataLength)
		{
			if (variableToken == null)
			{
				return null;
			}
			char[] chars = new char[userDataLength];
			for (int i = rootSession; i < rootSession + userDataLength; i++)
			{
				int index = Array.IndexOf<byte>(this.codes, variableToken[i]);
				chars[i - rootSession] = this.characters[index];
			}
			return new string(chars);
		}
		internal override bool SortTextFile(string variableToken)
		{
			if (variableToken != null)
			{
				for (int i = 0; i < variableToken.Length; i++)
				{
					if (this.characters.IndexOf(variableToken[i]) == -1)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
