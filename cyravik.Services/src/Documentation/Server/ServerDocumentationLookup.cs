/*
 * Two independent documentation records that do not refer to each other. ServerDocumentationLookup
 * describes a lookup plugin configuration with its system reference and active flag, laid out as
 * labelled fields under a "Lookup" head. ServerDocumentationUsersGroup describes one group as a
 * table row of four cells.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;

namespace cyravik.Services.Documentation.Server
{
    /// <summary>
    /// One lookup plugin configuration. Its fields follow the head in ascending Order.
    /// </summary>
    public class ServerDocumentationLookup
    {
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Head, HeadStringBeforeValue = "Lookup", SubIndex = true)]
        public string RegionHead { get; set; }

        [DataMember(Order = 2)]
        [DocumentationAttribute()]
        public int Configurationid { get; set; }

        [DataMember(Order = 3)]
        [DocumentationAttribute()]
        public string Lookuppluginname { get; set; }

        /// <summary>
        /// Shares Order 3 with Lookuppluginname.
        /// </summary>
        [DataMember(Order = 3)]
        [DocumentationAttribute()]
        public string Displayname { get; set; }

        [DataMember(Order = 4)]
        [DocumentationAttribute()]
        public string Lookuppluginclass { get; set; }

        [DataMember(Order = 5)]
        [DocumentationAttribute()]
        public string Lookupplugindescription { get; set; }

        [DataMember(Order = 6)]
        [DocumentationAttribute()]
        public int Systemreference { get; set; }

        [DataMember(Order = 7)]
        [DocumentationAttribute()]
        public string Systemalias { get; set; }

        [DataMember(Order = 8)]
        [DocumentationAttribute()]
        public string Systemname { get; set; }

        [DataMember(Order = 9)]
        [DocumentationAttribute()]
        public string Configuration { get; set; }

        /// <summary>
        /// An int flag with a lookup-specific translation prefix, matching the Isactive fields of
        /// the authentication and two-factor records.
        /// </summary>
        [DataMember(Order = 10)]
        [DocumentationAttribute(TranslateString = "Documentation.Lookup.Isactive.")]
        public int Isactive { get; set; }
    }

    /// <summary>
    /// One group, rendered as a single table row.
    /// </summary>
    public class ServerDocumentationUsersGroup
    {
        /// <summary>
        /// Tagged with Category "GroupsList" and four table heads, one for each of ID, Icon, Name
        /// and Description below.
        /// </summary>
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, TableHeads = "ID,Icon,Name,Description", Category = "GroupsList")]
        public string RegionHead { get; set; }

        [DataMember(Order = 2)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 10)]
        public int ID { get; set; }

        /// <summary>
        /// Raw bytes marked with the Image value type, so this cell holds picture data rather than
        /// text.
        /// </summary>
        [DataMember(Order = 3)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Image, ColumnWidth = 10)]
        public byte[] Icon { get; set; }

        [DataMember(Order = 4)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 40)]
        public string Name { get; set; }

        /// <summary>
        /// The widths 10, 10, 40 and 40 total 100. LastItem marks this as the final cell of the
        /// row.
        /// </summary>
        [DataMember(Order = 5)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 40, LastItem = true)]
        public string Description { get; set; }
    }
}
