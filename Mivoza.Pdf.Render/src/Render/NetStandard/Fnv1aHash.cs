/*
 * Computes the 32-bit FNV-1a hash over a string's UTF-16 chars, returning 0 for null and the
 * offset basis for an empty string.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal sealed class Fnv1aHash
	{
		internal static uint LoadSelection(string str)
		{
			uint num = 0u;
			if (str != null)
			{
				num = 2166136261u;
				int i = 0;
				while (i < str.Length)
				{
					num = ((uint)str[i] ^ num) * 16777619u;
					i++;
				}
			}
			return num;
		}
	}
}
