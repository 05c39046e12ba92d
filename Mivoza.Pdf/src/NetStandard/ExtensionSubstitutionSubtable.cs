/*
 * Reads an extension substitution subtable and returns the real subtable it points to rather than
 * itself. It reads a format word, the wrapped lookup type and a 32-bit offset, seeks to the
 * wrapped data, and dispatches on that type. The type is also handed back through the out
 * parameter.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class ExtensionSubstitutionSubtable : SubstitutionSubtable
    {
        /// <remarks/>
        public ExtensionSubstitutionSubtable()
        {
        }

        /// <remarks/>
        internal static SubstitutionSubtable Read(Stream stream, OtfGsubTable gsubTable, out ushort extensionLookupType)
        {
            // The 32-bit offset is measured from this position, the start of the extension
            // subtable.
            long offset = stream.Position;
            bool eventBinder = true;
            // The format word is read to advance the stream but is not checked.
            ushort allocateSelection = OtfTable.ReadUInt16(stream, ref eventBinder);
            extensionLookupType = OtfTable.ReadUInt16(stream, ref eventBinder);
            uint allocateFile = OtfTable.ReadUInt32(stream, ref eventBinder);
            // Only types 5 and 6 receive the GSUB table, because their readers use it to resolve
            // nested lookups.
            long lastOffset = stream.Seek(offset + allocateFile, SeekOrigin.Begin);
            switch (extensionLookupType)
            {
                case 1:
                    return SingleSubstitutionSubtable.Read(stream);
                case 2:
                    return OtfMultipleSubstTable.Read(stream);
                case 3:
                    return OtfAlternateSubstTable.Read(stream);
                case 4:
                    return OtfLigatureSubstTable.Read(stream);
                case 5:
                    return ContextSubstitutionSubtable.Read(stream, gsubTable);
                case 6:
                    return OtfChainContextSubstTable.Read(stream, gsubTable);
                // Type 7 would point at another extension, and type 8 is not read here, so both
                // return null, like any unknown type.
                case 7:
                    return null;
                case 8:
                    return null;
                default:
                    return null;
            }
        }

        /// <remarks/>
        public virtual string AddAspect()
        {
            return "Extension substitution lookup";// super class
        }
    }
}
