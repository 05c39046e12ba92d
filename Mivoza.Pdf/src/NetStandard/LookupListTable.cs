using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;

namespace Mivoza.Pdf.NetStandard {
	internal class LookupListTable : OtfTable
	{
		/// <summary>
		/// Number of device tables
		/// </summary>
		private ushort variableHandle;

		private ushort[] filterCount;

		private LookupTable[] idEnabled;

		internal LookupListTable()
		{
		}

		internal ushort ExitLine
		{
			get
			{
				return variableHandle;
			}
			set
			{
				variableHandle = value;
			}
		}

		internal ushort[] CleanContext
		{
			get
			{
				return filterCount;
			}
			set
			{
				filterCount = value;
			}
		}

		internal LookupTable[] ViewDeployment
		{
			get
			{
				return idEnabled;
			}
			set
			{
				idEnabled = value;
			}
		}

		/// <summary>
		/// Offsets are relative to the entry position. A positive tableLength is treated as the
		/// table length and is checked against the stream length.
		/// </summary>
		internal static LookupListTable Read(Stream stream, int tableLength, OtfGsubTable gsubTable, OtfGposTable gposTable)
		{
			long originalPos = stream.Position;
			LookupListTable table = new LookupListTable();

			if (tableLength > 0)
				table.IsValid = (originalPos + tableLength <= stream.Length);

			table.variableHandle = ReadUInt16(stream, ref  table.isValid);

			// Device tables
			table.filterCount = new ushort[table.variableHandle];
			ReadUInt16Values(stream, table.filterCount, ref  table.isValid);

			table.idEnabled = new LookupTable[table.variableHandle];

			// Only one of the two readers is used, and gsubTable takes precedence. If both
			// are null, the array keeps null entries.
			if (gsubTable != null)
			{
				for (int tableIndex = 0; tableIndex < table.variableHandle; tableIndex++)
				{
					// The offset array was read first, because each seek here leaves the stream
					// inside a device table.
					stream.Seek(originalPos + table.filterCount[tableIndex], System.IO.SeekOrigin.Begin);
					table.idEnabled[tableIndex] = SubstitutionLookup.Read(stream, 0, gsubTable);
				}
			}
			else if (gposTable != null)
			{
				for (int tableIndex = 0; tableIndex < table.variableHandle; tableIndex++)
				{
					stream.Seek(originalPos + table.filterCount[tableIndex], System.IO.SeekOrigin.Begin);
					table.idEnabled[tableIndex] = PositioningLookup.Read(stream, 0, gposTable);
				}
			}

			return table;
		}
	}
}
