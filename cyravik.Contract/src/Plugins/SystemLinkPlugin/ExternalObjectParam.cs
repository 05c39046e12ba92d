/*
 * Parameters for an external object. The type name and reference start as empty strings, while
 * ObjectDetails stays null until it is assigned.
 */
using System.Collections.Generic;

namespace cyravik.Contract.Plugins.SystemLinkPlugin {
    public class ExternalObjectParam {
        public string ObjectTypeInternalName = string.Empty;
        public string ExternalReference = string.Empty;
        public Dictionary<string, object> ObjectDetails;
    }
}
