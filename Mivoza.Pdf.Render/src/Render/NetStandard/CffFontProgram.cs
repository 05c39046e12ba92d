using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// CFF font program (FontFile3 /Type1C and /CIDFontType0C, and the CFF table of OpenType
	/// files): reads the first font of the CFF data and builds glyph outlines with a Type 2
	/// charstring interpreter. Name-keyed fonts find glyphs by name (charset) or by code (built-in
	/// encoding); CID-keyed fonts by CID.
	/// </summary>
	internal class CffFontProgram : FontProgram
	{
		private byte[] data;

		private List<byte[]> charStrings;

		private List<byte[]> globalSubrs;

		private List<byte[]> localSubrs;

		private List<List<byte[]>> fdLocalSubrs;

		private byte[] fdSelect;

		private bool isCidFont;

		private Dictionary<int, int> cidToGid;

		private Dictionary<string, int> gidByName;

		private int[] codeToGid;

		private PdfMatrix fontMatrix;

		internal CffFontProgram()
		{
			this.kind = FontProgramKind.userDataLength;
		}

		/// <summary>
		/// Reads the CFF data of the stream (the whole stream is the CFF font).
		/// </summary>
		internal void AttachCommand(Stream cffStream, bool wholeStream)
		{
			MemoryStream buffer = new MemoryStream();
			cffStream.CopyTo(buffer);
			this.data = buffer.ToArray();

			// The third header byte is the header size. The Name, Top DICT, String and Global Subr
			// INDEXes follow in this fixed order, each starting where the previous one ended.
			int position = this.data[2];
			List<byte[]> names = ReadIndex(this.data, ref position);
			List<byte[]> topDicts = ReadIndex(this.data, ref position);
			List<byte[]> strings = ReadIndex(this.data, ref position);
			this.globalSubrs = ReadIndex(this.data, ref position);

			if (names.Count > 0)
			{
				// Only the first font of a font set is read: names[0] and topDicts[0].
				this.SortFile = System.Text.Encoding.ASCII.GetString(names[0]);
			}

			Dictionary<int, double[]> top = ReadDict(topDicts[0]);
			// Top DICT keys: ROS (12 30) marks a CID-keyed font. FontMatrix is 12 7, CharStrings
			// 17, FDArray 12 36, FDSelect 12 37, charset 15 and Encoding 16.
			this.isCidFont = top.ContainsKey(1230);

			double[] matrix = top.ContainsKey(1207) ? top[1207] : new double[] { 0.001, 0, 0, 0.001, 0, 0 };
			this.fontMatrix = new PdfMatrix(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]);
			// A scale of 0.001 gives 1000 units and 1/2048 gives 2048. A zero scale is read as
			// 0.001, and the result is at least 1.
			this.UnitsPerEm = (ushort)Math.Max(1, Math.Round(1 / Math.Abs(matrix[0] == 0 ? 0.001 : matrix[0])));

			// CharStrings has no default; a Top DICT without it throws KeyNotFoundException.
			int charStringsOffset = (int)top[17][0];
			this.charStrings = ReadIndex(this.data, ref charStringsOffset);
			this.GlyphCount = this.charStrings.Count;

			if (this.isCidFont)
			{
				// Each Font DICT in the FDArray carries its own Private DICT, and so its own local
				// subrs, indexed by FD number.
				int fdArrayOffset = (int)top[1236][0];
				List<byte[]> fontDicts = ReadIndex(this.data, ref fdArrayOffset);
				this.fdLocalSubrs = new List<List<byte[]>>();
				foreach (byte[] fontDict in fontDicts)
				{
					this.fdLocalSubrs.Add(this.ReadPrivateSubrs(ReadDict(fontDict)));
				}
				this.fdSelect = this.ReadFdSelect((int)top[1237][0]);
			}
			else
			{
				this.localSubrs = this.ReadPrivateSubrs(top);
			}

			// The charset must be read before the encoding, because ReadEncoding finds glyphs by
			// name through gidByName, which ReadCharset fills. Both need charStrings for the glyph
			// count.
			this.ReadCharset(top.ContainsKey(15) ? (int)top[15][0] : 0, strings);

			if (!this.isCidFont)
			{
				this.ReadEncoding(top.ContainsKey(16) ? (int)top[16][0] : 0, strings);
			}
		}

		/// <summary>
		/// Glyph ID of a code in the font's built-in encoding.
		/// </summary>
		internal override int MapCodeToGlyphId(int code)
		{
			// Codes outside 0..255 give glyph 0, as does every code of a CID-keyed font, which has
			// no codeToGid.
			if (this.codeToGid != null && code >= 0 && code < this.codeToGid.Length)
			{
				return this.codeToGid[code];
			}
			return 0;
		}

		/// <summary>
		/// Glyph ID of a glyph name from the charset, or 0.
		/// </summary>
		internal override int GetGlyphIdByName(string name)
		{
			int gid;
			if (name != null && this.gidByName != null && this.gidByName.TryGetValue(name, out gid))
			{
				return gid;
			}
			return 0;
		}

		/// <summary>
		/// The outline of a glyph (a CID for CID-keyed fonts) in a unit em.
		/// </summary>
		protected override GlyphDefinition LoadGlyph(int glyphCode)
		{
			GlyphDefinition glyph = new GlyphDefinition();
			int gid = glyphCode;
			if (this.isCidFont)
			{
				// A CID-keyed font's charset maps glyph IDs to CIDs. A CID it does not list yields
				// an empty glyph.
				if (!this.cidToGid.TryGetValue(glyphCode, out gid))
				{
					return glyph;
				}
			}
			if (gid < 0 || gid >= this.charStrings.Count)
			{
				return glyph;
			}

			List<byte[]> subrs = this.localSubrs;
			// The glyph's FD selects its local subrs. If none applies, localSubrs is used, which
			// is null for CID-keyed fonts; the interpreter then substitutes an empty list.
			if (this.isCidFont && this.fdSelect != null && gid < this.fdSelect.Length && this.fdSelect[gid] < this.fdLocalSubrs.Count)
			{
				subrs = this.fdLocalSubrs[this.fdSelect[gid]];
			}

			GraphicPath path = new GraphicPath(new GraphicPathItem() { ItemCommand = GraphicPathCommand.Unknown, Points = new double[] { } });
			Type2Interpreter interpreter = new Type2Interpreter(this, subrs, path);
			interpreter.Run(this.charStrings[gid], 0);
			// A contour still open at the end is closed here, since MoveTo only closes the
			// previous contour when a new one starts.
			if (interpreter.Open)
			{
				path.ClosePath();
			}
			// The placeholder item the path was created with is removed once drawing is done.
			path.RemoveFirstItem();

			// The font matrix maps glyph space to a unit em.
			path.Transform(new PdfMatrix(this.fontMatrix));
			glyph.Paths.Add(path);
			return glyph;
		}

		/// <summary>
		/// Private (18) holds the size, then the offset, of the Private DICT. Its Subrs (19) offset
		/// is relative to the Private DICT's start: Private at 5000 with Subrs 300 puts the local
		/// subrs INDEX at 5300. The size is clamped to the end of the data.
		/// </summary>
		private List<byte[]> ReadPrivateSubrs(Dictionary<int, double[]> dict)
		{
			if (!dict.ContainsKey(18))
			{
				return new List<byte[]>();
			}
			int size = (int)dict[18][0];
			int offset = (int)dict[18][1];
			byte[] privateBytes = new byte[Math.Max(0, Math.Min(size, this.data.Length - offset))];
			Array.Copy(this.data, offset, privateBytes, 0, privateBytes.Length);
			Dictionary<int, double[]> privateDict = ReadDict(privateBytes);
			if (!privateDict.ContainsKey(19))
			{
				return new List<byte[]>();
			}
			int subrsOffset = offset + (int)privateDict[19][0];
			return ReadIndex(this.data, ref subrsOffset);
		}

		/// <summary>
		/// Returns the FD number for each glyph ID. Glyphs not covered by any range stay at FD 0.
		/// </summary>
		private byte[] ReadFdSelect(int offset)
		{
			int glyphCount = this.charStrings.Count;
			byte[] result = new byte[glyphCount];
			int format = this.data[offset];
			if (format == 0)
			{
				for (int i = 0; i < glyphCount; i++)
				{
					result[i] = this.data[offset + 1 + i];
				}
			}
			else if (format == 3)
			{
				// Format 3 lists (first GID, FD) ranges. Each range ends at the next range's first
				// GID, and a final sentinel GID ends the last one. Ranges (0, FD 0) and (10, FD 1)
				// with sentinel 50 give glyphs 0-9 FD 0 and 10-49 FD 1.
				int rangeCount = Card16(this.data, offset + 1);
				int p = offset + 3;
				for (int r = 0; r < rangeCount; r++)
				{
					int first = Card16(this.data, p);
					byte fd = this.data[p + 2];
					int next = Card16(this.data, p + 3);
					for (int g = first; g < next && g < glyphCount; g++)
					{
						result[g] = fd;
					}
					// Each range is three bytes, so the next range's first GID is the next value
					// read above.
					p += 3;
				}
			}
			return result;
		}

		/// <summary>
		/// Glyph names (or CIDs) by glyph ID. Offset 0 means the ISOAdobe charset.
		/// </summary>
		private void ReadCharset(int offset, List<byte[]> strings)
		{
			// Glyph 0 is always .notdef and the charset lists names from glyph 1, so sids[0] stays
			// 0. For CID-keyed fonts the values are CIDs, not SIDs.
			int glyphCount = this.charStrings.Count;
			int[] sids = new int[glyphCount];
			if (offset == 0)
			{
				for (int i = 0; i < glyphCount; i++)
				{
					sids[i] = i;
				}
			}
			else if (offset > 2)
			{
				int format = this.data[offset];
				int p = offset + 1;
				int gid = 1;
				if (format == 0)
				{
					for (; gid < glyphCount; gid++, p += 2)
					{
						sids[gid] = Card16(this.data, p);
					}
				}
				else
				{
					while (gid < glyphCount && p < this.data.Length)
					{
						int first = Card16(this.data, p);
						// left counts the glyphs after first, so a range covers left + 1 glyphs:
						// first 100 with left 2 gives 100, 101, 102. Format 1 stores left in one
						// byte, format 2 in two.
						int left = format == 1 ? this.data[p + 2] : Card16(this.data, p + 2);
						p += format == 1 ? 3 : 4;
						for (int i = 0; i <= left && gid < glyphCount; i++)
						{
							sids[gid++] = first + i;
						}
					}
				}
			}

			if (this.isCidFont)
			{
				this.cidToGid = new Dictionary<int, int>();
				for (int gid = 0; gid < glyphCount; gid++)
				{
					this.cidToGid[sids[gid]] = gid;
				}
				return;
			}

			this.gidByName = new Dictionary<string, int>();
			for (int gid = 0; gid < glyphCount; gid++)
			{
				string name = StringOf(sids[gid], strings);
				// When a name repeats, the lowest glyph ID keeps it.
				if (name != null && !this.gidByName.ContainsKey(name))
				{
					this.gidByName[name] = gid;
				}
			}
		}

		/// <summary>
		/// The built-in encoding: codes to glyph IDs. Offset 0 is StandardEncoding and 1 is
		/// ExpertEncoding, both looked up by glyph name.
		/// </summary>
		private void ReadEncoding(int offset, List<byte[]> strings)
		{
			this.codeToGid = new int[256];
			if (offset <= 1)
			{
				string[] standardNames = EncodingGlyphNames.StandardNames;
				for (int code = 0; code < 256; code++)
				{
					this.codeToGid[code] = this.GetGlyphIdByName(standardNames[code]);
				}
				return;
			}

			int format = this.data[offset];
			int p = offset + 1;
			// The high bit flags supplements; the low bits give the format. Format 0 lists one
			// code per glyph, starting at glyph 1. Format 1 gives code ranges assigned to
			// consecutive glyphs from 1. Codes not listed stay at glyph 0.
			if ((format & 0x7F) == 0)
			{
				int count = this.data[p++];
				for (int gid = 1; gid <= count; gid++)
				{
					this.codeToGid[this.data[p++]] = gid;
				}
			}
			else
			{
				int ranges = this.data[p++];
				int gid = 1;
				for (int r = 0; r < ranges; r++)
				{
					int first = this.data[p];
					int left = this.data[p + 1];
					p += 2;
					for (int i = 0; i <= left && first + i < 256; i++)
					{
						this.codeToGid[first + i] = gid++;
					}
				}
			}

			// Supplements map more codes to glyphs given by name.
			if ((format & 0x80) != 0)
			{
				// Each supplement is a code byte followed by a two-byte SID: three bytes.
				int supplements = this.data[p++];
				for (int s = 0; s < supplements; s++)
				{
					int code = this.data[p];
					string name = StringOf(Card16(this.data, p + 1), strings);
					this.codeToGid[code] = this.GetGlyphIdByName(name);
					p += 3;
				}
			}
		}

		/// <summary>
		/// SIDs below the standard-string count name standard strings. Higher SIDs index the font's
		/// String INDEX from 0, and out-of-range ones give null.
		/// </summary>
		private static string StringOf(int sid, List<byte[]> strings)
		{
			if (sid < CffStandardStrings.Names.Length)
			{
				return CffStandardStrings.Names[sid];
			}
			int index = sid - CffStandardStrings.Names.Length;
			return index < strings.Count ? System.Text.Encoding.ASCII.GetString(strings[index]) : null;
		}

		private static int Card16(byte[] bytes, int position)
		{
			return (bytes[position] << 8) | bytes[position + 1];
		}

		/// <summary>
		/// Reads a CFF INDEX at position and leaves position just after it. Offsets are 1-based
		/// from the byte before the data, hence dataStart = position - 1: offsets 1, 4, 9 give
		/// items of 3 and 5 bytes. An empty INDEX is just its two count bytes.
		/// </summary>
		private static List<byte[]> ReadIndex(byte[] bytes, ref int position)
		{
			List<byte[]> items = new List<byte[]>();
			int count = Card16(bytes, position);
			position += 2;
			if (count == 0)
			{
				return items;
			}
			int offSize = bytes[position++];
			int[] offsets = new int[count + 1];
			for (int i = 0; i <= count; i++)
			{
				int value = 0;
				for (int j = 0; j < offSize; j++)
				{
					value = (value << 8) | bytes[position++];
				}
				offsets[i] = value;
			}
			int dataStart = position - 1;
			for (int i = 0; i < count; i++)
			{
				int length = offsets[i + 1] - offsets[i];
				byte[] item = new byte[Math.Max(0, length)];
				Array.Copy(bytes, dataStart + offsets[i], item, 0, item.Length);
				items.Add(item);
			}
			position = dataStart + offsets[count];
			return items;
		}

		/// <summary>
		/// DICT data: operands by operator; two-byte operators are 1200 + the second byte.
		/// </summary>
		private static Dictionary<int, double[]> ReadDict(byte[] bytes)
		{
			Dictionary<int, double[]> dict = new Dictionary<int, double[]>();
			List<double> operands = new List<double>();
			int p = 0;
			while (p < bytes.Length)
			{
				int b0 = bytes[p++];
				// Bytes 0-21 are operators and take all operands collected since the previous
				// operator. Byte 12 escapes to a second byte, stored as 1200 plus that byte.
				if (b0 <= 21)
				{
					int op = b0;
					if (b0 == 12)
					{
						op = 1200 + bytes[p++];
					}
					dict[op] = operands.ToArray();
					operands.Clear();
				}
				else if (b0 == 28)
				{
					operands.Add((short)((bytes[p] << 8) | bytes[p + 1]));
					p += 2;
				}
				else if (b0 == 29)
				{
					operands.Add((bytes[p] << 24) | (bytes[p + 1] << 16) | (bytes[p + 2] << 8) | bytes[p + 3]);
					p += 4;
				}
				else if (b0 == 30)
				{
					// A real number packed in nibbles: 0-9 are digits, A is '.', B is 'E', C is
					// 'E-', E is '-' and F ends. Bytes 1A 5F read "1.5". Nibble D is ignored, and
					// unparsable text adds 0.
					System.Text.StringBuilder text = new System.Text.StringBuilder();
					bool done = false;
					while (!done && p < bytes.Length)
					{
						int b = bytes[p++];
						foreach (int nibble in new int[] { b >> 4, b & 0xF })
						{
							if (nibble <= 9) text.Append((char)('0' + nibble));
							else if (nibble == 0xA) text.Append('.');
							else if (nibble == 0xB) text.Append('E');
							else if (nibble == 0xC) text.Append("E-");
							else if (nibble == 0xE) text.Append('-');
							else if (nibble == 0xF) { done = true; break; }
						}
					}
					double value;
					double.TryParse(text.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
					operands.Add(value);
				}
				else if (b0 >= 32 && b0 <= 246)
				{
					// Bytes 32-246 encode -107..107, with 139 as 0.
					operands.Add(b0 - 139);
				}
				else if (b0 >= 247 && b0 <= 250)
				{
					// Bytes 247-250 plus one more byte encode 108..1131: 247 then 0 gives 108.
					operands.Add((b0 - 247) * 256 + bytes[p++] + 108);
				}
				else if (b0 >= 251 && b0 <= 254)
				{
					// Bytes 251-254 plus one more byte encode -108..-1131.
					operands.Add(-(b0 - 251) * 256 - bytes[p++] - 108);
				}
			}
			return dict;
		}

		/// <summary>
		/// Runs Type 2 charstrings into a path (hints are counted and skipped).
		/// </summary>
		private class Type2Interpreter
		{
			private CffFontProgram font;

			private List<byte[]> localSubrs;

			private GraphicPath path;

			private List<double> stack;

			private int stemCount;

			private bool widthDone;

			private double x, y;

			private int depth;

			internal bool Open;

			internal Type2Interpreter(CffFontProgram font, List<byte[]> localSubrs, GraphicPath path)
			{
				this.font = font;
				this.localSubrs = localSubrs ?? new List<byte[]>();
				this.path = path;
				this.stack = new List<double>();
			}

			/// <summary>
			/// Subr numbers in charstrings are biased by the subr count. With 500 subrs the bias is
			/// 107, so operand -107 calls subr 0.
			/// </summary>
			private static int Bias(int count)
			{
				return count < 1240 ? 107 : (count < 33900 ? 1131 : 32768);
			}

			private void MoveTo(double dx, double dy)
			{
				if (this.Open)
				{
					this.path.ClosePath();
				}
				this.x += dx;
				this.y += dy;
				this.path.MoveTo(this.x, this.y);
				this.Open = true;
			}

			private void LineTo(double dx, double dy)
			{
				this.x += dx;
				this.y += dy;
				this.path.LineTo(this.x, this.y);
			}

			private void CurveTo(double dxa, double dya, double dxb, double dyb, double dxc, double dyc)
			{
				double xa = this.x + dxa, ya = this.y + dya;
				double xb = xa + dxb, yb = ya + dyb;
				this.x = xb + dxc;
				this.y = yb + dyc;
				this.path.CurveTo(xa, ya, xb, yb, this.x, this.y);
			}

			/// <summary>
			/// Drops the advance width, given as an extra first operand to the first
			/// stack-clearing operator.
			/// </summary>
			private void TakeWidth(bool extra)
			{
				if (!this.widthDone && extra && this.stack.Count > 0)
				{
					this.stack.RemoveAt(0);
				}
				this.widthDone = true;
			}

			/// <summary>
			/// Returns true when endchar was reached.
			/// </summary>
			internal bool Run(byte[] code, int level)
			{
				// Subr calls nest at most 10 deep; deeper calls draw nothing.
				if (code == null || level > 10)
				{
					return false;
				}
				int p = 0;
				while (p < code.Length)
				{
					int b0 = code[p++];
					// Numbers: 28 is a 16-bit integer, 32-254 use the same one- and two-byte forms
					// as DICT data, and 255 is a 16.16 fixed value (0x00018000 gives 1.5).
					if (b0 >= 32 || b0 == 28)
					{
						if (b0 == 28)
						{
							this.stack.Add((short)((code[p] << 8) | code[p + 1]));
							p += 2;
						}
						else if (b0 <= 246)
						{
							this.stack.Add(b0 - 139);
						}
						else if (b0 <= 250)
						{
							this.stack.Add((b0 - 247) * 256 + code[p++] + 108);
						}
						else if (b0 <= 254)
						{
							this.stack.Add(-(b0 - 251) * 256 - code[p++] - 108);
						}
						else
						{
							int fixedValue = (code[p] << 24) | (code[p + 1] << 16) | (code[p + 2] << 8) | code[p + 3];
							this.stack.Add(fixedValue / 65536.0);
							p += 4;
						}
						continue;
					}

					List<double> s = this.stack;
					switch (b0)
					{
						case 1: // hstem
						case 3: // vstem
						case 18: // hstemhm
						case 23: // vstemhm
							// An odd count means the width comes before the stem pairs; each pair
							// is one stem.
							this.TakeWidth(s.Count % 2 == 1);
							this.stemCount += s.Count / 2;
							s.Clear();
							break;
						case 19: // hintmask
						case 20: // cntrmask
							// Stems given just before hintmask are implicit vstems and count too.
							// The mask that follows has one bit per stem, so 10 stems skip 2
							// bytes; a wrong stem count misreads every byte after.
							this.TakeWidth(s.Count % 2 == 1);
							this.stemCount += s.Count / 2;
							s.Clear();
							p += (this.stemCount + 7) / 8;
							break;
						case 21: // rmoveto
							// A width comes before the move's own operands: rmoveto with 3
							// operands, hmoveto and vmoveto with 2.
							this.TakeWidth(s.Count > 2);
							this.MoveTo(s[0], s[1]);
							s.Clear();
							break;
						case 22: // hmoveto
							this.TakeWidth(s.Count > 1);
							this.MoveTo(s[0], 0);
							s.Clear();
							break;
						case 4: // vmoveto
							this.TakeWidth(s.Count > 1);
							this.MoveTo(0, s[0]);
							s.Clear();
							break;
						case 5: // rlineto
							for (int i = 0; i + 1 < s.Count; i += 2)
								this.LineTo(s[i], s[i + 1]);
							s.Clear();
							break;
						case 6: // hlineto
						case 7: // vlineto
							{
								bool horizontal = b0 == 6;
								// Each operand is one line, alternating between axes and starting
								// with the operator's axis.
								for (int i = 0; i < s.Count; i++, horizontal = !horizontal)
								{
									if (horizontal) this.LineTo(s[i], 0); else this.LineTo(0, s[i]);
								}
								s.Clear();
							}
							break;
						case 8: // rrcurveto
							for (int i = 0; i + 5 < s.Count; i += 6)
								this.CurveTo(s[i], s[i + 1], s[i + 2], s[i + 3], s[i + 4], s[i + 5]);
							s.Clear();
							break;
						case 24: // rcurveline
							{
								int i = 0;
								// Curves take six operands each while at least two remain for the
								// final line.
								for (; i + 5 < s.Count - 2; i += 6)
									this.CurveTo(s[i], s[i + 1], s[i + 2], s[i + 3], s[i + 4], s[i + 5]);
								if (i + 1 < s.Count)
									this.LineTo(s[i], s[i + 1]);
								s.Clear();
							}
							break;
						case 25: // rlinecurve
							{
								int i = 0;
								// Lines take pairs while more than six remain for the final curve.
								for (; i + 1 < s.Count - 6; i += 2)
									this.LineTo(s[i], s[i + 1]);
								if (i + 5 < s.Count)
									this.CurveTo(s[i], s[i + 1], s[i + 2], s[i + 3], s[i + 4], s[i + 5]);
								s.Clear();
							}
							break;
						case 26: // vvcurveto
							{
								int i = 0;
								double dx1 = 0;
								// An odd count adds an extra dx (dy for hhcurveto) to the first
								// curve only.
								if (s.Count % 2 == 1) { dx1 = s[0]; i = 1; }
								for (; i + 3 < s.Count; i += 4)
								{
									this.CurveTo(dx1, s[i], s[i + 1], s[i + 2], 0, s[i + 3]);
									dx1 = 0;
								}
								s.Clear();
							}
							break;
						case 27: // hhcurveto
							{
								int i = 0;
								double dy1 = 0;
								if (s.Count % 2 == 1) { dy1 = s[0]; i = 1; }
								for (; i + 3 < s.Count; i += 4)
								{
									this.CurveTo(s[i], dy1, s[i + 1], s[i + 2], s[i + 3], 0);
									dy1 = 0;
								}
								s.Clear();
							}
							break;
						case 30: // vhcurveto
						case 31: // hvcurveto
							{
								// Start and end tangents swap axes from one curve to the next.
								bool horizontal = b0 == 31;
								int i = 0;
								while (i + 3 < s.Count)
								{
									// The last curve may take a fifth operand for its final coordinate.
									double extra = (s.Count - i == 5) ? s[i + 4] : 0;
									if (horizontal)
										this.CurveTo(s[i], 0, s[i + 1], s[i + 2], extra, s[i + 3]);
									else
										this.CurveTo(0, s[i], s[i + 1], s[i + 2], s[i + 3], extra);
									horizontal = !horizontal;
									i += 4;
								}
								s.Clear();
							}
							break;
						case 10: // callsubr
						case 29: // callgsubr
							{
								List<byte[]> subrs = b0 == 10 ? this.localSubrs : this.font.globalSubrs;
								// The subr number is the last operand plus the bias. Numbers out
								// of range are skipped.
								int index = (int)s[s.Count - 1] + Bias(subrs.Count);
								s.RemoveAt(s.Count - 1);
								if (index >= 0 && index < subrs.Count)
								{
									// endchar inside a subr ends the whole glyph, so true is
									// passed up. return (11) gives false, and the caller carries
									// on.
									if (this.Run(subrs[index], level + 1))
									{
										return true;
									}
								}
							}
							break;
						case 11: // return
							return false;
						case 14: // endchar
							// endchar may carry a width: with 1 or 5 operands, the first one is
							// the width.
							this.TakeWidth(s.Count == 1 || s.Count == 5);
							if (s.Count >= 4)
							{
								// seac-style accented glyph: base and accent by StandardEncoding code.
								double adx = s[s.Count - 4], ady = s[s.Count - 3];
								int baseCode = (int)s[s.Count - 2], accentCode = (int)s[s.Count - 1];
								s.Clear();
								// The base glyph is drawn at the glyph origin, then the accent
								// offset by (adx, ady). Both are drawn into this path.
								this.Accent(baseCode, 0, 0, level);
								this.Accent(accentCode, adx, ady, level);
							}
							s.Clear();
							return true;
						case 12:
							{
								int b1 = code[p++];
								this.Escape(b1, s);
								s.Clear();
							}
							break;
						default:
							s.Clear();
							break;
					}
				}
				return false;
			}

			private void Accent(int standardCode, double dx, double dy, int level)
			{
				if (standardCode < 0 || standardCode > 255)
				{
					return;
				}
				// Codes are looked up by StandardEncoding name in the charset. Glyph 0 or an
				// unknown name draws nothing.
				int gid = this.font.GetGlyphIdByName(EncodingGlyphNames.StandardNames[standardCode]);
				if (gid <= 0 || gid >= this.font.charStrings.Count)
				{
					return;
				}
				if (this.Open)
				{
					this.path.ClosePath();
					this.Open = false;
				}
				Type2Interpreter part = new Type2Interpreter(this.font, this.localSubrs, this.path);
				part.widthDone = true;
				// The part starts from (dx, dy) rather than the current point, so offsets count
				// from the glyph origin.
				part.x = dx;
				part.y = dy;
				part.Run(this.font.charStrings[gid], level + 1);
				if (part.Open)
				{
					this.path.ClosePath();
				}
			}

			/// <summary>
			/// Two-byte operators: the flex forms are drawn as two curves; the others are skipped.
			/// </summary>
			private void Escape(int op, List<double> s)
			{
				switch (op)
				{
					// flex has 12 coordinate operands plus a thirteenth, the flex depth, which is
					// not used.
					case 35: // flex
						if (s.Count >= 12)
						{
							this.CurveTo(s[0], s[1], s[2], s[3], s[4], s[5]);
							this.CurveTo(s[6], s[7], s[8], s[9], s[10], s[11]);
						}
						break;
					case 34: // hflex
						if (s.Count >= 7)
						{
							double startY = this.y;
							this.CurveTo(s[0], 0, s[1], s[2], s[3], 0);
							// The second curve's last control point and its end return to the
							// starting y.
							this.CurveTo(s[4], 0, s[5], startY - this.y, s[6], 0);
						}
						break;
					case 36: // hflex1
						if (s.Count >= 9)
						{
							double startY = this.y;
							this.CurveTo(s[0], s[1], s[2], s[3], s[4], 0);
							// The final dy is chosen so that the end lands on the starting y.
							this.CurveTo(s[5], 0, s[6], s[7], s[8], startY - (this.y + s[7]));
						}
						break;
					case 37: // flex1
						if (s.Count >= 11)
						{
							double dx = s[0] + s[2] + s[4] + s[6] + s[8];
							double dy = s[1] + s[3] + s[5] + s[7] + s[9];
							double startX = this.x, startY = this.y;
							this.CurveTo(s[0], s[1], s[2], s[3], s[4], s[5]);
							// The last operand is dx if the summed deltas of the first five points
							// run mostly horizontally, otherwise dy; the other coordinate returns
							// to the start. With a summed dx of 100 and dy of 10, the end keeps y
							// = startY.
							if (Math.Abs(dx) > Math.Abs(dy))
								this.CurveTo(s[6], s[7], s[8], s[9], s[10], startY - (this.y + s[7] + s[9]));
							else
								this.CurveTo(s[6], s[7], s[8], s[9], startX - (this.x + s[6] + s[8]), s[10]);
						}
						break;
				}
			}
		}
	}
}
