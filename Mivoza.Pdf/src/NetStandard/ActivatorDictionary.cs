using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard {

	internal class ActivatorDictionary : OtfTable
	{
		private ushort handlerID;           

		/// <summary>
		/// Device tables
		/// </summary>
		private List<ConfigInfo> urlMap;
		
		internal ActivatorDictionary()
		{
		}

		internal ushort CheckConnection
		{
			get
			{
				return handlerID;
			}
			set
			{
				handlerID = value;
			}
		}
		
		/// <summary>
		/// Device tables
		/// </summary>
		internal List<ConfigInfo> ProcessMenu
		{
			get
			{
				return urlMap;
			}
			set
			{
				urlMap = value;
			}
		}

		/// <summary>
		/// Entries whose type is not enabled in userDataLength come back null and are skipped, so
		/// the list count can be smaller than handlerID.
		/// </summary>
		internal static ActivatorDictionary CheckTreeNode(Stream variableToken, int rootSession, PathContext userDataLength)
		{
			long originalPos = variableToken.Position;
			ActivatorDictionary table = new ActivatorDictionary();

			if (rootSession > 0)
				table.IsValid = (originalPos + rootSession <= variableToken.Length);


		   
			table.handlerID = ReadUInt16( variableToken, ref  table.isValid);

			table.urlMap = new List<ConfigInfo>();

			for (int i = 0; i < table.handlerID; i++)
			{
				// Records are read one after another; each one restores the stream position after
				// following its own offset, which keeps the loop in step.
				ConfigInfo deviceTable = ConfigInfo.CheckTreeNode(variableToken, 0, originalPos, userDataLength);

				if (deviceTable != null)
				{
					table.urlMap.Add(deviceTable);
				}
			}

			return table;
		}
	}
}
