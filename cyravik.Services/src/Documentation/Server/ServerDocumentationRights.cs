/*
 * Groups the rights for one object type under a "Rights" head, with the object type name as the
 * head value. Two lists of ServerDocumentationRightsDefinition follow, the regular definitions and
 * the extended rules. Both lists share one row type and both have DocumentationHideList set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationRights
    {
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Head, HeadStringBeforeValue = "Rights", SubIndex = true)]
        public string Objecttypename { get; set; }

        [DataMember(Order = 2)]
        [DocumentationAttribute(DocumentationHideList = true)]
        public List<ServerDocumentationRightsDefinition> RightsDefinitions { get; set; }

        [DataMember(Order = 10)]
        [DocumentationAttribute(DocumentationHideList = true)]
        public List<ServerDocumentationRightsDefinition> ExtendedRules { get; set; }
    }
}
