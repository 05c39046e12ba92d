/*
 * Holds one index entry's version ID, object ID and text for the writer queue.
 */
using System;

namespace cyravik.Services.Maintenance.Index
{
    public class FulltextDataElement
    {
        public int VersionId { get; set; }
        public int ObjectId { get; set; }
        public string Fulltext { get; set; }

    }

}
