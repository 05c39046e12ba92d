using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;

namespace Mivoza.Pdf.NetStandard {

	/// <summary>
	/// Lookup table of GSUB or GPOS: its type, flag, subtable offsets and mark filtering set
	/// </summary>
	internal class LookupTable : OtfTable
	{
		/// <summary>
		/// Lookup type
		/// </summary>
		protected ushort lookupType;

		/// <summary>
		/// Lookup flag
		/// </summary>
		protected LookupFlags lookupFlag;

		/// <summary>
		/// Number of subtables
		/// </summary>
		protected ushort subtableCount;

		/// <summary>
		/// Offsets of the subtables from the start of the lookup
		/// </summary>
		protected ushort[] subtableOffsets;

		/// <summary>
		/// Mark filtering set, present when the lookup flag asks for it
		/// </summary>
		protected ushort markFilteringSet;

		internal LookupTable()
		{
		}

		/// <summary>
		/// Lookup type
		/// </summary>
		internal ushort LookupType
		{
			get
			{
				return lookupType;
			}
			set
			{
				lookupType = value;
			}
		}

		/// <summary>
		/// Lookup flag
		/// </summary>
		internal LookupFlags LookupFlag
		{
			get
			{
				return lookupFlag;
			}
			set
			{
				lookupFlag = value;
			}
		}

		/// <summary>
		/// Number of subtables
		/// </summary>
		internal ushort SubtableCount
		{
			get
			{
				return subtableCount;
			}
			set
			{
				subtableCount = value;
			}
		}

		/// <summary>
		/// Offsets of the subtables from the start of the lookup
		/// </summary>
		internal ushort[] SubtableOffsets
		{
			get
			{
				return subtableOffsets;
			}
			set
			{
				subtableOffsets = value;
			}
		}


		/// <summary>
		/// Mark filtering set, present when the lookup flag asks for it
		/// </summary>
		internal ushort MarkFilteringSet
		{
			get
			{
				return markFilteringSet;
			}
			set
			{
				markFilteringSet = value;
			}
		}

		/// <summary>
		/// Fills an existing instance from the stream's current position, so the caller chooses
		/// where reading starts.
		/// </summary>
		internal static void ReadHeader(LookupTable lookup, Stream stream)
		{
			lookup.lookupType = ReadUInt16(stream, ref lookup.isValid);
			lookup.lookupFlag = (LookupFlags)ReadUInt16(stream, ref  lookup.isValid);

			lookup.subtableCount = ReadUInt16(stream, ref  lookup.isValid);
			// The array length is taken from the subtable count as read, so a zero value gives
			// an empty array.
			lookup.subtableOffsets = new ushort[lookup.subtableCount];
			ReadUInt16Values(stream, lookup.subtableOffsets, ref  lookup.isValid);

			// The trailing field is read only when the format carries the generatorAvailable flag.
			if ((lookup.LookupFlag & LookupFlags.generatorAvailable) == LookupFlags.generatorAvailable)
			{
				lookup.markFilteringSet = ReadUInt16( stream, ref  lookup.isValid);
			}
		}
	}
}
