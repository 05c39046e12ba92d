using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// TrueType / OpenType font program: glyphs by glyph ID from the glyf table (outlines built by
	/// GlyfOutlineReader), characters through the cmap tables, names through the post table. An
	/// OpenType file with CFF outlines hands its CFF table back to the caller.
	/// </summary>
	internal class TrueTypeFontProgram : FontProgram
	{
		private OtfFont font;

		private byte[] glyphData;

		private uint[] glyphOffsets;

		private string[] glyphNames;

		internal TrueTypeFontProgram()
		{
			this.kind = FontProgramKind.variableToken;
		}

		/// <summary>
		/// The parsed font file.
		/// </summary>
		internal OtfFont PrintAction
		{
			get { return this.font; }
		}

		/// <summary>
		/// True when the stream starts like a TrueType, OpenType or TrueType collection file. The
		/// stream position moves.
		/// </summary>
		internal static bool IncreasePlugin(Stream fontStream)
		{
			byte[] tag = new byte[4];
			if (fontStream.Read(tag, 0, 4) != 4)
			{
				return false;
			}

			uint value = (uint)((tag[0] << 24) | (tag[1] << 16) | (tag[2] << 8) | tag[3]);
			// 1.0, 'true', 'OTTO', 'ttcf'.
			return value == 0x00010000 || value == 0x74727565 || value == 0x4F54544F || value == 0x74746366;
		}

		/// <summary>
		/// Reads the font at fontIndex of the file. Returns the CFF table when the outlines are
		/// CFF, otherwise null after setting up the glyf outlines.
		/// </summary>
		internal byte[] AttachCommand(Stream fontStream, int fontIndex)
		{
			MemoryStream data = new MemoryStream();
			fontStream.CopyTo(data);
			data.Position = 0;

			this.font = new OtfStreamParser(data, fontIndex).LoadFont();

			OtfTable cff = this.font.GetFontTable(OtfTableTag.Cff);
			if (cff != null && cff.IsValid && cff.TableData != null && cff.TableData.Length > 0)
			{
				return cff.TableData;
			}

			OtfGlyfTable glyf = this.font.GetFontTable(OtfTableTag.Glyf) as OtfGlyfTable;
			OtfLocaTable loca = this.font.GetFontTable(OtfTableTag.Loca) as OtfLocaTable;
			if (glyf != null && loca != null)
			{
				this.glyphData = glyf.TableData;
				this.glyphOffsets = loca.Offsets;
			}

			this.UnitsPerEm = this.font.HeadTable != null && this.font.HeadTable.UnitsPerEm > 0 ? this.font.HeadTable.UnitsPerEm : (ushort)1000;
			if (this.font.HeadTable != null)
			{
				this.FontBBox = new BoundingBox(this.font.HeadTable.XMin, this.font.HeadTable.YMin, this.font.HeadTable.XMax, this.font.HeadTable.YMax);
			}
			if (this.font.MaxpTable != null)
			{
				this.GlyphCount = this.font.MaxpTable.NumGlyphs;
			}
			if (this.font.PostTable != null)
			{
				this.glyphNames = this.font.PostTable.GlyphNames;
			}

			// Windows Unicode first, then Macintosh Roman, then whatever table comes first.
			OtfEncodingRecordTable[] records = this.EncodingRecords;
			if (records != null && records.Length > 0)
			{
				this.currentEncodingRecord = records[0];
				foreach (OtfEncodingRecordTable record in records)
				{
					if (record != null && record.PlatformID == 3 && record.EncodingID == 1)
					{
						this.currentEncodingRecord = record;
						break;
					}
					if (record != null && record.PlatformID == 1 && record.EncodingID == 0)
					{
						this.currentEncodingRecord = record;
					}
				}
			}

			return null;
		}

		internal override OtfEncodingRecordTable[] EncodingRecords
		{
			get { return this.font != null && this.font.CmapTable != null ? this.font.CmapTable.EncodingRecords : null; }
		}

		/// <summary>
		/// Glyph ID of a glyph name from the post table, or 0.
		/// </summary>
		internal override int GetGlyphIdByName(string name)
		{
			if (this.glyphNames != null)
			{
				for (int i = 0; i < this.glyphNames.Length; i++)
				{
					if (this.glyphNames[i] == name)
					{
						return i;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// The outline of a glyph in a unit em; an empty glyph (a space) has no paths.
		/// </summary>
		protected override GlyphDefinition LoadGlyph(int glyphIndex)
		{
			GlyphDefinition glyph = new GlyphDefinition();
			if (this.glyphData == null || glyphIndex < 0 || glyphIndex + 1 >= this.glyphOffsets.Length)
			{
				return glyph;
			}
			if (this.glyphOffsets[glyphIndex + 1] <= this.glyphOffsets[glyphIndex])
			{
				return glyph;
			}

			MemoryStream stream = new MemoryStream(this.glyphData);
			stream.Seek(this.glyphOffsets[glyphIndex], SeekOrigin.Begin);
			short contourCount = PdfNumberReader.ReadShort(stream, new byte[8]);

			GlyfOutlineReader reader = new GlyfOutlineReader(this);
			if (contourCount < 0)
			{
				reader.GetCompositeGlyphPath(stream, this.glyphOffsets, glyph);
			}
			else
			{
				reader.GetGlyphPath(stream, this.glyphOffsets, glyphIndex, glyph, null);
			}

			PdfMatrix scale = new PdfMatrix(1.0 / this.UnitsPerEm, 0, 0, 1.0 / this.UnitsPerEm, 0, 0);
			foreach (GraphicPath path in glyph.Paths)
			{
				if (path != null)
				{
					path.Transform(scale);
				}
			}
			glyph.Paths.RemoveAll(path => path == null);
			return glyph;
		}
	}
}
