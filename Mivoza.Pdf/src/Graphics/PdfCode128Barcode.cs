/*
 * Encodes data as Code128 by choosing code set A, B or C for each stretch of input, rebuilding
 * symbolTable on every GetDataToEncode call. That method clears the table and copies start, stop,
 * switch and data entries from new instances of the three single-set barcode classes. Each data
 * symbol and the checksum get a unique key from GetVirtualSymbol, so equal or repeated characters
 * from different sets fit in one table, and the returned string is that key sequence. It also sums
 * the checksum and saves checkSumOffset. GetCheckSumSymbols calls GetDataToEncode again and uses
 * that offset to turn its own recomputed sum into the checksum's key.
 */
using System;
using System.Text;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a Code128 barcode that switches between code sets A, B and C as needed.
	/// </summary>
	public class PdfCode128Barcode : Pdf1DBarcode
	{
		/// <summary>
		/// Indicates whether barcode type switches are used inside barcode.
		/// </summary>
		protected bool isMixedBarcode;

		/// <summary>
		/// Offset between the virtual checksum symbol and the checksum value.
		/// </summary>
		private int checkSumOffset;

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCode128Barcode"/> class.
		/// </summary>
		public PdfCode128Barcode()
		{
			// default quiet zone for Code128 barcode.
			QuietZones.Left = QuietZones.Right = 10;

			// The set B subclass sets this back to false after this constructor runs.
			// GetCheckSumSymbols reads it to choose between adding checkSumOffset and calling
			// GetSymbolByValue.
			isMixedBarcode = true;
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCode128Barcode"/> class and sets barcode data.
		/// </summary>
		/// <param name="data">Barcode data.</param>
		public PdfCode128Barcode(string data)
			: this()
		{
			// Assigned after this(), so the quiet zones and isMixedBarcode are already set when
			// the Data setter runs.
			Data = data;
		}

		/// <summary>
		/// Initializes instance of the <see cref="PdfCode128Barcode"/> class.
		/// </summary>
		protected override void Initialize()
		{
			stopSymbol = '\u00FF';
            allowedSymbols = "\0\x0001\x0002\x0003\x0004\x0005\x0006\x0007\x0008\x0009\x000A\x000B\x000C\x000D\x000E\x000F\x0010\x0011\x0012\x0013\x0014\x0015\x0016\x0017\x0018\x0019\x001A\x001B\x001C\x001D\x001E\x001F !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x007F\u00F0\u00F1\u00F2\u00F3\u00F4";
			intercharacterGapSize = 0;

			enableCheckSum = true;
			showCheckSum = false;
		}

		/// <summary>
		/// Returns the checksum symbols.
		/// </summary>
		/// <returns>Array of checksum symbols.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			// When checksums are off, the result is null rather than an empty array.
			if (enableCheckSum)
			{
				// This call is not read-only: in this class it clears and rebuilds symbolTable and
				// resets checkSumOffset, so the lookups below see the keys it just produced.
				string dataToEncode = GetDataToEncode(data);
				// The start value is added unweighted. In mixed mode, symbolTable[startSymbol] is
				// the entry GetDataToEncode copied from the chosen set.
				int weightedSum = symbolTable[startSymbol].SymbolValue;
				for (int i = 0; i < dataToEncode.Length; i++)
				{
					// A character without an entry adds nothing but still uses up its position,
					// since i advances regardless.
					if (symbolTable.ContainsKey(dataToEncode[i]))
					{
						// The weight is the 1-based position, matching the index counter in
						// GetDataToEncode, so switch symbols count as positions too.
						weightedSum += symbolTable[dataToEncode[i]].SymbolValue * (i+1);
					}
				}

				// For example, in set B, start 104 plus 'A' and 'B' (values 33 and 34) gives 104 +
				// 33 + 68 = 205, and 205 % 103 = 102.
				weightedSum = weightedSum % 103;

				char checkSum = '\0';

				if (isMixedBarcode)
				{
					// GetDataToEncode set checkSumOffset to gIndex minus the same sum, so adding
					// it back yields gIndex, the key under which the checksum symbol was stored.
					// In the "AB" example, gIndex is 'f' (102) and the offset is 0, because no key
					// 'f' existed yet.
					checkSum = (char)(weightedSum + checkSumOffset);
				}
				else
				{
					// Without virtual keys, the checksum is the table's own character for that
					// value.
					checkSum = GetSymbolByValue(weightedSum);
				}

				return new char[] { checkSum };
			}

			return null;
		}

		/// <summary>
		/// Converts the original data to the symbols to encode and sets the start, checksum and stop symbols.
		/// </summary>
		/// <param name="originalData">Original barcode data.</param>
		/// <returns>Data to encode.</returns>
		protected override string GetDataToEncode(string originalData)
		{
			int weightedSum = 0;

			// Fresh single-set instances on each call supply every entry copied below; only this
			// object's symbolTable is written.
			BarcodeSymbol symbol = null;

			PdfCode128ABarcode aBarcode = new PdfCode128ABarcode();
			PdfCode128BBarcode bBarcode = new PdfCode128BBarcode();
			PdfCode128CBarcode cBarcode = new PdfCode128CBarcode();

			// Every call starts from an empty table, so symbolTable only describes the data most
			// recently passed here.
			symbolTable.Clear();

			// Empty data gets only the set A start and stop entries plus an entry under '\0'.
			// checkSumOffset is not updated on this path.
			if (string.IsNullOrEmpty(originalData))
			{
				startSymbol = aBarcode.StartSymbol;
				symbolTable[aBarcode.StartSymbol] = aBarcode.SymbolTable[aBarcode.StartSymbol];

				stopSymbol = aBarcode.StopSymbol;
				symbolTable[aBarcode.StopSymbol] = aBarcode.SymbolTable[aBarcode.StopSymbol];

				symbolTable['\0'] = aBarcode.SymbolTable['\0'];

				return "";
			}
			else if (originalData.Length == 1)
			{
				// A single character uses set A if set A's list contains it, otherwise set B. It
				// is stored and returned under its real key rather than a virtual one.
				if (aBarcode.AllowedSymbols.IndexOf(originalData[0]) != -1)
				{
					// 103 is the start value this method uses for set A. It is added unweighted,
					// and the lone character has weight 1.
					weightedSum = 103;

					startSymbol = aBarcode.StartSymbol;
					symbolTable[aBarcode.StartSymbol] = aBarcode.SymbolTable[aBarcode.StartSymbol];

					stopSymbol = aBarcode.StopSymbol;
					symbolTable[aBarcode.StopSymbol] = aBarcode.SymbolTable[aBarcode.StopSymbol];

					symbolTable[originalData[0]] = aBarcode.SymbolTable[originalData[0]];
					symbol = aBarcode.SymbolTable[originalData[0]];
					// For example, a character of value 33 gives (103 + 33) % 103 = 33.
					weightedSum = (weightedSum + symbol.SymbolValue) % 103;

					char symbol1 = aBarcode.GetSymbolByValue(weightedSum);

					// The checksum key is made distinct from the start, stop and data keys already
					// in the table, and the offset lets GetCheckSumSymbols rebuild it from the
					// sum.
					char mIndex = GetVirtualSymbol((char)(weightedSum));
					checkSumOffset = (int)mIndex - weightedSum;
					symbolTable[mIndex] = aBarcode.SymbolTable[symbol1];

					return originalData;
				}
				else
				{
					weightedSum = 104;

					startSymbol = bBarcode.StartSymbol;
					symbolTable[bBarcode.StartSymbol] = bBarcode.SymbolTable[bBarcode.StartSymbol];

					stopSymbol = bBarcode.StopSymbol;
					symbolTable[bBarcode.StopSymbol] = bBarcode.SymbolTable[bBarcode.StopSymbol];

					symbolTable[originalData[0]] = bBarcode.SymbolTable[originalData[0]];
					symbol = bBarcode.SymbolTable[originalData[0]];
					weightedSum = (weightedSum + symbol.SymbolValue) % 103;

					char symbol1 = bBarcode.GetSymbolByValue(weightedSum);

					char mIndex = GetVirtualSymbol((char)(weightedSum));
					checkSumOffset = (int)mIndex - weightedSum;
					symbolTable[mIndex] = bBarcode.SymbolTable[symbol1];

					return originalData;
				}
			}

			// barcodetype holds the active set as "A", "B" or "C". position is the next unread
			// input index, and index is the next checksum weight, which counts every appended
			// symbol including switches.
			string barcodetype = "";
			int position = 0;

			StringBuilder dataToEncode = new StringBuilder();
			int index = 1;

			// Picks the starting set from the first two characters: two digits start in C;
			// otherwise both in set B, both in set A, or the first in set B; otherwise A. Only
			// this opening needs just two digits for C; later switches to C need four.
			if (Char.IsDigit(originalData[0]) && Char.IsDigit(originalData[1]))
			{
				barcodetype = "C";
				weightedSum = 105;

				startSymbol = cBarcode.StartSymbol;
				symbolTable[cBarcode.StartSymbol] = cBarcode.SymbolTable[cBarcode.StartSymbol];

				// Turns two ASCII digits into one character whose code is the pair's number, used
				// as the key into set C's table. For example, "12" gives (49-48)*10 + (50-48) =
				// 12.
				char digitPair = (char)(((int)originalData[0] - 48) * 10 + (int)originalData[1] - 48);
				char pIndex = GetVirtualSymbol(digitPair);
				symbolTable[pIndex] = cBarcode.SymbolTable[digitPair];
				dataToEncode.Append(pIndex);

				// The pair is one symbol, so position moves by 2 but the weight index moves by
				// only 1.
				position += 2;
				symbol = cBarcode.SymbolTable[digitPair];
				weightedSum += symbol.SymbolValue * index;
				index++;
			}
			else if (bBarcode.AllowedSymbols.IndexOf(originalData[0]) != -1 && bBarcode.AllowedSymbols.IndexOf(originalData[1]) != -1)
			{
				barcodetype = "B";
				weightedSum = 104;

				startSymbol = bBarcode.StartSymbol;
				symbolTable[bBarcode.StartSymbol] = bBarcode.SymbolTable[bBarcode.StartSymbol];

				char pIndex = GetVirtualSymbol(originalData[0]);
				symbolTable[pIndex] = bBarcode.SymbolTable[originalData[0]];
				dataToEncode.Append(pIndex);

				pIndex = GetVirtualSymbol(originalData[1]);
				symbolTable[pIndex] = bBarcode.SymbolTable[originalData[1]];
				dataToEncode.Append(pIndex);

				position += 2;
				symbol = bBarcode.SymbolTable[originalData[0]];
				weightedSum += symbol.SymbolValue * index;
				index++;
				symbol = bBarcode.SymbolTable[originalData[1]];
				weightedSum += symbol.SymbolValue * index;
				index++;
			}
			else if (aBarcode.AllowedSymbols.IndexOf(originalData[0]) != -1 && aBarcode.AllowedSymbols.IndexOf(originalData[1]) != -1)
			{
				barcodetype = "A";
				weightedSum = 103;

				startSymbol = aBarcode.StartSymbol;
				symbolTable[aBarcode.StartSymbol] = aBarcode.SymbolTable[aBarcode.StartSymbol];

				char pIndex = GetVirtualSymbol(originalData[0]);
				symbolTable[pIndex] = aBarcode.SymbolTable[originalData[0]];
				dataToEncode.Append(pIndex);

				pIndex = GetVirtualSymbol(originalData[1]);
				symbolTable[pIndex] = aBarcode.SymbolTable[originalData[1]];
				dataToEncode.Append(pIndex);

				position += 2;
				symbol = aBarcode.SymbolTable[originalData[0]];
				weightedSum += symbol.SymbolValue * index;
				index++;
				symbol = aBarcode.SymbolTable[originalData[1]];
				weightedSum += symbol.SymbolValue * index;
				index++;
			}
			else if (bBarcode.AllowedSymbols.IndexOf(originalData[0]) != -1)
			{
				barcodetype = "B";
				weightedSum = 104;

				startSymbol = bBarcode.StartSymbol;
				symbolTable[bBarcode.StartSymbol] = bBarcode.SymbolTable[bBarcode.StartSymbol];

				char pIndex = GetVirtualSymbol(originalData[0]);
				symbolTable[pIndex] = bBarcode.SymbolTable[originalData[0]];
				dataToEncode.Append(pIndex);

				position++;
				symbol = bBarcode.SymbolTable[originalData[0]];
				weightedSum += symbol.SymbolValue * index;
				index++;
			}
			else
			{
				barcodetype = "A";
				weightedSum = 103;

				startSymbol = aBarcode.StartSymbol;
				symbolTable[aBarcode.StartSymbol] = aBarcode.SymbolTable[aBarcode.StartSymbol];

				char pIndex = GetVirtualSymbol(originalData[0]);
				symbolTable[pIndex] = aBarcode.SymbolTable[originalData[0]];
				dataToEncode.Append(pIndex);

				position++;
				symbol = aBarcode.SymbolTable[originalData[0]];
				weightedSum += symbol.SymbolValue * index;
				index++;
			}

			// Each pass either consumes input, or appends a switch symbol and continues without
			// advancing, so the next pass reads the same character in the new set.
			while (position < originalData.Length)
			{
				if (barcodetype == "A")
				{
					// Counts the digit run starting at position; a run of four or more triggers a
					// switch to set C.
					int consecutiveDigitsCount = 0;

					for (int i = 0; (position + i) < originalData.Length; i++)
					{
						if (Char.IsDigit(originalData[position + i]))
						{
							consecutiveDigitsCount++;
						}
						else
						{
							break;
						}
					}

					if (consecutiveDigitsCount >= 4)
					{
						barcodetype = "C";
						// Switch symbols are appended under their literal characters, not virtual
						// keys. The table keeps one entry per switch character, and a later copy
						// from another set replaces it.
						dataToEncode.Append('ü');
						symbolTable['ü'] = aBarcode.SymbolTable['ü'];

						symbol = aBarcode.SymbolTable['ü'];
						weightedSum += symbol.SymbolValue * index;
						index++;

						continue;
					}
					else if (aBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
					{
						char pIndex = GetVirtualSymbol(originalData[position]);
						dataToEncode.Append(pIndex);
						symbolTable[pIndex] = aBarcode.SymbolTable[originalData[position]];

						symbol = aBarcode.SymbolTable[originalData[position]];
						weightedSum += symbol.SymbolValue * index;
						index++;

						position++;
					}
					else if (bBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
					{
						// Latches to set B only when the next character also fits set B. A lone
						// set B character is instead preceded by 'ô' and taken from set B's table
						// while the active set stays A, and both symbols take a weight.
						if (position + 1 < originalData.Length && bBarcode.AllowedSymbols.IndexOf(originalData[position + 1]) != -1)
						{
							barcodetype = "B";
							dataToEncode.Append('û');
							symbolTable['û'] = aBarcode.SymbolTable['û'];

							symbol = aBarcode.SymbolTable['û'];
							weightedSum += symbol.SymbolValue * index;
							index++;

							continue;
						}

						dataToEncode.Append('ô');
						symbolTable['ô'] = aBarcode.SymbolTable['ô'];

						char pIndex = GetVirtualSymbol(originalData[position]);
						dataToEncode.Append(pIndex);
						symbolTable[pIndex] = bBarcode.SymbolTable[originalData[position]];

						symbol = aBarcode.SymbolTable['ô'];
						weightedSum += symbol.SymbolValue * index;
						index++;
						symbol = bBarcode.SymbolTable[originalData[position]];
						weightedSum += symbol.SymbolValue * index;
						index++;

						position++;
					}
				}
				else if (barcodetype == "B")
				{
					int consecutiveDigitsCount = 0;

					for (int i = 0; (position + i) < originalData.Length; i++)
					{
						if (Char.IsDigit(originalData[position + i]))
						{
							consecutiveDigitsCount++;
						}
						else
						{
							break;
						}
					}

					if (consecutiveDigitsCount >= 4)
					{
						barcodetype = "C";
						dataToEncode.Append('ü');
						symbolTable['ü'] = bBarcode.SymbolTable['ü'];

						symbol = bBarcode.SymbolTable['ü'];
						weightedSum += symbol.SymbolValue * index;
						index++;

						continue;
					}
					else if (bBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
					{
						char pIndex = GetVirtualSymbol(originalData[position]);
						dataToEncode.Append(pIndex);
						symbolTable[pIndex] = bBarcode.SymbolTable[originalData[position]];

						symbol = bBarcode.SymbolTable[originalData[position]];
						weightedSum += symbol.SymbolValue * index;
						index++;

						position++;
					}
					else if (aBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
					{
						// Mirrors the set A branch: two set A characters latch with 'ú', while a
						// single one is shifted with 'ô'.
						if (position + 1 < originalData.Length && aBarcode.AllowedSymbols.IndexOf(originalData[position + 1]) != -1)
						{
							barcodetype = "A";
							dataToEncode.Append('ú');
							symbolTable['ú'] = bBarcode.SymbolTable['ú'];

							symbol = bBarcode.SymbolTable['ú'];
							weightedSum += symbol.SymbolValue * index;
							index++;

							continue;
						}

						dataToEncode.Append('ô');
						symbolTable['ô'] = bBarcode.SymbolTable['ô'];

						char pIndex = GetVirtualSymbol(originalData[position]);
						dataToEncode.Append(pIndex);
						symbolTable[pIndex] = aBarcode.SymbolTable[originalData[position]];

						symbol = bBarcode.SymbolTable['ô'];
						weightedSum += symbol.SymbolValue * index;
						index++;
						symbol = aBarcode.SymbolTable[originalData[position]];
						weightedSum += symbol.SymbolValue * index;
						index++;

						position++;
					}
				}
				else if (barcodetype == "C")
				{
					// In set C, two digits become one symbol. For example, "12345" reached from
					// set A gives 'ü', then 12 and 34, then '5' has no partner, so the code emits
					// 'û' and encodes '5' in set B.
					if (position + 1 < originalData.Length && Char.IsDigit(originalData[position]) && Char.IsDigit(originalData[position + 1]))
					{
						char digitPair = (char)(((int)originalData[position] - 48) * 10 + (int)originalData[position+1] - 48);
						char pIndex = GetVirtualSymbol(digitPair);
						symbolTable[pIndex] = cBarcode.SymbolTable[digitPair];
						dataToEncode.Append(pIndex);

						position += 2;
						symbol = cBarcode.SymbolTable[digitPair];
						weightedSum += symbol.SymbolValue * index;
						index++;

						continue;
					}

					// Leaving C for B takes two set B characters in a row, and this is checked
					// before set A.
					if (position + 1 < originalData.Length && bBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1 && bBarcode.AllowedSymbols.IndexOf(originalData[position + 1]) != -1)
					{
						barcodetype = "B";
						dataToEncode.Append('û');
						symbolTable['û'] = cBarcode.SymbolTable['û'];

						symbol = cBarcode.SymbolTable['û'];
						weightedSum += symbol.SymbolValue * index;
						index++;

						continue;
					}

					if (position + 1 < originalData.Length && aBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1 && aBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
					{
						barcodetype = "A";
						dataToEncode.Append('ú');
						symbolTable['ú'] = cBarcode.SymbolTable['ú'];

						symbol = cBarcode.SymbolTable['ú'];
						weightedSum += symbol.SymbolValue * index;
						index++;

						continue;
					}

					// With no pair available, set B is preferred when its list holds the
					// character, else set A. Neither branch advances position, so the next pass
					// encodes the character in the new set.
					if (bBarcode.AllowedSymbols.IndexOf(originalData[position]) != -1)
					{
						barcodetype = "B";
						dataToEncode.Append('û');
						symbolTable['û'] = cBarcode.SymbolTable['û'];

						symbol = cBarcode.SymbolTable['û'];
						weightedSum += symbol.SymbolValue * index;
						index++;
					}
					else
					{
						barcodetype = "A";
						dataToEncode.Append('ú');
						symbolTable['ú'] = cBarcode.SymbolTable['ú'];

						symbol = cBarcode.SymbolTable['ú'];
						weightedSum += symbol.SymbolValue * index;
						index++;
					}
				}
			}

			// The final checksum value lies in 0 to 102. It is computed here so its key can be
			// reserved before the stop entry is added.
			weightedSum %= 103;

			// The checksum symbol is always copied by value from set A's table, whichever set is
			// active.
			char checkSymbol = aBarcode.GetSymbolByValue(weightedSum);
			char gIndex = GetVirtualSymbol((char)(weightedSum));
			checkSumOffset = (int)gIndex - weightedSum;
			symbolTable[gIndex] = aBarcode.SymbolTable[checkSymbol];

			// The stop entry comes from set A whichever set was used.
			stopSymbol = aBarcode.StopSymbol;
			symbolTable[aBarcode.StopSymbol] = aBarcode.SymbolTable[aBarcode.StopSymbol];

			return dataToEncode.ToString();
		}

		/// <summary>
		/// Returns virtual symbol for the real one.
		/// </summary>
		/// <param name="realSymbol">Real barcode symbol.</param>
		/// <returns>Virtual symbol that can be used inside barcode.</returns>
		private char GetVirtualSymbol(char realSymbol)
		{
			// Each step adds 256, so the result keeps realSymbol % 256 and matches no existing
			// key. For example, if 'A' (0x41) and 0x141 are taken, 'A' yields 0x241.
			while (symbolTable.ContainsKey(realSymbol))
			{
				realSymbol += (char)256;
			}

			return realSymbol;
		}

	}
}
