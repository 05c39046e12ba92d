using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents the ScriptList of a GSUB/GPOS table: the script tags and, per script, the
    /// feature indices of its default language system.
    /// </summary>
    internal class OtfScriptListTable : OtfTable
    {
        private ushort scriptCount;
        /// <summary>
        /// A script tag listed twice keeps the feature indices of its later record.
        /// </summary>
        private Dictionary<uint, ushort[]> scripts;

        internal OtfScriptListTable()
        {
            scripts = new Dictionary<uint, ushort[]>();
        }

        internal ushort ScriptCount
        {
            get { return scriptCount; }
        }

        /// <summary>
        /// Feature indices of the default language system by script tag.
        /// </summary>
        internal Dictionary<uint, ushort[]> Scripts
        {
            get { return scripts; }
        }

        /// <summary>
        /// A positive rootSession is checked as a byte length against the stream end. Script
        /// offsets are relative to the position on entry, and that position is restored before
        /// returning.
        /// </summary>
        internal static OtfScriptListTable Read(Stream stream, int rootSession)
        {
            long originalPos = stream.Position;
            OtfScriptListTable table = new OtfScriptListTable();

            if (rootSession > 0)
                table.IsValid = (originalPos + rootSession <= stream.Length);

            table.scriptCount = ReadUInt16(stream, ref table.isValid);
            uint[] tags = new uint[table.scriptCount];
            ushort[] offsets = new ushort[table.scriptCount];
            // Reading stops as soon as the table turns invalid, and the remaining tags and offsets
            // stay 0.
            for (int i = 0; i < table.scriptCount && table.isValid; i++)
            {
                tags[i] = ReadUInt32(stream, ref table.isValid);
                offsets[i] = ReadUInt16(stream, ref table.isValid);
            }

            // Script tables are visited only after the whole record list is read, because each
            // visit moves the stream.
            for (int i = 0; i < table.scriptCount && table.isValid; i++)
            {
                long scriptStart = originalPos + offsets[i];
                stream.Position = scriptStart;
                ushort defaultLangSysOffset = ReadUInt16(stream, ref table.isValid);
                // A script without a default language system maps to an empty array, never to
                // null.
                ushort[] featureIndices = new ushort[0];
                if (defaultLangSysOffset != 0)
                {
                    // LangSys: lookupOrder, requiredFeatureIndex, featureIndexCount, indices.
                    stream.Position = scriptStart + defaultLangSysOffset + 4;
                    // For example, a LangSys at offset 10 from the script start has its
                    // featureIndexCount at scriptStart + 14.
                    ushort featureCount = ReadUInt16(stream, ref table.isValid);
                    featureIndices = new ushort[featureCount];
                    ReadUInt16Values(stream, featureIndices, ref table.isValid);
                }
                table.scripts[tags[i]] = featureIndices;
            }

            stream.Position = originalPos;
            return table;
        }
    }
}
