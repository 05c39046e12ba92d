/*
 * Pairs an access right name with a boolean value; it carries no documentation attributes.
 */
namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationTranslatedAccessRights
    {
        public string RightName { get; set; }
        public bool Value { get; set; }
    }
}
