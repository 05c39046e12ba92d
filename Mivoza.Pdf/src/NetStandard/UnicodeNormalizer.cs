using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	internal class UnicodeNormalizer
	{
		/// <summary>
		/// Unicode Hangul syllable block constants: first syllable, the count per leading consonant
		/// (21 vowels times 28 trailing slots), the leading, vowel and trailing jamo bases, and the
		/// jamo counts 19, 21 and 28.
		/// </summary>
		private const int SyllableBase = 44032;
		private static readonly int SyllablesPerLeading = 588;
		private static readonly int SyllableCount = 19 * SyllablesPerLeading;
		private const int LeadingBase = 4352;
		private const int VowelBase = 4449;
		private const int TrailingBase = 4519;
		private const int LeadingCount = 19;
		private const int VowelCount = 21;
		private const int TrailingCount = 28;

		//Decompose a string, reorder its jamos and recombine them where possible.
		internal static String NormalizeNfkc(String text)
		{
			StringBuilder a = new StringBuilder();

			//Find hangul syllables and break them into their onset, nucleus, and coda.
			for (int i = 0; i < text.Length; ++i)
			{
				char ch = text[i];

				// The range reaches past the last syllable (44032 + 11172 - 1); DecomposeHangul
				// returns the extra characters unchanged.
				if (ch >= UnicodeNormalizer.SyllableBase && ch <= '\uD7AF')
				{
					a.Append(DecomposeHangul(ch));
					continue;
				}

				int loc = FindDecomposition(ch);

				if (loc == -1)
					a.Append(ch); //No change.
				else
					a.Append(CompatibilityDecompositions.Decompositions[loc]);
			}

			ReorderByCombiningClass(a); //Reorder characters.

			//Recombine adjacent characters.
			int p = 0;
			int c1 = 0;
			for (int i = 0; i < a.Length; ++i)
			{
				int nc = GetCombiningClass(a[i]);

				// A mark may join the last starter only if nothing between them has the same
				// nonzero priority, so equal-priority marks block each other.
				if (i > 0 && (p == 0 || p != nc))
				{
					char ch1 = a[c1];
					char ch2 = a[i];

					int com = Compose(ch1, ch2); //Special combinational hangul.

					if (com != -1)
					{
						// The combined result replaces the starter in place and the consumed
						// character is removed.
						a[c1] = (char)(com);
						a.Remove(i, 1);
						// Step back so the character now at this index is checked against the new
						// starter.
						--i;

						if (i == c1)
						{
							p = 0;
						}
						else
						{
							// After removal, the previous character's priority decides whether the
							// next one is blocked.
							p = GetCombiningClass(a[i - 1]);
						}
						continue;
					}
				}

				// Only priority-0 characters can start a combination.
				if (nc == 0)
					c1 = i;

				p = nc;
			}

			return a.ToString();
		}

		//Look up the decomposition index of a character; return -1 when not found.
		private static int FindDecomposition(char c)
		{
			//Binary search
			int lb = 0;
			// The table holds pairs of character and index sorted by character, so the search runs
			// over pair numbers.
			int rb = CompatibilityDecompositionIndex.Entries.Length / 2;
			int nb;

			while (true)
			{
				nb = (lb + rb) / 2;

				int wc = CompatibilityDecompositionIndex.Entries[nb * 2];

				if (c == wc)
					return CompatibilityDecompositionIndex.Entries[nb * 2 + 1];

				// The window has shrunk to one pair that did not match.
				if (nb == lb)
					return -1; //Not found.

				if (c > wc)
				{
					lb = nb;
					continue;
				}
				rb = nb;
			}
		}

		//Returns the ordering priority of a character.
		//Return 0 for no priority.
		private static int GetCombiningClass(char c)
		{
			int hb = c >> 8;
			int lb = c & 0xFF;

			int se = CombiningClasses.BlockRows[hb];

			if (se > -1)
				return CombiningClasses.Classes[se, lb];

			return 0;
		}

		//Reorders characters by their priority.
		private static void ReorderByCombiningClass(StringBuilder text)
		{
			bool ov = false;
			// Passes repeat until one makes no swap; priority-0 characters are never moved and
			// split the runs.
			while (!ov)
			{
				ov = true;
				int lv = 0;
				if (text.Length > 0)
					lv = GetCombiningClass(text[0]);

				for (int lom = 0; lom < text.Length - 1; ++lom)
				{
					int il = GetCombiningClass(text[lom + 1]);

					if (il != 0 && lv > il)
					{
						//Reordering is needed.
						for (int wi = lom + 1; wi > 0; --wi)
						{
							if (GetCombiningClass(text[wi - 1]) <= il)
							{
								//Order is now correct.
								break;
							}

							//Swap.
							char temp = text[wi];
							text[wi] = text[wi - 1];
							text[wi - 1] = temp;
							ov = false;
						}

						// The moved character keeps the higher priority for the next comparison.
						il = lv; //Reset.
					}

					lv = il;
				}
			}
		}

		//Returns the type of a compatibility jamo, or -1 for no match.
		private static int GetJamoType(char c)
		{
			//Get the block.
			if (c >> 8 >= CompositionTables.BlockIndex.Length)
				return -1;

			int bl = CompositionTables.BlockIndex[c >> 8];

			if (bl == -1) return -1; //Not loaded.

			return CompositionTables.JamoTypes[bl, c & 0xFF];
		}

		//Attempt to combine two consecutive hangul characters into a precomposed hangul character.
		//Return -1 for failure.
		private static int Compose(char first, char second)
		{
			int net = ComposeHangul(first, second);

			if (net != -1) return net;

			int ep = GetJamoType(first);
			int mx = GetJamoType(second);

			// Types from generatorAvailable up to captionHandle only combine with one fixed second
			// character from their table row.
			if (ep >= CompositionTables.generatorAvailable && ep < CompositionTables.captionHandle)
			{
				if (second == CompositionTables.rootSession[ep - CompositionTables.generatorAvailable, 0])
				{
					return CompositionTables.rootSession[ep - CompositionTables.generatorAvailable, 1];
				}
				return -1;
			}

			if (mx >= CompositionTables.captionHandle)
			{
				if (first == CompositionTables.userDataLength[mx - CompositionTables.captionHandle, 0])
				{
					return CompositionTables.userDataLength[mx - CompositionTables.captionHandle, 1];
				}
				return -1;
			}

			// Types below propStoreMap combine with types from propStoreMap to generatorAvailable
			// through a lookup grid where 0 means no combination.
			if (ep >= 0 && ep < CompositionTables.propStoreMap && mx >= CompositionTables.propStoreMap && mx < CompositionTables.generatorAvailable)
			{
				char[] arr = CompositionTables.CombinationGrid[ep];

				if (mx - CompositionTables.propStoreMap < arr.Length)
				{
					char sp = arr[mx - CompositionTables.propStoreMap];

					if (sp == 0) return -1;
					return sp;
				}
			}

			return -1;
		}

		//Returns the jamos of a precomposed hangul syllable.
		private static String DecomposeHangul(char c)
		{
			int idx = c - UnicodeNormalizer.SyllableBase;
			if (idx < 0 || idx >= SyllableCount)
				return c.ToString(); //Unaffected.

			StringBuilder res = new StringBuilder();
			// For 44033, idx 1 gives leading 4352, vowel 4449 and trailing 4520.
			int en = UnicodeNormalizer.LeadingBase + idx / SyllablesPerLeading;
			int va = UnicodeNormalizer.VowelBase + idx % SyllablesPerLeading / TrailingCount;
			int stc = UnicodeNormalizer.TrailingBase + idx % TrailingCount;

			res.Append((char)en);
			res.Append((char)va);

			// A trailing value equal to the base means there is no final consonant, so it is left
			// out.
			if (stc != UnicodeNormalizer.TrailingBase)
				res.Append((char)stc);

			return res.ToString();
		}

		//Try to find a precomposed hangul character from two jamos; return -1 on failure.
		private static int ComposeHangul(char first, char second)
		{
			int em = first - UnicodeNormalizer.LeadingBase;
			if (0 <= em)
			{
				if (em < LeadingCount)
				{
					int mm = second - VowelBase;
					if (0 <= mm && mm < VowelCount)
					{
						// For example, leading 4352 and vowel 4449 give 44032.
						return UnicodeNormalizer.SyllableBase + (em * VowelCount + mm) * TrailingCount;
					}
				}
			}

			int li = first - UnicodeNormalizer.SyllableBase;
			// Only syllables with no final consonant take a trailing jamo.
			if (0 <= li && li < UnicodeNormalizer.SyllableCount && li % UnicodeNormalizer.TrailingCount == 0)
			{
				int lst = second - TrailingBase;

				if (0 <= lst && lst <= TrailingCount)
				{
					return first + lst;
				}
			}

			return -1;
		}

	}
}
