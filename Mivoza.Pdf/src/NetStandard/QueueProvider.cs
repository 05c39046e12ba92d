namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class QueueProvider
    {
        // As specified in OpenType Spec:
        /// <remarks/>
        internal const ushort variableToken = 1/*Single Substitution*/;
        /// <remarks/>
        internal const ushort rootSession = 2/*Multiple Substitution*/;
        /// <remarks/>
        internal const ushort userDataLength = 3/*Alternate Substitution*/;
        /// <remarks/>
        internal const ushort propStoreMap = 4/*Ligature Substitution*/;
        /// <remarks/>
        internal const ushort generatorAvailable = 5/*contextual Subtable*/;
        /// <remarks/>
        internal const ushort captionHandle = 6/*Chaining contextual Subtable*/;
        /// <remarks/>
        internal const ushort urlHandle = 7/*Extension Subtable*/;
        /// <remarks/>
        internal const ushort propStoreInstance = 8/*Reverse Chaining contextual Subtable*/;

        /// <remarks/>
        public QueueProvider()
        {
        }
    }
}
