/*
 * Holds one authentication configuration for documentation as a flat set of properties, each
 * tagged with a DataMember order and a DocumentationAttribute. The class has no behavior. The
 * region head comes first at Order 1, and the configuration fields follow from Order 10 upward.
 */
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationAuthentication
    {
        /// <summary>
        /// This is the only member marked as a head. Its attribute supplies the literal
        /// "Authentication" to place before the value and sets SubIndex.
        /// </summary>
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Head, HeadStringBeforeValue = "Authentication", SubIndex = true)]
        public string RegionHead { get; set; }

        [DataMember(Order = 10)]
        [DocumentationAttribute()]
        public int Configurationid { get; set; }

        [DataMember(Order = 11)]
        [DocumentationAttribute()]
        public int Systemreference { get; set; }

        [DataMember(Order = 12)]
        [DocumentationAttribute()]
        public string Systemalias { get; set; }

        [DataMember(Order = 13)]
        [DocumentationAttribute()]
        public string Systemname { get; set; }

        [DataMember(Order = 14)]
        [DocumentationAttribute()]
        public string Authenticationmoduleclass { get; set; }

        [DataMember(Order = 15)]
        [DocumentationAttribute()]
        public string Authenticationmodulename { get; set; }

        [DataMember(Order = 16)]
        [DocumentationAttribute()]
        public string Authenticationmoduledescription { get; set; }

        [DataMember(Order = 17)]
        [DocumentationAttribute()]
        public string Configuration { get; set; }

        /// <summary>
        /// The active flag is stored as an int rather than a bool, and its attribute carries a
        /// translation prefix specific to authentication.
        /// </summary>
        [DataMember(Order = 18)]
        [DocumentationAttribute(TranslateString = "Documentation.Authentication.Isactive.")]
        public int Isactive { get; set; }

        /// <summary>
        /// A plain bool with no translation prefix, unlike the Isactive flag above.
        /// </summary>
        [DataMember(Order = 21)]
        [DocumentationAttribute()]
        public bool CanChangePassword { get; set; }
    }
}
