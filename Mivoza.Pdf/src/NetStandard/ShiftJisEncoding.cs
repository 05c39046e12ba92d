/*
 * Decodes mixed single- and double-byte text into glyphs and skips any byte it cannot map.
 */
namespace Mivoza.Pdf.NetStandard
{
	using System.Collections.Generic;
	using Mivoza.Pdf.Content;
	internal class ShiftJisEncoding : CodeMapEncoding
	{
		private int[] userDataLength;
		private static Dictionary<int, int> propStoreMap;
		internal override List<PdfTextGlyph> ResolveMemory(byte[] variableToken)
		{
			List<PdfTextGlyph> list = new List<PdfTextGlyph>();
			for (int i = 0; i < variableToken.Length; i++)
			{
				PdfTextGlyph pdfTextGlyph = null;
				// Bytes below 128 stand for themselves. Lead bytes 129–132, 135–159 and 224–234
				// join the next byte into one code looked up in the shared table, so 0x81 0x40
				// gives 33088. Bytes 161–223 index the per-instance table counting from 161.
				if (variableToken[i] < 128)
				{
					pdfTextGlyph = new PdfTextGlyph();
					pdfTextGlyph.CharCode = variableToken[i];
					pdfTextGlyph.Text = ((char)variableToken[i]).ToString();
				}
				else if (((variableToken[i] >= 129 && variableToken[i] <= 132) || (variableToken[i] >= 135 && variableToken[i] <= 159) || (variableToken[i] >= 224 && variableToken[i] <= 234)))
				{
					if (i + 1 < variableToken.Length)
					{
						int code = variableToken[i] * 256 + (int)variableToken[i + 1];
						int unicode;
						if (propStoreMap != null && propStoreMap.TryGetValue(code, out unicode))
						{
							pdfTextGlyph = new PdfTextGlyph();
							pdfTextGlyph.CharCode = code;
							pdfTextGlyph.CharCodeSize = 2;
							pdfTextGlyph.Text = ((char)unicode).ToString();
						}
						// The trail byte is consumed even when the pair has no mapping, and a lead
						// byte at the very end yields nothing.
						i++;
					}
				}
				else if (variableToken[i] >= 161 && variableToken[i] <= 223)
				{
					int index = variableToken[i] - 161;
					if (this.userDataLength != null && index < this.userDataLength.Length)
					{
						pdfTextGlyph = new PdfTextGlyph();
						pdfTextGlyph.CharCode = variableToken[i];
						pdfTextGlyph.Text = ((char)this.userDataLength[index]).ToString();
					}
				}
				if (pdfTextGlyph != null)
				{
					list.Add(pdfTextGlyph);
				}
			}
			return list;
		}
	}
}
