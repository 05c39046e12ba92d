using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// A font as the renderer uses it: the shared font program (SharedProgram), the descriptor
	/// metrics, the code-to-CID CMap (EncodingCMap), the code-to-glyph table (GlyphIds) and the
	/// widths (Widths as first, last, width triples; DefaultWidth the default triple).
	/// FontFactory fills it from the PDF font dictionary.
	/// </summary>
	internal class RenderFont
	{
		internal RenderFont()
		{
			this.DefaultWidth = new ushort[] { 0, 0xFFFF, 0 };
			// Simple fonts are written horizontally; composite fonts take the direction of their
			// CMap.
			this.IsHorizontal = true;
		}

		/// <summary>
		/// The loaded font program.
		/// </summary>
		internal SharedFontProgram SharedProgram { get; set; }

		/// <summary>
		/// Descriptor /Flags (bit value 4: symbolic).
		/// </summary>
		internal int Flags { get; set; }

		/// <summary>
		/// Descriptor /ItalicAngle.
		/// </summary>
		internal double ItalicAngle { get; set; }

		/// <summary>
		/// Descriptor /Ascent.
		/// </summary>
		internal double Ascent { get; set; }

		/// <summary>
		/// Descriptor /Descent.
		/// </summary>
		internal double Descent { get; set; }

		/// <summary>
		/// Descriptor /CapHeight.
		/// </summary>
		internal double CapHeight { get; set; }

		/// <summary>
		/// Descriptor /XHeight.
		/// </summary>
		internal double XHeight { get; set; }

		/// <summary>
		/// Descriptor /MissingWidth.
		/// </summary>
		internal double MissingWidth { get; set; }

		/// <summary>
		/// True when the program is the one embedded in the PDF.
		/// </summary>
		internal bool IsEmbedded { get; set; }

		/// <summary>
		/// Glyph ID for each code (simple fonts) or CID (CIDToGIDMap); null means the CID is the
		/// glyph ID.
		/// </summary>
		internal ushort[] GlyphIds { get; set; }

		/// <summary>
		/// CMap turning the bytes of a string into codes and CIDs.
		/// </summary>
		internal CMap EncodingCMap { get; set; }

		/// <summary>
		/// CID-to-Unicode CMap of the character collection, used when a substitute program is
		/// looked up by Unicode.
		/// </summary>
		internal CMap UnicodeCMap { get; set; }

		/// <summary>
		/// True for horizontal writing.
		/// </summary>
		internal bool IsHorizontal { get; set; }

		/// <summary>
		/// Default width as a first, last, width triple.
		/// </summary>
		internal ushort[] DefaultWidth { get; set; }

		/// <summary>
		/// Widths as first, last, width triples sorted by first code.
		/// </summary>
		internal int[] Widths { get; set; }

		/// <summary>
		/// Glyph ID of a CID.
		/// </summary>
		internal int GetGlyphId(int cid)
		{
			if (this.GlyphIds != null)
			{
				return (cid >= 0 && cid < this.GlyphIds.Length) ? this.GlyphIds[cid] : 0;
			}

			if (this.UnicodeCMap != null && this.SharedProgram != null && this.SharedProgram.Program != null)
			{
				int[] unicode = new int[8];
				if (this.UnicodeCMap.Map(cid, unicode) > 0)
				{
					return this.SharedProgram.Program.GetGlyphId(unicode[0]);
				}
				return 0;
			}

			return cid;
		}

		/// <summary>
		/// Writes the metrics of a CID into metrics; slot 2 receives the advance width in
		/// thousandths of the font size.
		/// </summary>
		internal void GetMetrics(int cid, double[] metrics)
		{
			int width = this.DefaultWidth[2];
			int[] ranges = this.Widths;
			if (ranges != null)
			{
				for (int i = 0; i + 2 < ranges.Length; i += 3)
				{
					if (cid >= ranges[i] && cid <= ranges[i + 1])
					{
						width = ranges[i + 2];
						break;
					}
				}
			}
			metrics[2] = width;
		}
	}
}
