/*
 * Holds one two-factor authentication plugin configuration for documentation under a
 * "TwoFactorAuth" head. It records the configuration id, plugin class, name, description, active
 * flag and display name.
 */
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationTwoFactorAuthentication
    {
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Head, HeadStringBeforeValue = "TwoFactorAuth", SubIndex = true)]
        public string RegionHead { get; set; }

        [DataMember(Order = 10)]
        [DocumentationAttribute()]
        public int Configurationid { get; set; }

        /// <summary>
        /// Unlike the module class in the authentication record, the plugin class here carries a
        /// translation prefix.
        /// </summary>
        [DataMember(Order = 14)]
        [DocumentationAttribute(TranslateString = "Documentation.TwoFactorAuthentication.Twofactorauthenticationpluginclass.")]
        public string Twofactorauthenticationpluginclass { get; set; }

        [DataMember(Order = 15)]
        [DocumentationAttribute()]
        public string Twofactorauthenticationpluginname { get; set; }

        [DataMember(Order = 16)]
        [DocumentationAttribute()]
        public string Twofactorauthenticationplugindescription { get; set; }

        /// <summary>
        /// Like the other Isactive fields, an int flag with its own translation prefix.
        /// </summary>
        [DataMember(Order = 18)]
        [DocumentationAttribute(TranslateString = "Documentation.TwoFactorAuthentication.Isactive.")]
        public int Isactive { get; set; }

        /// <summary>
        /// Order 20 places the display name last, after the active flag.
        /// </summary>
        [DataMember(Order = 20)]
        [DocumentationAttribute()]
        public string Displayname { get; set; }
    }
}
