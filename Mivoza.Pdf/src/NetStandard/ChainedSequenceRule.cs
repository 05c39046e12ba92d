/*
 * Parses one chained rule from the current stream position into four arrays, each exposed by a
 * read-only property. In order it reads a counted array of glyph values, an input sequence whose
 * count includes a first glyph that is not stored, a second counted array, and a counted list of
 * lookup records kept as flat pairs. Every read passes the rule's isValid flag by reference, so
 * the reader can record a failed read on the rule.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class ChainedSequenceRule : OtfTable
    {
        /// <remarks/>
        private ushort[] containerList;
        /// <remarks/>
        private ushort queryList;// Number of glyphs in the input sequence
        /// <remarks/>
        private ushort[] rootMessage;// Array of input glyph IDs
        /// <remarks/>
        private ushort[] categoryCache;
        /// <remarks/>
        private ushort[] lastCancel;// Array of lookup records

        /// <remarks/>
        public ChainedSequenceRule()
        {
        }

        /// <remarks/>
        internal ushort[] ToggleWindow
        {
            get
            {
                return this.containerList;
            }
        }

        /// <remarks/>
        internal ushort[] ProcessEmulator
        {
            get
            {
                return this.rootMessage;
            }
        }

        /// <remarks/>
        internal ushort[] RebuildPciture
        {
            get
            {
                return this.categoryCache;
            }
        }

        /// <remarks/>
        internal ushort[] UnregisterTreeNode
        {
            get
            {
                return this.lastCancel;
            }
        }

        /// <remarks/>
        internal static ChainedSequenceRule Read(Stream stream)
        {
            ChainedSequenceRule retval = new ChainedSequenceRule();
            // No seek happens here. The caller positions the stream at the rule, and each array is
            // read directly after its count.
            ushort backdrop = OtfTable.ReadUInt16(stream, ref retval.isValid);
            retval.containerList = new ushort[backdrop];
            OtfTable.ReadUInt16Values(stream, retval.containerList, ref retval.isValid);
            retval.queryList = OtfTable.ReadUInt16(stream, ref retval.isValid);
            // The stored count covers the whole input sequence, but only count minus one values
            // follow in the stream. A count of 3 reads 2 values.
            retval.rootMessage = new ushort[retval.queryList - 1];
            OtfTable.ReadUInt16Values(stream, retval.rootMessage, ref retval.isValid);
            ushort thumbnailPath = OtfTable.ReadUInt16(stream, ref retval.isValid);
            retval.categoryCache = new ushort[thumbnailPath];
            OtfTable.ReadUInt16Values(stream, retval.categoryCache, ref retval.isValid);
            ushort dataView = OtfTable.ReadUInt16(stream, ref retval.isValid);
            // Each lookup record is two 16-bit values, a sequence index and a lookup index, stored
            // one after the other, so 2 records read 4 values.
            retval.lastCancel = new ushort[dataView * 2];
            OtfTable.ReadUInt16Values(stream, retval.lastCancel, ref retval.isValid);
            // The rule is returned even if a read failed; isValid carries that outcome.
            return retval;
        }
    }
}
