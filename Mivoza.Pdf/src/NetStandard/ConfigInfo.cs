using Mivoza.Pdf.Graphics.Fonts.Otf;
using System.IO ;

namespace Mivoza.Pdf.NetStandard {

	/// <summary>
	/// Table 54 DeviceOrVariationIndex subtable
	/// </summary>
	internal class ConfigInfo : OtfTable
	{
		/// <summary>
		/// Format, = 1, 2, or 3
		/// </summary>
		private OptionsLoader currentOptions;

		/// <summary>
		/// VariationIndex table containing delta-set index pair.
		/// </summary>
		private ushort rootUserData;

		private ContextEditor parentPath;

		internal ConfigInfo()
		{
		}

		internal OptionsLoader RemoveConnection
		{
			get
			{
				return currentOptions;
			}
			set
			{
				currentOptions = value;
			}
		}

		/// <summary>
		/// VariationIndex table containing delta-set index pair.
		/// </summary>
		internal ushort ReplaceRegistry
		{
			get
			{
				return rootUserData;
			}
			set
			{
				rootUserData = value;
			}
		}

		internal ContextEditor PrintStub
		{
			get
			{
				return parentPath;
			}
			set
			{
				parentPath = value;
			}
		}

		/// <summary>
		/// userDataLength is the absolute base that the record's offset is added to, not a length.
		/// The record returns null when its type is not enabled in propStoreMap.
		/// </summary>
		internal static ConfigInfo CheckTreeNode(Stream variableToken, int rootSession, long userDataLength, PathContext propStoreMap)
		{
			long originalPos = variableToken.Position;
			ConfigInfo table = new ConfigInfo();

			if (rootSession > 0)
				table.IsValid = (originalPos + rootSession <= variableToken.Length);

			table.currentOptions = (OptionsLoader)ReadUInt32( variableToken, ref table.isValid);
			table.rootUserData = ReadUInt16( variableToken, ref table.isValid);

			if (
				(table.currentOptions == OptionsLoader.containerInitialized && propStoreMap.HideOptions)
				|| (table.currentOptions == OptionsLoader.handlerDisposed && propStoreMap.RemoveConfig)
				|| (table.currentOptions == OptionsLoader.fontMap && propStoreMap.ResolveMemory)
				|| (table.currentOptions == OptionsLoader.activeTimer && propStoreMap.SortTextFile)
				|| (table.currentOptions == OptionsLoader.parentLine && propStoreMap.FreePlugin)
				|| (table.currentOptions == OptionsLoader.firstKeywords && propStoreMap.PublishDevice)
				|| (table.currentOptions == OptionsLoader.dataCount && propStoreMap.Uncheck)
				|| table.currentOptions == OptionsLoader.pathAvailable && propStoreMap.ListDevice)
			{
								// The position is saved so the caller can continue with the next
								// sequential record after the seek below.
								long currItemPos = variableToken.Position;
				variableToken.Seek(userDataLength + table.rootUserData, System.IO.SeekOrigin.Begin);

				table.parentPath = ContextEditor.CheckTreeNode( variableToken, 0);

				variableToken.Position = currItemPos;
			}
			else
			{
				// Disabled types return null, but the record's fields have still been consumed
				// from the stream.
				table = null;
			}

			return table;
		}
		
		public virtual string AddAspect() {
			return currentOptions.ToString();
		}
	}
}
