/*
 * XmlSerializer shape for a user's name, password and login flag, written as short elements un, up
 * and ul under a usr root.
 */
using System.Xml.Serialization;

namespace cyravik.Contract.Plugins.SystemLinkPlugin {
    [XmlRoot(ElementName = "usr")]
    public class UserParam {
        [XmlElement(ElementName = "un")]
        public string UserName = string.Empty;
        [XmlElement(ElementName = "up")]
        public string Password = string.Empty;
        [XmlElement(ElementName = "ul")]
        public bool IsLoggedIn = false;
    }
}
