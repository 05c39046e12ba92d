/*
 * Describes a rule for documentation. ServerDocumentationConstr holds a rule's header data and
 * owns a list of ServerDocumentationConstrItem rows, one per condition, plus an extended
 * constraint object. Each property pairs a DataMember order with a DocumentationAttribute. On the
 * item class most properties are table cells, TableListHead supplies the column heads, and
 * ParsedValue is flagged as the last item.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;

namespace cyravik.Services.Documentation.Server
{
    /// <summary>
    /// One condition row in a rule's table.
    /// </summary>
    public class ServerDocumentationConstrItem
    {
        [DataMember(Order = 1)]
        [DocumentationAttribute()]
        public string RegionHead { get; set; }

        /// <summary>
        /// The six comma-separated heads match the six table-typed properties below in order:
        /// Constraintitemid, Andor, FieldID, Fieldname, Operator and ParsedValue. Adding or
        /// removing a cell means editing this string too.
        /// </summary>
        [DataMember(Order = 2)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, TableHeads = "Constr,Andor,FieldId,FieldName,Operator,Value")]
        public string TableListHead { get; set; }

        /// <summary>
        /// The six cell widths add up to 100: 10 + 20 + 10 + 20 + 20 + 20.
        /// </summary>
        [DataMember(Order = 4)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 10)]
        public int Constraintitemid { get; set; }

        [DataMember(Order = 5)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 20, TranslateString = "Documentation.ConstrItem.Andor.")]
        public int Andor { get; set; }

        [DataMember(Order = 6)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 10)]
        public int FieldID { get; set; }

        /// <summary>
        /// Shares Order 5 with Andor and, like it, carries its own translation prefix.
        /// </summary>
        [DataMember(Order = 5)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 20, TranslateString = "Documentation.ConstrItem.Fieldname.")]
        public string Fieldname { get; set; }

        [DataMember(Order = 6)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 20)]
        public string Operator { get; set; }

        /// <summary>
        /// The only list-typed member here and not a table cell. The sixth cell, under the "Value"
        /// head, is ParsedValue.
        /// </summary>
        [DataMember(Order = 7)]
        [DocumentationAttribute(ContentType = DocumentationContentType.List)]
        public List<string> Value { get; set; }

        /// <summary>
        /// The only cell in this class marked LastItem, closing the row.
        /// </summary>
        [DataMember(Order = 7)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 20, LastItem = true)]
        public string ParsedValue { get; set; }
    }

    /// <summary>
    /// A rule's header: its id, name, type and hierarchy flag, followed by its condition rows and
    /// an extended constraint.
    /// </summary>
    public class ServerDocumentationConstr
    {
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Head, HeadStringBeforeValue = "Rules", SubIndex = true)]
        public string RegionHead { get; set; }

        /// <summary>
        /// SetLinked is set on the rule id. ServerDocumentationRightsDefinition.Constraintname
        /// carries the counterpart DetectLinked flag.
        /// </summary>
        [DataMember(Order = 1)]
        [DocumentationAttribute(SetLinked = true)]
        public int Constrid { get; set; }

        [DataMember(Order = 2)]
        [DocumentationAttribute()]
        public string Constraintname { get; set; }

        [DataMember(Order = 4)]
        [DocumentationAttribute(TranslateString = "Documentation.Constr.Constrainttype.")]
        public string Constrainttype { get; set; }

        /// <summary>
        /// Nullable, so a rule can leave the hierarchy flag unset.
        /// </summary>
        [DataMember(Order = 9)]
        [DocumentationAttribute()]
        public bool? IsHierarchic { get; set; }
        
        /// <summary>
        /// The condition rows are held as an IList with DocumentationHideList set.
        /// </summary>
        [DataMember(Order = 7)]
        [DocumentationAttribute(DocumentationHideList = true)]
        public IList<ServerDocumentationConstrItem> Constritems { get; set; }

        [DataMember(Order = 8)]
        [DocumentationAttribute()]
        public ServerDocumentationExtendedConstrItems Extendedconstr { get; set; }
    }
}
