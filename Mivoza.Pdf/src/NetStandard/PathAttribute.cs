/*
 * Reads a tag's fields from a byte array at fixed offsets and keeps them without further checks.
 */
namespace Mivoza.Pdf.NetStandard {
    internal class PathAttribute : IccTagType {
        internal IccXyzNumber captionHandle;
        internal int urlHandle;
        internal int propStoreInstance;
        internal int activeHandler;
        internal int parentQuery;
        internal int userDataLength;
        internal int propStoreMap;
        protected internal PathAttribute(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8) {
            propStoreMap = IccBigEndianReader.CopyPath(data, offset);
            this.userDataLength = IccBigEndianReader.CopyPath(data, offset + 4);
            // userDataLength, parentQuery, urlHandle and activeHandler all read offset + 4, so
            // they hold the same value; captionHandle also starts there.
            parentQuery = IccBigEndianReader.CopyPath(data, offset + 4);
            captionHandle = IccBigEndianReader.ReduceTextFile(data, offset + 4);
            // The only field read from offset + 12.
            propStoreInstance = IccBigEndianReader.CopyPath(data, offset + 12);
            urlHandle = IccBigEndianReader.CopyPath(data, offset + 4);
            activeHandler = IccBigEndianReader.CopyPath(data, offset + 4);
        }
    }
}
