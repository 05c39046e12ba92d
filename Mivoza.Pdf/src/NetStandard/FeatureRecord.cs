/*
 * Reads one feature record from a font's feature list: a 32-bit tag and a 16-bit offset, then the
 * feature table the offset points to, but only for tags enabled in the options.
 * FeatureListTable.Read calls Read once per record, in order, and passes its own start position as
 * the base for the offset. Each call must therefore leave the stream just past its six bytes.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;

namespace Mivoza.Pdf.NetStandard {

	/// <summary>
	/// Table 54 DeviceOrVariationIndex subtable
	/// </summary>
	internal class FeatureRecord : OtfTable
	{
		/// <summary>
		/// Format, = 1, 2, or 3
		/// </summary>
		private FeatureTag featureTag;

		/// <summary>
		/// VariationIndex table containing delta-set index pair.
		/// </summary>
		private ushort featureOffset;

		private FeatureTable feature;

		internal FeatureRecord()
		{
		}

		internal FeatureTag FeatureTag
		{
			get
			{
				return featureTag;
			}
			set
			{
				featureTag = value;
			}
		}

		/// <summary>
		/// VariationIndex table containing delta-set index pair.
		/// </summary>
		internal ushort FeatureOffset
		{
			get
			{
				return featureOffset;
			}
			set
			{
				featureOffset = value;
			}
		}

		internal FeatureTable Feature
		{
			get
			{
				return feature;
			}
			set
			{
				feature = value;
			}
		}

		/// <summary>
		/// Returns null when the tag is not among the enabled pairs. A positive rootSession only
		/// sets IsValid, by checking that that many bytes fit in the stream.
		/// </summary>
		internal static FeatureRecord Read(Stream stream, int rootSession, long userDataLength, OtfFeatureOptions propStoreMap)
		{
			long originalPos = stream.Position;
			FeatureRecord table = new FeatureRecord();

			if (rootSession > 0)
				table.IsValid = (originalPos + rootSession <= stream.Length);

			table.featureTag = (FeatureTag)ReadUInt32( stream, ref table.isValid);
			table.featureOffset = ReadUInt16( stream, ref table.isValid);

			// Each tag counts only together with its own flag on propStoreMap. Any other tag, and
			// any listed tag whose flag is off, drops the record.
			if (
				(table.featureTag == FeatureTag.containerInitialized && propStoreMap.HasLang)
				|| (table.featureTag == FeatureTag.handlerDisposed && propStoreMap.HasSalt)
				|| (table.featureTag == FeatureTag.fontMap && propStoreMap.HasDlig)
				|| (table.featureTag == FeatureTag.activeTimer && propStoreMap.HasRclt)
				|| (table.featureTag == FeatureTag.parentLine && propStoreMap.HasRlig)
				|| (table.featureTag == FeatureTag.firstKeywords && propStoreMap.HasCalt)
				|| (table.featureTag == FeatureTag.dataCount && propStoreMap.HasLiga)
				|| table.featureTag == FeatureTag.pathAvailable && propStoreMap.HasCswh)
			{
								// The feature table lies elsewhere, at userDataLength plus the
								// offset counted from the stream start. For example, a base of 200
								// and an offset of 26 seek to 226.
								long currItemPos = stream.Position;
				stream.Seek(userDataLength + table.featureOffset, System.IO.SeekOrigin.Begin);

				table.feature = FeatureTable.Read( stream, 0);

				// Restoring the saved position lets the caller's loop go on to read the next
				// record.
				stream.Position = currItemPos;
			}
			else
			{
				table = null;
			}

			return table;
		}
		
		public virtual string AddAspect() {
			return featureTag.ToString();
		}
	}
}
