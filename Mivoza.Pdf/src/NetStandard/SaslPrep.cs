/*
 * Checks and rewrites a password string using SaslPrepTables. Each failure throws
 * ArgumentException. The order is: reject chars from one table, delete chars from another, replace
 * chars from propStoreInstance with spaces, apply NFKC normalization, then reject prohibited sets.
 * Last, it checks text direction: chars from filterList and firstUri may not appear together, and
 * text that contains filterList chars must begin and end with one. The later checks run on the
 * normalized text, because normalization can produce chars the input did not contain.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	internal class SaslPrep
	{
		internal static string Prepare(string input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}
			StringBuilder stringBuilder = new StringBuilder(input);
			if (SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.variableToken))
			{
				throw new ArgumentException("Password contains unassigned codepoints.");
			}
			SaslPrep.RemoveAll(stringBuilder, SaslPrepTables.rootSession);
			// Each char found in propStoreInstance becomes a single space, so the length does not
			// change.
			for (int i = 0; i < stringBuilder.Length; i++)
			{
				if (Array.IndexOf<char>(SaslPrepTables.propStoreInstance, stringBuilder[i]) != -1)
				{
					stringBuilder[i] = ' ';
				}
			}
			stringBuilder = new StringBuilder(UnicodeNormalizer.NormalizeNfkc(stringBuilder.ToString()));
			if (SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.propStoreInstance) || SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.activeHandler) || SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.parentQuery) || SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.dataAvailable) || SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.nextContainer) || SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.categoryHandle) || SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.idCount) || SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.parentGenerator) || SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.generatorLength))
			{
				throw new ArgumentException("Password contains prohibited characters.");
			}
			bool flag = SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.filterList);
			bool flag2 = SaslPrep.ContainsAny(stringBuilder, SaslPrepTables.firstUri);
			if (flag && flag2)
			{
				throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
			}
			if (flag)
			{
				// This only runs when a filterList char was found, so the text is not empty and
				// indexing its first and last chars is in range.
				if (!SaslPrep.ContainsAny(stringBuilder[0], SaslPrepTables.filterList) || !SaslPrep.ContainsAny(stringBuilder[stringBuilder.Length - 1], SaslPrepTables.filterList))
				{
					throw new ArgumentException("Password contains an invalid combination or LTR and RTL characters.");
				}
			}
			return stringBuilder.ToString();
		}

		private static bool ContainsAny(StringBuilder text, char[] characters)
		{
			for (int i = 0; i < characters.Length; i++)
			{
				char value = characters[i];
				for (int j = 0; j < text.Length; j++)
				{
					if (value == text[j])
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Each entry of ranges is either one char to match, or two chars that bound an inclusive
		/// range. Entries of any other length are ignored. Example: {'a', 'f'} matches 'c'. Returns
		/// true at the first match.
		/// </summary>
		private static bool ContainsAny(StringBuilder text, char[][] ranges)
		{
			for (int i = 0; i < ranges.Length; i++)
			{
				char[] array = ranges[i];
				if (1 == array.Length)
				{
					char c = array[0];
					for (int j = 0; j < text.Length; j++)
					{
						if (c == text[j])
						{
							return true;
						}
					}
				}
				else if (2 == array.Length)
				{
					char c2 = array[0];
					char c3 = array[1];
					for (int k = 0; k < text.Length; k++)
					{
						if (c2 <= text[k] && c3 >= text[k])
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private static bool ContainsAny(char character, char[][] ranges)
		{
			for (int i = 0; i < ranges.Length; i++)
			{
				char[] array = ranges[i];
				if (1 == array.Length)
				{
					if (character == array[0])
					{
						return true;
					}
				}
				else if (2 == array.Length)
				{
					char c = array[0];
					char c2 = array[1];
					if (c <= character && c2 >= character)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Deletes in place. The index does not advance after a removal, so the char that moves
		/// into that slot is also checked. Example: removing 'a' from "aab" gives "b".
		/// </summary>
		private static void RemoveAll(StringBuilder text, char[] characters)
		{
			for (int i = 0; i < characters.Length; i++)
			{
				char value = characters[i];
				int j = 0;
				while (j < text.Length)
				{
					if (value == text[j])
					{
						text.Remove(j, 1);
					}
					else
					{
						j++;
					}
				}
			}
		}

		private static void RemoveAll(StringBuilder text, char[][] ranges)
		{
			for (int i = 0; i < ranges.Length; i++)
			{
				char[] array = ranges[i];
				if (1 == array.Length)
				{
					char value = array[0];
					int j = 0;
					while (j < text.Length)
					{
						if (value == text[j])
						{
							text.Remove(j, 1);
						}
						else
						{
							j++;
						}
					}
				}
				else if (2 == array.Length)
				{
					char c = array[0];
					char c2 = array[1];
					int k = 0;
					while (k < text.Length)
					{
						if (c <= text[k] && c2 >= text[k])
						{
							text.Remove(k, 1);
						}
						else
						{
							k++;
						}
					}
				}
			}
		}

		private static void ReplaceAll(StringBuilder text, char[] characters, string[] replacements)
		{
			for (int i = 0; i < characters.Length; i++)
			{
				char value = characters[i];
				int j = 0;
				while (j < text.Length)
				{
					if (value == text[j])
					{
						text.Remove(j, 1);
						if (replacements[i] != null)
						{
							text.Insert(j, replacements[i]);
							j += replacements[i].Length - 1;
						}
					}
					else
					{
						j++;
					}
				}
			}
		}
	}
}
