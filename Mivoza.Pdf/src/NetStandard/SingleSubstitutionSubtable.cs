/*
 * Parses a single substitution subtable in either of its two formats and maps each glyph to one
 * replacement. Read fills in the format 1 delta or the format 2 substitute array, then the
 * coverage table. CheckNode maps one glyph through its coverage index, and ReduceDomain applies
 * CheckNode across a whole run.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;
namespace Mivoza.Pdf.NetStandard {
	/// <summary>
	/// Single substitution subtable
	/// </summary>
	internal class SingleSubstitutionSubtable : SubstitutionSubtable
	{
		/// <summary>
		/// Format identifier
		/// </summary>
		private ushort generatorLength;

		/// <summary>
		/// Offset to Coverage table, from beginning of the subtable
		/// </summary>
		private ushort logHeader;

		private CoverageTable containerHeader;

		/// <summary>
		/// Signed delta that format 1 adds to covered glyph ids.
		/// </summary>
		private short outputCollection;

		private ushort queryList;

		/// <summary>
		/// Replacement glyphs for format 2, indexed by coverage index.
		/// </summary>
		private ushort[] firstWindow;

		public SingleSubstitutionSubtable()
		{

		}

		internal ushort AllocateFile
		{
			get
			{
				return generatorLength;
			}
			set
			{
				generatorLength = value;
			}
		}

		internal ushort AttachStore
		{
			get
			{
				return logHeader;
			}
			set
			{
				logHeader = value;
			}
		}

		internal CoverageTable PrintControl
		{
			get
			{
				return containerHeader;
			}
			set
			{
				containerHeader = value;
			}
		}

		/// <summary>
		/// Only used for substFormat = 1
		/// </summary>
		internal short AllocateComponent
		{
			get
			{
				return outputCollection;
			}
			set
			{
				outputCollection = value;
			}
		}

		/// <summary>
		/// Only used for substFormat = 2
		/// </summary>
		internal ushort QuoteClient
		{
			get
			{
				return queryList;
			}
			set
			{
				queryList = value;
			}
		}

		/// <summary>
		/// Only used for substFormat = 2
		/// </summary>
		internal ushort[] ListAction
		{
			get
			{
				return firstWindow;
			}
			set
			{
				firstWindow = value;
			}
		}

		/// <summary>
		/// The format fields are read first because they directly follow the header. The coverage
		/// table is reached afterwards by seeking to its offset from the entry position. An unknown
		/// format marks the table invalid, yet the coverage table is still read when its offset is
		/// non-zero.
		/// </summary>
		internal static SingleSubstitutionSubtable Read(Stream stream)
		{
			long originalPos = stream.Position;
			SingleSubstitutionSubtable table = new SingleSubstitutionSubtable();

			table.generatorLength = ReadUInt16(stream, ref  table.isValid);

			table.logHeader = ReadUInt16(stream, ref  table.isValid);

			switch (table.generatorLength)
			{
				case 1:
					table.outputCollection = ReadInt16(stream, ref  table.isValid);
					break;

				case 2:
					table.queryList = ReadUInt16(stream, ref  table.isValid);
					table.firstWindow = new ushort[table.queryList];
					ReadUInt16Values(stream, table.firstWindow, ref  table.isValid);
					break;

				default:
					table.isValid = false;
					break;
			}

			if (table.logHeader > 0)
			{
				stream.Seek(originalPos + table.logHeader, System.IO.SeekOrigin.Begin);

				table.containerHeader = CoverageTable.Read(stream);
			}

			return table;
		}

		/// <summary>
		/// Format 1 adds the delta only to glyphs listed in the coverage table; for
		/// example, glyph 10 with a delta of -3 gives 7.
		/// </summary>
		internal override int CheckNode(int variableToken)
		{
			int substitute = variableToken;

			switch (generatorLength)
			{
				case 1:
					if (containerHeader != null && containerHeader.GetCoverageIndex(variableToken) >= 0)
					{
						// The sum is an int, and the ushort cast in ReduceDomain keeps only its
						// low 16 bits, so there glyph 2 with a delta of -3 becomes 65535.
						substitute = variableToken + outputCollection;
					}
					break;

				case 2:
					// Coverage index i selects firstWindow[i]. For example, with substitutes [40,
					// 41] a glyph at index 1 becomes 41. Uncovered glyphs and indexes past the
					// array stay as they are.
					if (containerHeader != null)
					{
						int index = containerHeader.GetCoverageIndex(variableToken);

						if (index >= 0 && index < firstWindow.Length)
						{
							substitute = firstWindow[index];
						}
					}
					break;
			}

			return substitute;
		}

		/// <summary>
		/// Rewrites the given array in place and returns that same array, so a caller that passes
		/// its own array sees it changed. Formats other than 1 or 2 leave every glyph unchanged.
		/// </summary>
		internal override ushort[] ReduceDomain(params ushort[] variableToken)
		{
			for (int i = 0; i < variableToken.Length; i++)
			{
				variableToken[i] = (ushort)CheckNode(variableToken[i]);
			}

			return variableToken;
		}
		public virtual string AddAspect() {
			return "Single lookup";
		}
	}
}
