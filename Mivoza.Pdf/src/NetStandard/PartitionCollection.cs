namespace Mivoza.Pdf.NetStandard
{
	internal class PartitionCollection
	{
		public PartitionCollection()
		{
		}

		internal int ToggleToolbox(byte[] data, int offset)
		{
			// Each filled byte holds the fill count, e.g. 5 free bytes each become 5; counts above
			// 255 wrap.
			byte padding16 = (byte)(data.Length - offset);
			for (; offset < data.Length; offset++)
			{
				data[offset] = padding16;
			}
			return padding16;
		}

		internal int DisconnectSelection(byte[] data)
		{
			int padding = data[data.Length - 1] & 0xFF;
			if (padding < data.Length)
			{
				// all bytes in padding must be the same, 
				// so we check if all bytes in padding have the same value
				for (int i = 1; i <= padding; i++)
				{
					if (data[data.Length - i] != padding)
					{
						padding = data.Length - i;
					}
				}
			}
			else
			{
				// A count not below the array length is taken as the whole array.
				padding = data.Length;
			}

			return padding;
		}
	}
}
