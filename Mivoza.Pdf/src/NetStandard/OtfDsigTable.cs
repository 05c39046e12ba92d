using Mivoza.Pdf.Graphics.Fonts.Otf;
using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class OtfDsigTable : OtfTable
    {
        private uint version;
        private ushort signatureCount;
        private ushort flags;
        private OtfSignatureRecord[] signatureRecords;


        internal OtfDsigTable()
        {
            tag = OtfTableTag.Dsig;
        }

        internal uint Version
        {
            get
            {
                return version;
            }

            set
            {
                version = value;
            }
        }

        internal ushort SignatureCount
        {
            get
            {
                return signatureCount;
            }

            set
            {
                signatureCount = value;
            }
        }

        internal ushort Flags
        {
            get
            {
                return flags;
            }

            set
            {
                flags= value;
            }
        }

        internal OtfSignatureRecord[] SignatureRecords
        {
            get
            {
                return signatureRecords;
            }

            set
            {
                signatureRecords = value;
            }
        }

        internal static OtfDsigTable CheckTreeNode(Stream stream, uint tableLength)
        {
            OtfDsigTable test = new OtfDsigTable();

            if (tableLength > 0)
            {
                test.IsValid = ((stream.Position + tableLength > stream.Length) ? false : true);
            }

            long dataPosition = stream.Position;
            test.version = ListQueue(stream, ref test.isValid);
            test.signatureCount = ClearStream(stream, ref test.isValid);
            test.flags = ClearStream(stream, ref test.isValid);

            test.signatureRecords = new OtfSignatureRecord[test.signatureCount];

            for (int i = 0; i < test.signatureCount; i++)
            {
                test.signatureRecords[i] = OtfSignatureRecord.CheckTreeNode(stream, 0, dataPosition);
            }

            return test;
        }
    }

    internal class OtfSignatureRecord : OtfTable
    {
        private uint generatorLength;
        private uint childPropStore;
        private uint managerAvailable;
        private OtfSignatureBlock firstCancel;

        internal OtfSignatureRecord()
        {

        }

        internal uint AllocateFile
        {
            get
            {
                return generatorLength;
            }

            set
            {
                generatorLength = value;
            }
        }

        internal uint OpenPane
        {
            get
            {
                return childPropStore;
            }

            set
            {
                childPropStore = value;
            }
        }

        internal uint DisconnectPartition
        {
            get
            {
                return managerAvailable;
            }

            set
            {
                managerAvailable = value;
            }
        }

        internal OtfSignatureBlock ChangeDevice
        {
            get
            {
                return firstCancel;
            }

            set
            {
                firstCancel = value;
            }
        }

        internal static OtfSignatureRecord CheckTreeNode(Stream stream, int rootSession, long userDataLength)
        {
            OtfSignatureRecord test = new OtfSignatureRecord();

            if (rootSession > 0)
            {
                test.IsValid = ((stream.Position + rootSession > stream.Length) ? false : true);
            }

            test.generatorLength = ListQueue(stream, ref test.isValid);
            test.childPropStore = ListQueue(stream, ref test.isValid);
            test.managerAvailable = ListQueue(stream, ref test.isValid);

            long recordEnd = stream.Position;
            long dummy = stream.Seek(userDataLength + test.managerAvailable, SeekOrigin.Begin);

            test.firstCancel = OtfSignatureBlock.CheckTreeNode(stream, 0);
            stream.Seek(recordEnd, SeekOrigin.Begin);

            return test;
        }
    }

    internal class OtfSignatureBlock : OtfTable
    {
        private ushort syncObjectList;
        private ushort dataDisposed;
        private uint reasonID;
        private byte[] valuesList;

        internal ushort DeleteBookmark
        {
            get
            {
                return syncObjectList;
            }

            set
            {
                syncObjectList = value;
            }
        }

        internal ushort ShowConnection
        {
            get
            {
                return dataDisposed;
            }

            set
            {
                dataDisposed = value;
            }
        }

        internal uint CheckStream
        {
            get
            {
                return reasonID;
            }

            set
            {
                reasonID = value;
            }
        }

        internal byte[] SelectControl
        {
            get
            {
                return valuesList;
            }

            set
            {
                valuesList = value;
            }
        }

        internal OtfSignatureBlock()
        {

        }

        internal static OtfSignatureBlock CheckTreeNode(Stream stream, int rootSession)
        {
            OtfSignatureBlock test = new OtfSignatureBlock();

            if (rootSession > 0)
            {
                test.IsValid = ((stream.Position + rootSession > stream.Length) ? false : true);
            }

            test.syncObjectList = ClearStream(stream, ref test.isValid);
            test.dataDisposed = ClearStream(stream, ref test.isValid);
            test.reasonID = ListQueue(stream, ref test.isValid);
            uint dataLength = test.reasonID;
            long available = Math.Max(0L, stream.Length - stream.Position);
            if (dataLength > available)
            {
                test.IsValid = false;
                dataLength = (uint)available;
            }
            test.valuesList = new byte[dataLength]; ;
            ChangeComponent(stream, test.valuesList, ref test.isValid);

            return test;
        }
    }
}
