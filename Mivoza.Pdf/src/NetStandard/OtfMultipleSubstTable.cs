/*
 * Parses a multiple substitution subtable and applies it to glyph runs, replacing each glyph found
 * in its coverage table with a sequence of zero or more glyphs. Read loads the coverage table and
 * every sequence up front. ReduceDomain then looks up each input glyph by its coverage index and
 * picks the sequence stored at that index.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard {

	/// <summary>
	/// Multiple substitution subtable
	/// </summary>
	internal class OtfMultipleSubstTable : SubstitutionSubtable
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
		/// Holds one glyph sequence per coverage index, in the order of the offsets read by Read.
		/// </summary>
		private ushort[][] rootUri;

		public OtfMultipleSubstTable()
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
		/// Substitute glyph sequences
		/// </summary>
		internal ushort[][] SortPlugin
		{
			get
			{
				return rootUri;
			}
			set
			{
				rootUri = value;
			}
		}

	   /// <summary>
	   /// All offsets count from the position at entry. Each sequence is a 16-bit count followed by
	   /// that many glyph ids. The stream is left where the last sequence ended, not at the entry
	   /// position.
	   /// </summary>
	   internal static OtfMultipleSubstTable Read(Stream stream)
	   {
		   long originalPos = stream.Position;
		   OtfMultipleSubstTable table = new OtfMultipleSubstTable();

		   table.generatorLength = ReadUInt16(stream, ref  table.isValid);

		   table.logHeader = ReadUInt16(stream, ref table.isValid);
		   ushort rangeCount = ReadUInt16(stream, ref  table.isValid);

		   ushort[] rangeOffsets = new ushort[rangeCount];
		   ReadUInt16Values(stream, rangeOffsets, ref  table.isValid);


		   // An offset of zero leaves the coverage table null, and ReduceDomain then returns its
		   // input unchanged.
		   if (table.logHeader > 0)
		   {
			   stream.Seek(originalPos + table.logHeader, System.IO.SeekOrigin.Begin);

			   table.containerHeader = CoverageTable.Read(stream);
		   }

		   table.rootUri = new ushort[rangeCount][];

		   for (int rangeIndex = 0; rangeIndex < rangeCount; rangeIndex++)
		   {
			   stream.Seek(originalPos + rangeOffsets[rangeIndex], System.IO.SeekOrigin.Begin);

			   ushort glyphCount = ReadUInt16(stream, ref  table.isValid);

			   table.rootUri[rangeIndex] = new ushort[glyphCount];
			   ReadUInt16Values(stream, table.rootUri[rangeIndex], ref  table.isValid);
		   }

		   return table;
	   }

		/// <summary>
		/// Builds a new array. For example, input [5, 9], where 5 has coverage index 0 with
		/// sequence [20, 21] and 9 is not covered, gives [20, 21, 9]. An empty sequence removes its
		/// glyph, and a coverage index past the number of sequences keeps the glyph.
		/// </summary>
		internal override ushort[] ReduceDomain(params ushort[] variableToken)
		{
			if (containerHeader != null)
			{                
				List<ushort> list = new List<ushort>();

				for (int i = 0; i < variableToken.Length; i++)
				{
					int index = containerHeader.GetCoverageIndex(variableToken[i]);

					if (index >= 0 && index < rootUri.Length)
					{
						list.AddRange(rootUri[index]);
					}
					else
					{
						list.Add(variableToken[i]);
					}
				}

				variableToken = list.ToArray();
			}

			return variableToken;
		}

		public virtual string AddAspect() {
			return "Multiple lookup";
		}
	}
}
