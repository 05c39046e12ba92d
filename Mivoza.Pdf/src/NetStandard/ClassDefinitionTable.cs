using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// OpenType class definition table: assigns glyphs to classes, as a class array from a
	/// start glyph (format 1) or as glyph ranges (format 2). Glyphs not listed are class 0.
	/// </summary>
	internal class ClassDefinitionTable
	{
		private ushort startGlyph;
		private ushort[] classValues;
		private ushort[] rangeStarts;
		private ushort[] rangeEnds;
		private ushort[] rangeClasses;

		/// <summary>
		/// Reads a class definition table at the current position.
		/// </summary>
		internal static ClassDefinitionTable Read(Stream stream)
		{
			ClassDefinitionTable classDef = new ClassDefinitionTable();
			bool isValid = true;
			ushort format = OtfTable.ReadUInt16(stream, ref isValid);
			if (format == 1)
			{
				classDef.startGlyph = OtfTable.ReadUInt16(stream, ref isValid);
				classDef.classValues = new ushort[OtfTable.ReadUInt16(stream, ref isValid)];
				OtfTable.ReadUInt16Values(stream, classDef.classValues, ref isValid);
			}
			else if (format == 2)
			{
				ushort count = OtfTable.ReadUInt16(stream, ref isValid);
				classDef.rangeStarts = new ushort[count];
				classDef.rangeEnds = new ushort[count];
				classDef.rangeClasses = new ushort[count];
				for (int i = 0; i < count; i++)
				{
					classDef.rangeStarts[i] = OtfTable.ReadUInt16(stream, ref isValid);
					classDef.rangeEnds[i] = OtfTable.ReadUInt16(stream, ref isValid);
					classDef.rangeClasses[i] = OtfTable.ReadUInt16(stream, ref isValid);
				}
			}
			return classDef;
		}

		/// <summary>
		/// Class of the glyph.
		/// </summary>
		internal int GetClass(int glyph)
		{
			if (classValues != null)
			{
				int index = glyph - startGlyph;
				return (index >= 0) && (index < classValues.Length) ? classValues[index] : 0;
			}

			if (rangeStarts != null)
			{
				for (int i = 0; i < rangeStarts.Length; i++)
				{
					if ((glyph >= rangeStarts[i]) && (glyph <= rangeEnds[i]))
					{
						return rangeClasses[i];
					}
				}
			}

			return 0;
		}
	}
}
