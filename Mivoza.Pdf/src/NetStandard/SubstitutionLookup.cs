/*
 * Reads one lookup from a GSUB table and applies its subtables in order. Read captures the lookup
 * start and reads the header, which supplies lookupType and the subtable offsets. It then seeks to
 * each subtable and picks a reader by lookup type. CheckNode maps a single glyph, and ReduceDomain
 * maps a whole glyph array, each passing the result of one subtable to the next, so subtable order
 * decides the outcome.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class SubstitutionLookup : LookupTable
    {
        /// <remarks/>
        private SubstitutionSubtable[] subtables;

        /// <remarks/>
        internal SubstitutionLookup()
        {
        }

        /// <remarks/>
        internal SubstitutionSubtable[] Subtables
        {
            get
            {
                return this.subtables;
            }
        }

        /// <remarks/>
        internal static SubstitutionLookup Read(Stream stream, int tableLength, OtfGsubTable gsubTable)
        {
            long offset = stream.Position;
            SubstitutionLookup retval = new SubstitutionLookup();
            if (tableLength > 0)
            {
                // The lookup is marked valid only when its declared length fits inside the stream.
                // A length of 0 or less skips the check and leaves IsValid unchanged.
                retval.IsValid = offset + tableLength <= stream.Length;
            }
            // lookupType and subtableOffsets, used immediately below, come from this header read.
            LookupTable.ReadHeader(retval, stream);
            // There is one slot per offset. Slots for type 8 and for any type not listed stay
            // null.
            retval.subtables = new SubstitutionSubtable[retval.subtableOffsets.Length];
            for (int i = 0; i < retval.subtableOffsets.Length; ++i)
            {
                // Subtable offsets are relative to the lookup start captured before the header
                // read.
                long lastOffset = stream.Seek(offset + retval.subtableOffsets[i], SeekOrigin.Begin);
                switch (retval.lookupType)
                {
                    case QueueProvider.propStoreInstance:
                        // Inside the switch, continue moves to the next subtable, so each case
                        // reads at most one subtable.
                        continue;
                    case QueueProvider.variableToken: // Simple
                        retval.subtables[i] = SingleSubstitutionSubtable.Read(stream);
                        continue;
                    case QueueProvider.rootSession: // Multiple
                        retval.subtables[i] = OtfMultipleSubstTable.Read(stream);
                        continue;
                    case QueueProvider.userDataLength: // Alternate
                        retval.subtables[i] = OtfAlternateSubstTable.Read(stream);
                        continue;
                    case QueueProvider.propStoreMap: // Ligature
                        retval.subtables[i] = OtfLigatureSubstTable.Read(stream);
                        continue;
                    case QueueProvider.generatorAvailable: // Context
                        retval.subtables[i] = ContextSubstitutionSubtable.Read(stream, gsubTable);
                        continue;
                    case QueueProvider.captionHandle: // ChainingContext
                        retval.subtables[i] = OtfChainContextSubstTable.Read(stream, gsubTable);
                        continue;
                    case QueueProvider.urlHandle: // ExtensionSubstitution
                        ushort eventStream;
                        // The extension reader returns the wrapped subtable. The wrapped lookup
                        // type it reports is not used here.
                        retval.subtables[i] = ExtensionSubstitutionSubtable.Read(stream, gsubTable, out eventStream);
                        continue;
                }
            }
            return retval;
        }

        /// <remarks/>
        internal int CheckNode(int variableToken)
        {
            // Each subtable receives the previous subtable's output. If one subtable maps 5 to 6
            // and the next maps 6 to 7, an input of 5 returns 7.
            int rootMessage = variableToken;
            for (int i = 0; i < this.subtables.Length; ++i)
            {
                rootMessage = this.subtables[i].CheckNode(rootMessage);
            }
            return rootMessage;
        }

        /// <remarks/>
        internal ushort[] ReduceDomain(ushort[] variableToken)
        {
            // The array passes through every subtable in order, so a ligature subtable can shorten
            // what the next subtable sees.
            ushort[] lastCancel = variableToken;
            for (int i = 0; i < this.subtables.Length; ++i)
            {
                lastCancel = this.subtables[i].ReduceDomain(lastCancel);
            }
            return lastCancel;
        }

        /// <remarks/>
        public virtual string AddAspect()
        {
            // Lookup types outside 1 to 8 keep the default text.
            string retval = "Unknown lookup type";
            switch (lookupType)
            {
                case QueueProvider.variableToken:
                    retval = "Single";
                    break;
                case QueueProvider.rootSession:
                    retval = "Multiple";
                    break;
                case QueueProvider.userDataLength:
                    retval = "Alternate";
                    break;
                case QueueProvider.propStoreMap:
                    retval = "Ligature";
                    break;
                case QueueProvider.generatorAvailable:
                    retval = "Context";
                    break;
                case QueueProvider.captionHandle:
                    retval = "ChainingContext";
                    break;
                case QueueProvider.urlHandle:
                    retval = "ExtensionSubstitution";
                    break;
                case QueueProvider.propStoreInstance:
                    retval = "ReverseChainingContextSingle";
                    break;
            }
            return retval;
        }
    }
}
