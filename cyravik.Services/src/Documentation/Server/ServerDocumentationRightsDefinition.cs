/*
 * One rights entry for a rule. The rule name opens a table head under "Rules" with DetectLinked
 * set, followed by the rule type, the merge source and the access rights. AccessRights holds the
 * raw value marked AddToList, while AccessRightsTranslated holds its text form with SplitString
 * and a spacing of 10.
 */
using System;
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationRightsDefinition
    {
        [DataMember(Order = 4)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableHead, HeadStringBeforeValue = "Rules", DetectLinked  = true)]
        public string Constraintname { get; set; }

        [DataMember(Order = 4)]
        [DocumentationAttribute(TranslateString = "Documentation.Constr.Constrainttype.")]
        public string Constrainttype { get; set; }

        [DataMember(Order = 5)]
        [DocumentationAttribute]
        public string MergedFrom { get; set; }

        /// <summary>
        /// Nullable, so an entry can carry no access rights value.
        /// </summary>
        [DataMember(Order = 6)]
        [DocumentationAttribute(AddToList = true)]
        public int? AccessRights { get; set;}

        [DataMember(Order = 6)]
        [DocumentationAttribute(ValueType = DocumentationValueType.String, SplitString = true, SpaceAfter = 10)]
        public string AccessRightsTranslated { get; set; }
    }
}
