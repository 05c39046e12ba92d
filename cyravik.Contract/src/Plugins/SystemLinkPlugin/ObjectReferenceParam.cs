/*
 * Parameters for an object reference lookup. The string fields start empty and ObjectEntryOnly
 * starts as true.
 */
namespace cyravik.Contract.Plugins.SystemLinkPlugin {
    public class ObjectReferenceParam {
        public string RequestedType = string.Empty;
        public string ObjectReference = string.Empty;
        public bool ObjectEntryOnly = true;
        public string FieldMapping = string.Empty;
    }
}
