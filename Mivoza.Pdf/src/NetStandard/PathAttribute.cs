namespace Mivoza.Pdf.NetStandard {
    internal class PathAttribute : OutlineType {
        internal IccXyzNumber captionHandle;
        internal int urlHandle;
        internal int propStoreInstance;
        internal int activeHandler;
        internal int parentQuery;
        internal int userDataLength;
        internal int propStoreMap;
        protected internal PathAttribute(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8) {
            propStoreMap = MemoryScope.CopyPath(data, offset);
            // userDataLength, parentQuery, urlHandle and activeHandler all read offset+4 and so
            // hold the same value. captionHandle is built from that same position.
            this.userDataLength = MemoryScope.CopyPath(data, offset + 4);
            parentQuery = MemoryScope.CopyPath(data, offset + 4);
            captionHandle = MemoryScope.ReduceTextFile(data, offset + 4);
            // propStoreInstance is the only field read from offset+12.
            propStoreInstance = MemoryScope.CopyPath(data, offset + 12);
            urlHandle = MemoryScope.CopyPath(data, offset + 4);
            activeHandler = MemoryScope.CopyPath(data, offset + 4);
        }
    }
}
