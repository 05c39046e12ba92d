/*
 * Holds six settable properties and no logic; each value is whatever a caller assigns, with no
 * checks or defaults beyond the type's own.
 */
namespace Mivoza.Pdf.NetStandard
{
    using System;

    internal class TiffDirectoryEntry
    {
        internal TiffDirectoryEntry() { }

        internal ActivityAttribute Attribute { get; set; }

        internal Control SaveToolbar { get; set; }

        internal uint InsertGroup { get; set; }

        internal uint JoinProcess { get; set; }

        internal double NavigateMemory { get; set; }

        internal int Index {get; set;}
    }
}
