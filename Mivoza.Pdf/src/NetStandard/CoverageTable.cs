using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// OpenType coverage table: the glyphs a lookup applies to, as a sorted glyph list
	/// (format 1) or as glyph ranges (format 2).
	/// </summary>
	internal class CoverageTable
	{
		private ushort[] glyphs;
		private ushort[] rangeStarts;
		private ushort[] rangeEnds;
		private ushort[] rangeStartIndexes;

		/// <summary>
		/// Reads a coverage table at the current position.
		/// </summary>
		internal static CoverageTable Read(Stream stream)
		{
			CoverageTable coverage = new CoverageTable();
			bool isValid = true;
			ushort format = OtfTable.ReadUInt16(stream, ref isValid);
			ushort count = OtfTable.ReadUInt16(stream, ref isValid);
			if (format == 1)
			{
				coverage.glyphs = new ushort[count];
				OtfTable.ReadUInt16Values(stream, coverage.glyphs, ref isValid);
			}
			else if (format == 2)
			{
				coverage.rangeStarts = new ushort[count];
				coverage.rangeEnds = new ushort[count];
				coverage.rangeStartIndexes = new ushort[count];
				for (int i = 0; i < count; i++)
				{
					coverage.rangeStarts[i] = OtfTable.ReadUInt16(stream, ref isValid);
					coverage.rangeEnds[i] = OtfTable.ReadUInt16(stream, ref isValid);
					coverage.rangeStartIndexes[i] = OtfTable.ReadUInt16(stream, ref isValid);
				}
			}
			return coverage;
		}

		/// <summary>
		/// Coverage index of the glyph, or -1 when the table does not cover it.
		/// </summary>
		internal int GetCoverageIndex(int glyph)
		{
			if (glyphs != null)
			{
				int index = Array.BinarySearch(glyphs, (ushort)glyph);
				return ((glyph >= 0) && (glyph <= ushort.MaxValue) && (index >= 0)) ? index : -1;
			}

			if (rangeStarts != null)
			{
				for (int i = 0; i < rangeStarts.Length; i++)
				{
					if ((glyph >= rangeStarts[i]) && (glyph <= rangeEnds[i]))
					{
						return rangeStartIndexes[i] + glyph - rangeStarts[i];
					}
				}
			}

			return -1;
		}
	}
}
