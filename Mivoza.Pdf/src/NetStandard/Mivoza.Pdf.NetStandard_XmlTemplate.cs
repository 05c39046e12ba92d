/*
 * Parses a set of small binary records that share the OtfTable read helpers. FileToken reads two
 * 16-bit values and a 32-bit offset, jumps to that offset plus a base the caller supplies, and
 * hands a derived count to PageLoader.Read. PageLoader.Read reads an 8-byte XmlFileFactory header
 * whose first value picks one of five PageLoader subclasses, reads that layout, and keeps the
 * header on the result. Each subclass overrides NavigateTextFile to turn a 16-bit value into a
 * 32-bit result from its own data. EditorSettings and PageConverter are fixed runs of single
 * bytes, and EditorSettings is nested inside layouts 2 and 5.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;
using System;
using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class FileToken : OtfTable
    {
        private ushort colorCollection;
        private ushort keywordsCollection;
        private PageLoader captionDisposed;

        internal ushort DeletePath
        {
            get
            {
                return colorCollection;
            }
        }

        internal ushort NavigateOutline
        {
            get
            {
                return keywordsCollection;
            }
        }

        internal PageLoader DetachXmlFile
        {
            get
            {
                return captionDisposed;
            }
        }


        internal FileToken()
        {

        }



        /// <summary>
        /// The stream must be positioned at this record when Read is called. userDataLength is an
        /// absolute base that publishProxy is added to, so the later seek is measured from the
        /// start of the stream, not from this record.
        /// </summary>
        internal static FileToken Read(Stream stream, uint rootSession, uint userDataLength)
        {
            long startPosition = stream.Position;

            FileToken test = new FileToken();

            // A zero rootSession skips the bounds check and leaves IsValid unchanged.
            if (rootSession > 0)
            {
                test.IsValid = (startPosition + rootSession > stream.Length) ? false : true;
            }

            // Each helper gets the isValid field by ref, so it can update this instance's flag
            // directly.
            test.colorCollection = ReadUInt16(stream, ref test.isValid);
            test.keywordsCollection = ReadUInt16(stream, ref test.isValid);
            uint publishProxy = ReadUInt32(stream, ref test.isValid);

            // This is an absolute seek. With userDataLength 1000 and publishProxy 40, the stream
            // moves to byte 1040 wherever this record sat.
            long dummy = stream.Seek(userDataLength + publishProxy, SeekOrigin.Begin);

            // The count is the difference of the two 16-bit values plus 2: values 10 and 14 give
            // 14 - 10 + 2 = 6. Layouts 1 and 3 use this count as their array length.
            test.captionDisposed = PageLoader.Read(stream, (uint)test.keywordsCollection - (uint)test.colorCollection + 2U);

            return test;
        }
    }

    /// <summary>
    /// A fixed 8-byte header: two 16-bit values, then a 32-bit value, read in that order with no
    /// seeking. DeleteAddin is the value PageLoader.Read switches on.
    /// </summary>
    internal class XmlFileFactory : OtfTable
    {
        private ushort timerHandle;
        private ushort activeSession;
        private uint propStoreCache;

        internal ushort DeleteAddin
        {
            get
            {
                return timerHandle;
            }
        }

        internal ushort UnregisterMenu
        {
            get
            {
                return activeSession;
            }
        }


        internal uint ConnectAspect
        {
            get
            {
                return propStoreCache;
            }
        }

        internal XmlFileFactory()
        {

        }

        internal static XmlFileFactory Read(Stream stream, uint rootSession)
        {
            long startPosition = stream.Position;

            XmlFileFactory categoryObject = new XmlFileFactory();

            if (rootSession > 0)
            {
                categoryObject.IsValid = (startPosition + rootSession > stream.Length) ? false : true;
            }

            categoryObject.timerHandle = ReadUInt16(stream, ref categoryObject.isValid);
            categoryObject.activeSession = ReadUInt16(stream, ref categoryObject.isValid);
            categoryObject.propStoreCache = ReadUInt32(stream, ref categoryObject.isValid);

            return categoryObject;
        }
    }

    /// <summary>
    /// Base class for the five layouts. Its own NavigateTextFile returns 0, and nextAddress is
    /// filled only by Read after the subclass has been built.
    /// </summary>
    internal class PageLoader : OtfTable
    {
        protected XmlFileFactory nextAddress;

        internal PageLoader()
        {

        }

        internal XmlFileFactory ConnectSelection
        {
            get
            {
                return nextAddress;
            }
        }

        /// <summary>
        /// The header is read first, so the stream must point at it, and the layout data is read
        /// straight after it. rootSession reaches only layouts 1 and 3, as their element count. A
        /// header value outside 1 to 5 reads nothing further and returns null, so callers must
        /// check for null.
        /// </summary>
        static internal PageLoader Read(Stream stream, uint rootSession)
        {
            PageLoader stub = null;

            // Zero skips the header's bounds check.
            XmlFileFactory header = XmlFileFactory.Read(stream, 0);

            switch (header.DeleteAddin)
            {
                case 1:
                    {
                        stub = ResourceCollection.Read(stream, rootSession); break;
                    }

                case 2:
                    {
                        stub = ComponentTree.Read(stream); break;
                    }

                case 3:
                    {
                        stub = PathSettings.Read(stream, rootSession); break;
                    }

                case 4:
                    {
                        stub = ProcessList.Read(stream); break;
                    }

                case 5:
                    {
                        stub = QueueSite.Read(stream); break;
                    }
            }

            // The header is attached only when a layout was built; with a null result it is
            // dropped.
            if (stub != null)
            {
                stub.nextAddress = header;
            }

            return stub;
        }

        internal virtual uint NavigateTextFile(ushort variableToken, ushort rootSession)
        {
            return 0;
        }
    }

    /// <summary>
    /// Layout 1: a table of 32-bit values, indexed by the difference of NavigateTextFile's two
    /// arguments.
    /// </summary>
    internal class ResourceCollection : PageLoader
    {
        private uint[] rootFont;

        internal ResourceCollection()
        {

        }

        static internal ResourceCollection Read(Stream stream, uint rootSession)
        {
            ResourceCollection stub = new ResourceCollection();

            stub.rootFont = new uint[rootSession];

            ReadUInt32Array(stream, stub.rootFont, ref stub.isValid);

            return stub;
        }

        /// <summary>
        /// Returns the entry at variableToken - rootSession: 12 and 10 give rootFont[2]. A
        /// difference equal to or past the array length returns 0.
        /// </summary>
        internal override uint NavigateTextFile(ushort variableToken, ushort rootSession)
        {
            if (variableToken - rootSession >= rootFont.Length)
            {
                return 0;
            }

            return rootFont[variableToken - rootSession];

        }
    }

    /// <summary>
    /// Layout 2 holds no table, only a fixed step rootPath followed by an 8-byte EditorSettings
    /// block.
    /// </summary>
    internal class ComponentTree : PageLoader
    {
        private uint rootPath;
        private EditorSettings keywordsAvailable;

        internal ComponentTree()
        {

        }

        static internal ComponentTree Read(Stream stream)
        {
            ComponentTree stub = new ComponentTree();

            stub.rootPath = ReadUInt32(stream, ref stub.isValid);

            stub.keywordsAvailable = EditorSettings.Read(stream, 0);

            return stub;
        }

        /// <summary>
        /// The result grows linearly with the difference: with rootPath 64, arguments 12 and 10
        /// give (12 - 10) * 64 = 128.
        /// </summary>
        internal override uint NavigateTextFile(ushort variableToken, ushort rootSession)
        {
            return (uint)((variableToken - rootSession) * rootPath);
        }
    }

    /// <summary>
    /// Layout 3 works like layout 1 but stores 16-bit entries, which are widened to uint on return.
    /// </summary>
    internal class PathSettings : PageLoader
    {
        private ushort[] rootFont;

        internal PathSettings()
        {

        }

        static internal PathSettings Read(Stream stream, uint rootSession)
        {
            PathSettings stub = new PathSettings();

            stub.rootFont = new ushort[rootSession];

            ReadUInt16Values(stream, stub.rootFont, ref stub.isValid);

            return stub;
        }

        /// <summary>
        /// A difference out of range gives 0, as in ResourceCollection.
        /// </summary>
        internal override uint NavigateTextFile(ushort variableToken, ushort rootSession)
        {
             if (variableToken - rootSession >= rootFont.Length)
            {
                return 0;
            }

            return rootFont[variableToken - rootSession];
        }
    }

    /// <summary>
    /// Layout 4: explicit pairs that map a 16-bit key to a 16-bit value.
    /// </summary>
    internal class ProcessList : PageLoader
    {
        private Dictionary<ushort, ushort> parentUrl;

        internal ProcessList()
        {

        }

        static internal ProcessList Read(Stream stream)
        {
            ProcessList stub = new ProcessList();

            // The stored count is one less than the number of pairs, and each pair takes 4 bytes.
            // A stored 2 means 3 pairs and 12 bytes; if only 10 bytes remain, the count drops to 2
            // and IsValid becomes false.
            long entryCount = (long)ReadUInt32(stream, ref stub.isValid) + 1;
            long available = Math.Max(0L, stream.Length - stream.Position);

            if (entryCount * 4 > available)
            {
                stub.IsValid = false;
                entryCount = available / 4;
            }

            // Keys and values alternate: even slots hold keys and odd slots hold their values.
            ushort[] tempLayer = new ushort[entryCount * 2];

            ReadUInt16Values(stream, tempLayer, ref stub.isValid);

            stub.parentUrl = new Dictionary<ushort, ushort>();

            for (int i = 0; i < tempLayer.Length; i += 2)
            {
                // This uses indexer assignment, so a repeated key keeps the value from its last
                // pair instead of throwing.
                stub.parentUrl[tempLayer[i]] = tempLayer[i + 1];
            }

            return stub;
        }

        /// <summary>
        /// A key not among the pairs returns 0; rootSession plays no part.
        /// </summary>
        internal override uint NavigateTextFile(ushort variableToken, ushort rootSession)
        {
            if (!parentUrl.ContainsKey(variableToken))
            {
                return 0;
            }

            return parentUrl[variableToken];
        }
    }

    /// <summary>
    /// Layout 5: a fixed step, an EditorSettings block, then a list of 16-bit values. A value's
    /// position in the list is multiplied by the step.
    /// </summary>
    internal class QueueSite : PageLoader
    {
        private uint rootPath;
        private EditorSettings keywordsAvailable;
        private ushort[] categoryMap;

        internal QueueSite()
        {
        }

        static internal QueueSite Read(Stream stream)
        {
            QueueSite stub = new QueueSite();

            stub.rootPath = ReadUInt32(stream, ref stub.isValid);

            stub.keywordsAvailable = EditorSettings.Read(stream, 0);

            // The count is capped at the remaining bytes divided by 2, one per value. Five values
            // need 10 bytes; with 7 left, only 3 are read and IsValid is false.
            uint itemCount = ReadUInt32(stream, ref stub.isValid);
            long available = Math.Max(0L, stream.Length - stream.Position);

            if ((long)itemCount * 2 > available)
            {
                stub.IsValid = false;
                itemCount = (uint)(available / 2);
            }

            stub.categoryMap = new ushort[itemCount];

            ReadUInt16Values(stream, stub.categoryMap, ref stub.isValid);

            return stub;
        }

        /// <summary>
        /// A linear search finds the first match. With categoryMap [4, 9, 15] and rootPath 20, the
        /// value 15 gives 2 * 20 = 40; a value not present gives 0, and rootSession is unused.
        /// </summary>
        internal override uint NavigateTextFile(ushort variableToken, ushort rootSession)
        {
            int pathIndex = Array.IndexOf(categoryMap, variableToken);

            return (uint)(pathIndex != -1 ? pathIndex * rootPath : 0);
        }
    }

    /// <summary>
    /// Eight consecutive bytes, read without seeking, under the OtfTableTag.Cblc tag. The four
    /// sbyte fields are plain casts, so a stored byte of 200 reads as -56.
    /// </summary>
    internal class EditorSettings : OtfTable
    {
        private byte previousFilter;
        private byte nodeInstance;
        private sbyte rootUrl;
        private sbyte versionMap;
        private byte reasonInstance;
        private sbyte userDataCount;
        private sbyte parentReason;
        private byte firstVersion;

        internal byte PublishConfig
        {
            get
            {
                return previousFilter;
            }
        }

        internal byte ProcessPane
        {
            get
            {
                return nodeInstance;
            }
        }

        internal sbyte FreeVector
        {
            get
            {
                return rootUrl;
            }
        }

        internal sbyte PrintDeployment
        {
            get
            {
                return versionMap;
            }
        }

        internal byte DisposeQueue
        {
            get
            {
                return reasonInstance;
            }
        }

        internal sbyte ViewMemory
        {
            get
            {
                return userDataCount;
            }
        }

        internal sbyte TestIcon
        {
            get
            {
                return parentReason;
            }
        }

        internal byte SortSymbol
        {
            get
            {
                return firstVersion;
            }
        }

        internal EditorSettings()
        {
            tag = OtfTableTag.Cblc;
        }

        internal static EditorSettings Read(Stream stream, uint rootSession)
        {
            long startPosition = stream.Position;

            EditorSettings test = new EditorSettings();

            if (rootSession > 0)
            {
                test.IsValid = (startPosition + rootSession > stream.Length) ? false : true;
            }

            test.previousFilter = ReadByte(stream, ref test.isValid);
            test.nodeInstance = ReadByte(stream, ref test.isValid);
            test.rootUrl = (sbyte)ReadByte(stream, ref test.isValid);
            test.versionMap = (sbyte)ReadByte(stream, ref test.isValid);
            test.reasonInstance = ReadByte(stream, ref test.isValid);
            test.userDataCount = (sbyte)ReadByte(stream, ref test.isValid);
            test.parentReason = (sbyte)ReadByte(stream, ref test.isValid);
            test.firstVersion = ReadByte(stream, ref test.isValid);

            return test;
        }
    }

    /// <summary>
    /// The same pattern as EditorSettings, shortened to five bytes, with the third and fourth read
    /// as signed; it is also tagged OtfTableTag.Cblc.
    /// </summary>
    internal class PageConverter : OtfTable
    {
        private byte previousFilter;
        private byte nodeInstance;
        private sbyte currentCancel;
        private sbyte firstVariable;
        private byte containerAvailable;

        internal byte PublishConfig
        {
            get
            {
                return previousFilter;
            }
        }

        internal byte ProcessPane
        {
            get
            {
                return nodeInstance;
            }
        }

        internal sbyte ClosePartition
        {
            get
            {
                return currentCancel;
            }
        }

        internal sbyte IncreaseDrive
        {
            get
            {
                return firstVariable;
            }
        }

        internal byte ToggleTemplate
        {
            get
            {
                return containerAvailable;
            }
        }

        internal PageConverter()
        {
            tag = OtfTableTag.Cblc;
        }

        internal static PageConverter Read(Stream stream, uint rootSession)
        {
            long startPosition = stream.Position;

            PageConverter test = new PageConverter();

            if (rootSession > 0)
            {
                test.IsValid = (startPosition + rootSession > stream.Length) ? false : true;
            }

            test.previousFilter = ReadByte(stream, ref test.isValid);
            test.nodeInstance = ReadByte(stream, ref test.isValid);
            test.currentCancel = (sbyte)ReadByte(stream, ref test.isValid);
            test.firstVariable = (sbyte)ReadByte(stream, ref test.isValid);
            test.containerAvailable = ReadByte(stream, ref test.isValid);

            return test;
        }
    }
}
