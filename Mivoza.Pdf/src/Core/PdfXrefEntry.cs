using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// One entry of the cross-reference table.
    /// </summary>
    public class PdfXrefEntry
    {
        /// <summary>
        /// Creates an entry. Type is 'n' (in use, Offset is the file offset), 'o' (in an object
        /// stream, Offset is the object stream number) or 'f' (free).
        /// </summary>
        internal PdfXrefEntry(long offset, int generation, char type)
        {
            this.Offset = offset;
            this.Generation = generation;
            this.Type = type;
        }

        /// <summary>
        /// Copies the position of an entry; the object is read again through the copy.
        /// </summary>
        internal PdfXrefEntry(PdfXrefEntry entry)
            : this(entry.Offset, entry.Generation, entry.Type)
        {
        }

        /// <summary>
        /// File offset, or the number of the object stream holding the object.
        /// </summary>
        public long Offset { get; internal set; }

        /// <summary>
        /// Generation number, or the index inside the object stream.
        /// </summary>
        public int Generation { get; internal set; }

        /// <summary>
        /// Entry type: 'n', 'o' or 'f'.
        /// </summary>
        public char Type { get; internal set; }

        /// <summary>
        /// The object once read, otherwise null.
        /// </summary>
        public PdfCosObject ReferencedObject { get; set; }
    }
}
