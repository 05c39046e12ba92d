/*
 * Carries one object's data for indexing: its ids, parent and path, the metadata, content and
 * notes text, an ACL string, its field values and its DTO.
 */
using System.Collections.Generic;

namespace cyravik.Services.SearchFunctions
{
    internal class IndexEntry
    {
        internal int Objectid { get; set; }
        internal string Taskpending { get; set; }
        internal int Objecttype { get; set; }
        internal int Parentobject { get; set; }
        internal int Systemreference { get; set; }
        internal string Abspath { get; set; }
        internal string Metadata { get; set; }
        internal string Content { get; set; }
        internal string Notes { get; set; }
        internal string Acl { get; set; }
        internal IList<Contract.Common.dvObjectProperty> Fields { get; set; }
        internal Contract.Dto.dtoObjectsBase ObjectDetails { get; set; }
    }
}
