/*
 * Defines how one cloud service gateway configuration entry is documented. BusinessDocumentation
 * reflects each public property into a value and takes its DocumentationAttribute as that value's
 * format. Every property is an int or a string, so the parser stores each one as a simple value
 * without recursion, and a null string still yields an entry with a null Value. The parser does
 * not read the DataMember orders.
 */
using cyravik.Contract.Documentation;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationCloudServiceGateway
    {
        
        /// <summary>
        /// Head property with the TextListHead content type and the head string
        /// "CloudServiceGateway", holding no gateway data. Unless it is assigned, the parser
        /// records it as a null value with this format.
        /// </summary>
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TextListHead, HeadStringBeforeValue = "CloudServiceGateway", SubIndex = true)]

        public string RegionHead { get; set; }


        /// <summary>
        /// Every property below carries exactly one DocumentationAttribute, so none falls back to
        /// the parser's blue default format. An int such as Configurationid is keyed "System
        /// Configurationid".
        /// </summary>
        [DocumentationAttribute( ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 10)]
        public int Configurationid { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 11)]
        public int Systemreference { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 12)]
        public string Systemalias { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 13)]
        public string Systemname { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 14)]
        public string Cloudservicegatewaypluginclass { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 15)]
        public string Cloudservicegatewaypluginname { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 16)]
        public string Cloudservicegatewayplugindescription { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 17)]
        public string Configuration { get; set; }

        /// <summary>
        /// The TranslateString key travels inside the attribute into the value's Format; the parser
        /// itself does not read it.
        /// </summary>
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text, TranslateString = "Documentation.CloudServiceGateway.Isactive.")]
        [DataMember(Order = 18)]
        public int Isactive { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 19)]
        public int Position { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, Font = DocumentationFont.Standard, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 20)]
        public string Displayname { get; set; }
    }
}
