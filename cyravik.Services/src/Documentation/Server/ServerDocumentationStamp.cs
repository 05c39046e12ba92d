/*
 * Describes a stamp and its text template lines for documentation. BusinessDocumentation turns a
 * stamp into a node of simple values and recurses through TemplateLines, giving one child node per
 * line. The template line properties also carry Newtonsoft JSON attributes that map them to
 * lowercase JSON names.
 */
using cyravik.Contract.Documentation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Services.Documentation.Server
{
public class ServerDocumentationStamp
    {

        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 1)]
        public int Stampid { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 2)]
        public string Name { get; set; }

        /// <summary>
        /// A generic List&lt;&gt;, so the parser's list branch produces one child node per template
        /// line; a null list gives a null value entry.
        /// </summary>
        [DocumentationAttribute(ContentType = DocumentationContentType.List, DocumentationHideList =true)]
        [DataMember(Order = 3)]
        public List<ServerDocumentationStampTemplateLine> TemplateLines { get; set; }


        /// <summary>
        /// The parser stores this string as it is without decoding it; the Image ValueType stays in
        /// the format.
        /// </summary>
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Image)]
        [DataMember(Order = 4)]
        public string Thumbnail { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order =5)]
        public int Systemreference { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 6)]
        public int Isactive { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 7)]
        public int Position { get; set; }

    }

    public class ServerDocumentationStampTemplateLine
    {
        /// <summary>
        /// JsonIgnore keeps this head property out of Newtonsoft serialization and deserialization,
        /// but the parser still lists it. Its heads name the five columns below, whose widths 30,
        /// 15, 15, 10 and 15 add up to 85.
        /// </summary>
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, TableHeads= "Text,Color,Font,Size,Style", SubIndex = true)]
        [JsonIgnore]
        public string RegionHead { get; set; }

        /// <summary>
        /// JsonProperty binds each line property to a lowercase JSON name, e.g. Text to "text", so
        /// JSON using those names fills these properties.
        /// </summary>
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, ValueType = DocumentationValueType.Text, ColumnWidth =30)]
        [DataMember(Order = 2)]
        [JsonProperty("text")]
        public string Text { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, ValueType = DocumentationValueType.Text, ColumnWidth = 15)]
        [DataMember(Order = 3)]
        [JsonProperty("color")]
        public string Color { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, ValueType = DocumentationValueType.Text, ColumnWidth = 15)]
        [DataMember(Order = 4)]
        [JsonProperty("font")]
        public string Font { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, ValueType = DocumentationValueType.Text, ColumnWidth = 10)]
        [DataMember(Order = 5)]
        [JsonProperty("size")]
        public int Size { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TableList, ValueType = DocumentationValueType.Text,ColumnWidth = 15, LastItem = true)]
        [DataMember(Order = 6)]
        [JsonProperty("style")]
        public string Style { get; set; }
    }
}
