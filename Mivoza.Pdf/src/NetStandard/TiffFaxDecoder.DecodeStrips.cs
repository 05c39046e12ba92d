using Mivoza.Pdf.Core;
using BitMiracle.LibTiff.Classic;

namespace Mivoza.Pdf.NetStandard {
	internal partial class TiffFaxDecoder {
		/// <summary>
		/// Decodes the strips of a fax-coded TIFF frame (compression 2: modified Huffman, 3: T.4,
		/// 4: T.6) into rows of the frame's width, 1 bits for black. The fields hold what the
		/// constructor was given: categorySet the compression, variableToken the width,
		/// rootSession the height, userDataLength the rows per strip, propStoreMap the strips and
		/// generatorAvailable the fill order.
		/// </summary>
		internal PdfBlockStream DecodeStrips() {
			PdfBlockStream result = new PdfBlockStream();
			Compression compression = categorySet == TiffCompression.rootSession ? Compression.CCITTRLE
				: (categorySet == TiffCompression.userDataLength ? Compression.CCITTFAX3 : Compression.CCITTFAX4);
			int remaining = rootSession;
			for (int i = 0; i < propStoreMap.Count && remaining > 0; i++) {
				int rows = userDataLength > 0 ? System.Math.Min(userDataLength, remaining) : remaining;
				byte[] decoded = CcittFaxDecoder.DecodeFax(propStoreMap[i], variableToken, rows, compression, false, false, generatorAvailable);
				result.Write(decoded, 0, decoded.Length);
				remaining -= rows;
			}
			result.Position = 0;
			return result;
		}
	}
}
