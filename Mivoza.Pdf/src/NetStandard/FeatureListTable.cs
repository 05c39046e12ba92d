using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard {

	internal class FeatureListTable : OtfTable
	{
		private ushort featureCount;           

		/// <summary>
		/// Device tables
		/// </summary>
		private List<FeatureRecord> featureRecords;
		
		internal FeatureListTable()
		{
		}

		internal ushort FeatureCount
		{
			get
			{
				return featureCount;
			}
			set
			{
				featureCount = value;
			}
		}
		
		/// <summary>
		/// Device tables
		/// </summary>
		internal List<FeatureRecord> FeatureRecords
		{
			get
			{
				return featureRecords;
			}
			set
			{
				featureRecords = value;
			}
		}

		/// <summary>
		/// Entries whose type is not enabled in userDataLength come back null and are skipped, so
		/// the list count can be smaller than featureCount.
		/// </summary>
		internal static FeatureListTable Read(Stream stream, int rootSession, OtfFeatureOptions userDataLength)
		{
			long originalPos = stream.Position;
			FeatureListTable table = new FeatureListTable();

			if (rootSession > 0)
				table.IsValid = (originalPos + rootSession <= stream.Length);


		   
			table.featureCount = ReadUInt16( stream, ref  table.isValid);

			table.featureRecords = new List<FeatureRecord>();

			for (int i = 0; i < table.featureCount; i++)
			{
				// Records are read one after another; each one restores the stream position after
				// following its own offset, which keeps the loop in step.
				FeatureRecord deviceTable = FeatureRecord.Read(stream, 0, originalPos, userDataLength);

				if (deviceTable != null)
				{
					table.featureRecords.Add(deviceTable);
				}
			}

			return table;
		}
	}
}
