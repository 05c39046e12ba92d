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
		private const int variableToken = 44032;
		private static readonly int propStoreInstance = 588;
		private static readonly int activeHandler = 19 * propStoreInstance;
		private const int rootSession = 4352;
		private const int userDataLength = 4449;
		private const int propStoreMap = 4519;
		private const int generatorAvailable = 19;
		private const int captionHandle = 21;
		private const int urlHandle = 28;

		//Decompose a string, reorder its jamos and recombine them where possible.
		internal static String NormalizeNfkc(String variableToken)
		{
			StringBuilder a = new StringBuilder();

			//Find hangul syllables and break them into their onset, nucleus, and coda.
			for (int i = 0; i < variableToken.Length; ++i)
			{
				char ch = variableToken[i];

				// The range reaches past the last syllable (44032 + 11172 - 1); SortTextFile
				// returns the extra characters unchanged.
				if (ch >= UnicodeNormalizer.variableToken && ch <= '\uD7AF')
				{
					a.Append(SortTextFile(ch));
					continue;
				}

				int loc = AllocateCommand(ch);

				if (loc == -1)
					a.Append(ch); //No change.
				else
					a.Append(CompatibilityDecompositions.variableToken[loc]);
			}

			HideOptions(a); //Reorder characters.

			//Recombine adjacent characters.
			int p = 0;
			int c1 = 0;
			for (int i = 0; i < a.Length; ++i)
			{
				int nc = DetachDatabase(a[i]);

				// A mark may join the last starter only if nothing between them has the same
				// nonzero priority, so equal-priority marks block each other.
				if (i > 0 && (p == 0 || p != nc))
				{
					char ch1 = a[c1];
					char ch2 = a[i];

					int com = ResolveMemory(ch1, ch2); //Special combinational hangul.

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
							p = DetachDatabase(a[i - 1]);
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
		private static int AllocateCommand(char variableToken)
		{
			//Binary search
			int lb = 0;
			// The table holds pairs of character and index sorted by character, so the search runs
			// over pair numbers.
			int rb = CompatibilityDecompositionIndex.variableToken.Length / 2;
			int nb;

			while (true)
			{
				nb = (lb + rb) / 2;

				int wc = CompatibilityDecompositionIndex.variableToken[nb * 2];

				if (variableToken == wc)
					return CompatibilityDecompositionIndex.variableToken[nb * 2 + 1];

				// The window has shrunk to one pair that did not match.
				if (nb == lb)
					return -1; //Not found.

				if (variableToken > wc)
				{
					lb = nb;
					continue;
				}
				rb = nb;
			}
		}

		//Returns the ordering priority of a character.
		//Return 0 for no priority.
		private static int DetachDatabase(char variableToken)
		{
			int hb = variableToken >> 8;
			int lb = variableToken & 0xFF;

			int se = CombiningClasses.rootSession[hb];

			if (se > -1)
				return CombiningClasses.variableToken[se, lb];

			return 0;
		}

		//Reorders characters by their priority.
		private static void HideOptions(StringBuilder variableToken)
		{
			bool ov = false;
			// Passes repeat until one makes no swap; priority-0 characters are never moved and
			// split the runs.
			while (!ov)
			{
				ov = true;
				int lv = 0;
				if (variableToken.Length > 0)
					lv = DetachDatabase(variableToken[0]);

				for (int lom = 0; lom < variableToken.Length - 1; ++lom)
				{
					int il = DetachDatabase(variableToken[lom + 1]);

					if (il != 0 && lv > il)
					{
						//Reordering is needed.
						for (int wi = lom + 1; wi > 0; --wi)
						{
							if (DetachDatabase(variableToken[wi - 1]) <= il)
							{
								//Order is now correct.
								break;
							}

							//Swap.
							char temp = variableToken[wi];
							variableToken[wi] = variableToken[wi - 1];
							variableToken[wi - 1] = temp;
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
		private static int RemoveConfig(char variableToken)
		{
			//Get the block.
			if (variableToken >> 8 >= CompositionTables.urlHandle.Length)
				return -1;

			int bl = CompositionTables.urlHandle[variableToken >> 8];

			if (bl == -1) return -1; //Not loaded.

			return CompositionTables.propStoreInstance[bl, variableToken & 0xFF];
		}

		//Attempt to combine two consecutive hangul characters into a precomposed hangul character.
		//Return -1 for failure.
		private static int ResolveMemory(char variableToken, char rootSession)
		{
			int net = FreePlugin(variableToken, rootSession);

			if (net != -1) return net;

			int ep = RemoveConfig(variableToken);
			int mx = RemoveConfig(rootSession);

			// Types from generatorAvailable up to captionHandle only combine with one fixed second
			// character from their table row.
			if (ep >= CompositionTables.generatorAvailable && ep < CompositionTables.captionHandle)
			{
				if (rootSession == CompositionTables.rootSession[ep - CompositionTables.generatorAvailable, 0])
				{
					return CompositionTables.rootSession[ep - CompositionTables.generatorAvailable, 1];
				}
				return -1;
			}

			if (mx >= CompositionTables.captionHandle)
			{
				if (variableToken == CompositionTables.userDataLength[mx - CompositionTables.captionHandle, 0])
				{
					return CompositionTables.userDataLength[mx - CompositionTables.captionHandle, 1];
				}
				return -1;
			}

			// Types below propStoreMap combine with types from propStoreMap to generatorAvailable
			// through a lookup grid where 0 means no combination.
			if (ep >= 0 && ep < CompositionTables.propStoreMap && mx >= CompositionTables.propStoreMap && mx < CompositionTables.generatorAvailable)
			{
				char[] arr = CompositionTables.variableToken[ep];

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
		private static String SortTextFile(char variableToken)
		{
			int idx = variableToken - UnicodeNormalizer.variableToken;
			if (idx < 0 || idx >= activeHandler)
				return variableToken.ToString(); //Unaffected.

			StringBuilder res = new StringBuilder();
			// For 44033, idx 1 gives leading 4352, vowel 4449 and trailing 4520.
			int en = UnicodeNormalizer.rootSession + idx / propStoreInstance;
			int va = UnicodeNormalizer.userDataLength + idx % propStoreInstance / urlHandle;
			int stc = UnicodeNormalizer.propStoreMap + idx % urlHandle;

			res.Append((char)en);
			res.Append((char)va);

			// A trailing value equal to the base means there is no final consonant, so it is left
			// out.
			if (stc != UnicodeNormalizer.propStoreMap)
				res.Append((char)stc);

			return res.ToString();
		}

		//Try to find a precomposed hangul character from two jamos; return -1 on failure.
		private static int FreePlugin(char variableToken, char rootSession)
		{
			int em = variableToken - UnicodeNormalizer.rootSession;
			if (0 <= em)
			{
				if (em < generatorAvailable)
				{
					int mm = rootSession - userDataLength;
					if (0 <= mm && mm < captionHandle)
					{
						// For example, leading 4352 and vowel 4449 give 44032.
						return UnicodeNormalizer.variableToken + (em * captionHandle + mm) * urlHandle;
					}
				}
			}

			int li = variableToken - UnicodeNormalizer.variableToken;
			// Only syllables with no final consonant take a trailing jamo.
			if (0 <= li && li < UnicodeNormalizer.activeHandler && li % UnicodeNormalizer.urlHandle == 0)
			{
				int lst = rootSession - propStoreMap;

				if (0 <= lst && lst <= urlHandle)
				{
					return variableToken + lst;
				}
			}

			return -1;
		}

	}
}
