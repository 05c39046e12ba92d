/*
 * Parses a DSIG table into a header and its signature records. OtfDsigTable.Read notes the table
 * start, reads version, count and flags, then reads one OtfSignatureRecord per counted entry from
 * the array that follows. Each record reads its three 32-bit fields, jumps to its block at the
 * table start plus the record's offset, reads the OtfSignatureBlock there, and seeks back so the
 * next record is read in sequence. The block reads its own length and copies up to that many
 * signature bytes.
 */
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

        /// <summary>
        /// The stream must be at the table start, because that position becomes the base for every
        /// record offset. A tableLength of 0 skips the bounds check.
        /// </summary>
        internal static OtfDsigTable Read(Stream stream, uint tableLength)
        {
            OtfDsigTable test = new OtfDsigTable();

            if (tableLength > 0)
            {
                test.IsValid = ((stream.Position + tableLength > stream.Length) ? false : true);
            }

            // This position is captured before the header is read. The header is 8 bytes, so the
            // records begin at dataPosition + 8.
            long dataPosition = stream.Position;
            test.version = ReadUInt32(stream, ref test.isValid);
            test.signatureCount = ReadUInt16(stream, ref test.isValid);
            test.flags = ReadUInt16(stream, ref test.isValid);

            // A count of 0 gives an empty array and reads no records.
            test.signatureRecords = new OtfSignatureRecord[test.signatureCount];

            for (int i = 0; i < test.signatureCount; i++)
            {
                // Passing 0 skips each record's own bounds check, and passing the table start lets
                // every offset resolve against the whole table.
                test.signatureRecords[i] = OtfSignatureRecord.Read(stream, 0, dataPosition);
            }

            return test;
        }
    }

    internal class OtfSignatureRecord : OtfTable
    {
        private uint format;
        private uint length;
        private uint offset;
        private OtfSignatureBlock signatureBlock;

        internal OtfSignatureRecord()
        {

        }

        internal uint Format
        {
            get
            {
                return format;
            }

            set
            {
                format = value;
            }
        }

        internal uint Length
        {
            get
            {
                return length;
            }

            set
            {
                length = value;
            }
        }

        internal uint Offset
        {
            get
            {
                return offset;
            }

            set
            {
                offset = value;
            }
        }

        internal OtfSignatureBlock SignatureBlock
        {
            get
            {
                return signatureBlock;
            }

            set
            {
                signatureBlock = value;
            }
        }

        /// <summary>
        /// Returns with the stream just after its 12-byte record, even though the block it reads
        /// lies elsewhere.
        /// </summary>
        internal static OtfSignatureRecord Read(Stream stream, int tableLength, long tableStart)
        {
            OtfSignatureRecord test = new OtfSignatureRecord();

            if (tableLength > 0)
            {
                test.IsValid = ((stream.Position + tableLength > stream.Length) ? false : true);
            }

            test.format = ReadUInt32(stream, ref test.isValid);
            test.length = ReadUInt32(stream, ref test.isValid);
            test.offset = ReadUInt32(stream, ref test.isValid);

            long recordEnd = stream.Position;
            // The offset is relative to the table: a table starting at 1000 with offset 56 puts
            // the block at 1056.
            long dummy = stream.Seek(tableStart + test.offset, SeekOrigin.Begin);

            test.signatureBlock = OtfSignatureBlock.Read(stream, 0);
            // Without this return seek, the next record would be read from the end of this block
            // instead of from the record array.
            stream.Seek(recordEnd, SeekOrigin.Begin);

            return test;
        }
    }

    internal class OtfSignatureBlock : OtfTable
    {
        private ushort reserved1;
        private ushort reserved2;
        private uint signatureLength;
        private byte[] signature;

        internal ushort Reserved1
        {
            get
            {
                return reserved1;
            }

            set
            {
                reserved1 = value;
            }
        }

        internal ushort Reserved2
        {
            get
            {
                return reserved2;
            }

            set
            {
                reserved2 = value;
            }
        }

        internal uint SignatureLength
        {
            get
            {
                return signatureLength;
            }

            set
            {
                signatureLength = value;
            }
        }

        internal byte[] Signature
        {
            get
            {
                return signature;
            }

            set
            {
                signature = value;
            }
        }

        internal OtfSignatureBlock()
        {

        }

        /// <summary>
        /// Reads 8 header bytes and then the signature, so the stream must be positioned at the
        /// block.
        /// </summary>
        internal static OtfSignatureBlock Read(Stream stream, int tableLength)
        {
            OtfSignatureBlock test = new OtfSignatureBlock();

            if (tableLength > 0)
            {
                test.IsValid = ((stream.Position + tableLength > stream.Length) ? false : true);
            }

            test.reserved1 = ReadUInt16(stream, ref test.isValid);
            test.reserved2 = ReadUInt16(stream, ref test.isValid);
            test.signatureLength = ReadUInt32(stream, ref test.isValid);
            uint dataLength = test.signatureLength;
            long available = Math.Max(0L, stream.Length - stream.Position);
            // The signature length is clamped to the bytes remaining: a stated 300 with 200 left
            // gives a 200-byte array and IsValid false.
            if (dataLength > available)
            {
                test.IsValid = false;
                dataLength = (uint)available;
            }
            test.signature = new byte[dataLength]; ;
            ReadBytes(stream, test.signature, ref test.isValid);

            return test;
        }
    }
}
