/*
 * Holds the parsed state of one embedded or substitute font program and picks the concrete program
 * type for a PDF font. Open is the entry point. It probes the stream, rewinding it between probes,
 * and returns a TrueType, CFF, Type1, Type3, standard or substitute program. That choice rests on
 * the stream contents, the subtype and the system-font flags. After loading, OpenAspect picks an
 * encoding record. GetGlyphId maps character codes through that record, and GetGlyph loads and
 * caches glyph definitions by glyph code.
 */
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Core.Encodings;
	using Mivoza.Pdf.Graphics.Fonts.Otf;
	using Mivoza.Pdf.Rendering.Core;
	using Mivoza.Pdf.Rendering.Core.Fonts;

	internal partial class FontProgram
	{
		private RenderFont firstUri;

		protected FontProgramKind kind;

		private int nextVersion;

		private int captionInstance;

		private int flags;

		private int reasonHeader;

		private int generator;

		private string parentValues;

		private string lastWrapper;

		private int colorDisposed;

		protected OtfEncodingRecordTable currentEncodingRecord;

		protected string[] glyphNames;

		protected BoundingBox fontBBox;

		protected ushort unitsPerEm;

		protected short variableInitialized;

		protected short currentManager;

		protected short optionsPosition;

		protected short syncObjectHeader;

		protected short categorySet;

		protected short addressMap;

		protected short activeUrl;

		/// <summary>
		/// Cache from glyph code to glyph definition, filled by GetGlyph.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, GlyphDefinition> glyphCache;

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		internal FontProgram()
		{
			// The cache is created here because GetGlyph reads and writes it without a null check.
			this.glyphCache = new System.Collections.Generic.Dictionary<int, GlyphDefinition>();
		}

		/// <summary>
		/// Returns the RenderFont passed to the most recent GetGlyph call, or null before the first
		/// call.
		/// </summary>
		internal RenderFont CloneDockingPane
		{
			get
			{
				return firstUri;
			}
		}

		internal FontProgramKind Kind
		{
			get
			{
				return this.kind;
			}
		}

		internal int AddSymbol {
			get {
				return this.nextVersion;
			}
			set {
				this.nextVersion = value;
			}
		}

		internal int ExtractOutline
		{
			get
			{
				return this.captionInstance;
			}
			set
			{
				this.captionInstance = value;
			}
		}

		internal int Flags {
			get {
				return this.flags;
			}
			set {
				this.flags = value;
			}
		}

		internal int ShowDevice
		{
			get
			{
				return this.reasonHeader;
			}
			set
			{
				this.reasonHeader = value;
			}
		}

		internal int GlyphCount
		{
			get
			{
				return this.generator;
			}
			set
			{
				this.generator = value;
			}
		}

		internal string SortFile
		{
			get
			{
				return this.parentValues;
			}
			set
			{
				this.parentValues = value;
			}
		}

		internal string SearchRegistry
		{
			get
			{
				return this.lastWrapper;
			}
			set
			{
				this.lastWrapper = value;
			}
		}

		internal int ListImage
		{
			get
			{
				return this.colorDisposed;
			}
			set
			{
				this.colorDisposed = value;
			}
		}

		/// <summary>
		/// Получает или задает текущую таблицу.
		/// </summary>
		internal virtual OtfEncodingRecordTable CurrentEncodingRecord {
			get {
				return this.currentEncodingRecord;
			}
			set {
				this.currentEncodingRecord = value;
			}
		}
		/// <summary>
		/// Доступ к именам глифов.
		/// </summary>
		internal virtual string[] GlyphNames
		{
			get
			{
				return this.glyphNames;
			}
			set
			{
				this.glyphNames = value;
			}
		}
		/// <summary>
		/// Получает или задает bounding box.
		/// </summary>
		internal BoundingBox FontBBox {
			get {
				return this.fontBBox;
			}
			set {
				this.fontBBox = value;
			}
		}

		internal ushort UnitsPerEm
		{
			get
			{
				return this.unitsPerEm;
			}
			set
			{
				this.unitsPerEm = value;
			}
		}

		internal short FormatLine
		{
			get
			{
				return this.variableInitialized;
			}
			set
			{
				this.variableInitialized = value;
			}
		}

		internal short UncheckPciture
		{
			get
			{
				return this.currentManager;
			}
			set
			{
				this.currentManager = value;
			}
		}

		internal short BatchBuildDisk
		{
			get
			{
				return this.optionsPosition;
			}
			set
			{
				this.optionsPosition = value;
			}
		}

		internal short ShowPane
		{
			get
			{
				return this.syncObjectHeader;
			}
			set
			{
				this.syncObjectHeader = value;
			}
		}

		internal short CopyMenu
		{
			get
			{
				return this.categorySet;
			}
			set
			{
				this.categorySet = value;
			}
		}

		internal short DeployDrive
		{
			get
			{
				return this.addressMap;
			}
			set
			{
				this.addressMap = value;
			}
		}

		internal short FreeDeployment
		{
			get
			{
				return this.activeUrl;
			}
			set
			{
				this.activeUrl = value;
			}
		}

		/// <summary>
		/// Создает обработчик шрифта по потоку шрифта и его подтипу.
		/// </summary>
		/// <param name="fontStream">Поток шрифта.</param>
		/// <param name="subType">Подтип шрифта.</param>
		/// <param name="fontName">Имя шрифта.</param>
		/// <param name="fontIndex">Номер шрифта в потоке.</param>
		/// <param name="excludeSystemFont">Не использовать системный шрифт.</param>
		/// <param name="useSystemFonts">Разрешить использование системного шрифта.</param>
		/// <returns>Обработчик шрифта.</returns>
		internal static FontProgram Open(System.IO.Stream fontStream, string subType, string fontName, int fontIndex, bool excludeSystemFont, bool useSystemFonts)
		{
			FontProgram helper = null;

			if (fontStream != null)
			{
				// Each probe below reads from the stream, so the position is saved and restored
				// before every following reader.
				long position = fontStream.Position;

				// A true result sends the stream down the TrueType branch, and the Type1 and
				// subtype checks are skipped.
				if (TrueTypeFontProgram.IncreasePlugin(fontStream))
				{
					fontStream.Position = position;
					TrueTypeFontProgram ttTable = new TrueTypeFontProgram();
					// A non-null result is treated as CFF data and parsed by CffFontProgram
					// instead of keeping the TrueType program.
					byte[] cffData = ttTable.AttachCommand(fontStream, fontIndex);
					if (cffData == null)
					{
						// The TrueType program is kept only when its Loca table is valid;
						// otherwise helper stays null and Open returns null.
						if (ttTable.PrintAction.GetFontTable(OtfTableTag.Loca).IsValid)
						{
							helper = ttTable;
						}
					}
					else
					{
						// The returned bytes are wrapped in memory, so the CFF parser reads them
						// from position 0 of a new stream.
						MemoryStream cffStream = new MemoryStream(cffData);
						CffFontProgram cffTable = new CffFontProgram();
						cffTable.AttachCommand(cffStream, true);
						helper = cffTable;
					}
				}
				else
				{
					fontStream.Position = position;

					// The Type1 signature check runs before the subtype comparisons, so a stream
					// recognised as Type1 is parsed as Type1 whatever subType says.
					if (Type1FontProgram.IsType1Font(fontStream))
					{
						fontStream.Position = position;
						Type1FontProgram cffTable = new Type1FontProgram();
						cffTable.AttachCommand(fontStream);
						helper = cffTable;
					}
					else if (subType == "/CIDFontType0C" || subType == "/Type1C")
					{
						// Subtypes are compared as exact, case-sensitive strings including the
						// leading slash.
						fontStream.Position = position;

						CffFontProgram cffTable = new CffFontProgram();
						cffTable.AttachCommand(fontStream, true);
						helper = cffTable;
					}
					else if (subType == "/CIDFontType0")
					{
						fontStream.Position = position;

						Type1FontProgram cffTable = new Type1FontProgram();
						cffTable.AttachCommand(fontStream);
						helper = cffTable;
					}
					else
					{
						// Any other subtype with a stream is replaced by a substitute chosen by
						// fontName, and the stream contents are not parsed.
						SubstituteFontProgram type3FontTable = new SubstituteFontProgram();
						type3FontTable.AttachCommand(fontName);
						helper = type3FontTable;
					}
				}
			}
			else
			{
				if (subType == "/Type3")
				{
					// A Type3 font gets a program with nothing attached.
					helper = new Type3FontProgram();
				}
				else if ((StandardFontProgram.CheckPath(fontName) && !excludeSystemFont && subType != "/TrueType")
						 && useSystemFonts)
				{
					// A standard font is used only if CheckPath accepts the name,
					// excludeSystemFont is false, subType is not "/TrueType" and useSystemFonts is
					// true. For example, excludeSystemFont = true falls through to the substitute.
					StandardFontProgram area = new StandardFontProgram();
					area.AttachCommand(fontName);
					helper = area;
				}
				else
				{
					SubstituteFontProgram type3FontTable = new SubstituteFontProgram();
					type3FontTable.AttachCommand(fontName);
					helper = type3FontTable;
				}
			}

			return helper;
		}

		internal virtual int GetGlyphIdByName(string name) {
			// The base implementation always reports 0, the same value the lookups below use for
			// no glyph.
			return 0;
		}
		/// <summary>
		/// Получить идентификатор глифа для кода символа.
		/// </summary>
		/// <param name="charCode">Код символа.</param>
		/// <returns>Идентификатор глифа или 0.</returns>
		internal int GetGlyphId(int charCode)
		{
			// Three lookups are tried in order, and each later one runs only while the result is
			// still 0.
			int lastItem = MapCodeToGlyphId(charCode);

			if (lastItem == 0)
			{
				// Retries with the code moved into the 0xF000 range. For example, 0x41 becomes
				// 0xF041, which finds glyphs in tables that key their characters there.
				lastItem = MapCodeToGlyphId(0xF000 + charCode);
			}

			// 0x22F7 falls back to the glyph for 0x2026 only when both earlier lookups failed.
			if (lastItem == 0 && charCode == 0x22F7)
			{
				lastItem = MapCodeToGlyphId(0x2026);
			}

			return lastItem;
		}
		/// <summary>
		/// Обертка для доступа к таблице кодирования символов.
		/// </summary>
		/// <param name="charCode">код символа.</param>
		/// <returns>идентификатор глифа или 0.</returns>
		internal virtual int MapCodeToGlyphId(int charCode)
		{
			if (currentEncodingRecord != null)
			{
				// The code is cast to ushort before lookup, so higher bits are dropped; for
				// example, 0x1F041 is looked up as 0xF041. A missing key yields 0.
				return currentEncodingRecord.EncodingMap.ContainsKey((ushort)charCode) ? currentEncodingRecord.EncodingMap[(ushort)charCode] : 0;
			}

			// With no encoding record selected, every code maps to 0.
			return 0;
		}

		/// <summary>
		/// Метод для получения информации о глифе с нужным кодом.
		/// </summary>
		/// <param name="glyphCode">Код глифа.</param>
		/// <param name="formStream">Поток, сохраняемый для дальнейшего доступа.</param>
		/// <returns>Информация о глифе.</returns>
		internal GlyphDefinition GetGlyph(int glyphCode, RenderFont formStream)
		{
			// The stored RenderFont is overwritten on every call, including cache hits.
			firstUri = formStream;
			if (glyphCache.ContainsKey(glyphCode))
			{
				return glyphCache[glyphCode];
			}
			else
			{
				// LoadGlyph runs at most once per glyph code for this instance, and repeated calls
				// return the stored definition.
				Mivoza.Pdf.Rendering.Core.Fonts.GlyphDefinition glyph = LoadGlyph(glyphCode);
				glyphCache[glyphCode] = glyph;
				return glyph;
			}
		}

		/// <summary>
		/// Выбрать предпочтительную таблицу кодирования символов.
		/// </summary>
		internal void OpenAspect()
		{
			if (this.EncodingRecords != null)
			{
                // The first pass walks from the last record to the first, so a later matching
                // record wins over an earlier one.
                for (int i = this.EncodingRecords.Length - 1; i >= 0; i--)
				{
					if (this.EncodingRecords[i] != null)
					{
                        if (this.EncodingRecords[i].Encoding == PdfFontEncoding.MicrosoftSymbol)
						{
							// Only MicrosoftSymbol records with platform/encoding pair (3,10) or
							// (0,4) and a non-empty map qualify in this pass.
							if ((this.EncodingRecords[i].PlatformID == 3 && this.EncodingRecords[i].EncodingID == 10) || (this.EncodingRecords[i].PlatformID == 0 && this.EncodingRecords[i].EncodingID == 4))
							{
								if (this.EncodingRecords[i].EncodingMap.Count > 0)
								{
									this.currentEncodingRecord = this.EncodingRecords[i];
									return;
								}
							}
						}
					}
				}

                // The second pass drops the platform/encoding condition and accepts any
                // MicrosoftSymbol record with a non-empty map. If neither pass matches,
                // currentEncodingRecord keeps its previous value.
                for (int i = this.EncodingRecords.Length - 1; i >= 0; i--)
				{
					if (this.EncodingRecords[i] != null)
					{
                        if (this.EncodingRecords[i].Encoding == PdfFontEncoding.MicrosoftSymbol)
						{
							if (this.EncodingRecords[i].EncodingMap.Count > 0)
							{
								this.currentEncodingRecord = this.EncodingRecords[i];
								return;
							}
						}
					}
				}
			}
		}
	}
}
