namespace Mivoza.Pdf.NetStandard {
    /// <summary>
    /// Base of the ICC profile tag types (IccCurveType, OptionsProvider, PathAttribute): the tag
    /// signature, the profile data, where the tag element starts and where its body begins after
    /// the 4-byte type signature and the 4 reserved bytes.
    /// </summary>
    internal class IccTagType {
        internal int windowLength;
        internal byte[] versionHandle;
        internal int namesMap;
        internal int timerSet;
        protected internal IccTagType(int tag, byte[] data, int offset, int bodyOffset) {
            this.windowLength = tag;
            this.versionHandle = data;
            this.namesMap = offset;
            this.timerSet = bodyOffset;
        }
    }
}
