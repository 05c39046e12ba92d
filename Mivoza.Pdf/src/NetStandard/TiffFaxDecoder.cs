/*
 * Holds the state for a decoder set up from a compression mode, several integer settings and a
 * list of byte arrays. The constructor stores these and derives one size from the second argument.
 * It leaves every other field, and the byte codes 0 to 12 declared above, untouched.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard {
	internal partial class TiffFaxDecoder {
		private int variableToken;
		private int rootSession;
		private int userDataLength;
		private List<byte[]> propStoreMap;
		private int generatorAvailable;
		private int captionHandle;
		private byte[] urlHandle;
		private bool propStoreInstance;
		private const int activeHandler = 1;

		private const byte parentQuery = 0;
		private const byte dataAvailable = 1;
		private const byte nextContainer = 2;
		private const byte categoryHandle = 3;
		private const byte idCount = 4;
		private const byte parentGenerator = 5;
		private const byte generatorLength = 6;
		private const byte filterList = 7;
		private const byte firstUri = 8;
		private const byte sessionCollection = 9;
		private const byte nextVersion = 10;
		private const byte captionInstance = 11;
		private const byte activeAddress = 12;

		private int reasonHeader;
		private int generator;
		private int parentValues;
		private int[] lastWrapper;
		private int colorDisposed;
		private int colorSet;
		private int windowLength;
		private int versionHandle;
		private int activeId;
		private int variableInitialized;
		private int currentManager;
		private byte[] optionsPosition;
		private int syncObjectHeader;
		private TiffCompression categorySet;
		private int addressMap;
		private int activeUrl;
		private byte[] childHandler;

		/// <summary>
		/// Each argument after the first is stored in the field named like the parameter before it.
		/// For example, the rootSession argument goes to variableToken, and the generatorAvailable
		/// list goes to propStoreMap.
		/// </summary>
		internal TiffFaxDecoder(TiffCompression variableToken, int rootSession, int userDataLength, int propStoreMap, List<byte[]> generatorAvailable, int captionHandle) {
			this.categorySet = variableToken;
			this.variableToken = rootSession;
			this.rootSession = userDataLength;
			this.userDataLength = propStoreMap;
			this.propStoreMap = generatorAvailable;
			this.generatorAvailable = captionHandle;
			propStoreInstance = false;
			// Divides the rootSession argument by 8, rounding up, so 1728 gives 216 and 10 gives
			// 2. This value is also the one stored in variableToken.
			this.captionHandle = (rootSession + 7) / 8;
		}
	}
}
