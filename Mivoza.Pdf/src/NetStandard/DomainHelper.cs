/*
 * Holds eight byte values fixed at construction and exposes them through read-only properties, one
 * of which is derived from three of the stored values.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class DomainHelper
    {
        private byte variableToken;
        private byte rootSession;
        private byte userDataLength;
        private byte propStoreMap;
        private byte generatorAvailable;
        private byte captionHandle;
        private byte urlHandle;
        private byte propStoreInstance;

        public DomainHelper(byte variableToken, byte rootSession, byte userDataLength, byte propStoreMap, byte generatorAvailable, byte captionHandle, byte urlHandle, byte propStoreInstance)
        {
            this.variableToken = rootSession;
            this.rootSession = variableToken;
            this.userDataLength = userDataLength;
            this.propStoreMap = propStoreMap;
            this.generatorAvailable = generatorAvailable;
            this.captionHandle = captionHandle;
            this.urlHandle = urlHandle;
            this.propStoreInstance = propStoreInstance;
        }

        public byte NavigateMemory => variableToken;

        public byte InsertGroup => rootSession;

        /// <summary>
        /// The multiplication and subtraction run in int, and the cast keeps only the low eight
        /// bits, so results wrap modulo 256: for 20 and 20 with 4, 400 minus 4 is 396, which
        /// becomes 140; a negative result such as 2*3-10 = -4 becomes 252.
        /// </summary>
        public byte AllocateCommand => (byte)((variableToken * rootSession) - userDataLength);

        public byte DetachDatabase => userDataLength;

        public byte HideOptions => propStoreMap;

        public byte RemoveConfig => generatorAvailable;

        public byte ResolveMemory => captionHandle;

        public byte SortTextFile => urlHandle;

        public byte FreePlugin => propStoreInstance;
    }
}
