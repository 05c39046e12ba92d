/*
 * Describes one extended constraint rule row. SubItems holds nested rows of the same type, so the
 * parser recurses through its list overload once per nesting level.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Documentation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationExtendedConstrItems
    {
        /// <summary>
        /// Head property with StartNewTable set. Its four column heads line up with the four
        /// TableList column properties below, whose widths 25, 25, 15 and 35 add up to 100.
        /// </summary>
        [DataMember(Order = 2)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, TableHeads = "RuleElementType,Field,Operator,Value",  ValueType = DocumentationValueType.Text, StartNewTable = true)]

        public string TableListHead { get; set; }


        [DataMember(Order = 10)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text, ColumnWidth = 25)]
        public dvExtendedRuleElementType RuleElementType { get; set; }
        [DataMember(Order = 11)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text, ColumnWidth = 25)]

        public string Field { get; set; }
        [DataMember(Order = 12)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text, ColumnWidth = 15)]

        public string Operator { get; set; }
        /// <summary>
        /// Marked Hidden, so the parser skips this list entirely; ParsedValues supplies the row's
        /// value column instead.
        /// </summary>
        [DataMember(Order = 13)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Hidden)]

        public List<string> Values { get; set; }
        [DataMember(Order = 13)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text, ColumnWidth = 35, LastItem = true)]

        public string ParsedValues { get; set; }

        /// <summary>
        /// Declared as generic IList&lt;&gt;, so a list value takes the parser's list branch,
        /// giving one child node per sub-row; a null value yields an entry with a null Value.
        /// </summary>
        [DataMember(Order = 20)]
        [DocumentationAttribute(DocumentationHideList = true, SubItemSetAlign =true)]
        public IList<ServerDocumentationExtendedConstrItems> SubItems { get; set; }
    }
}
