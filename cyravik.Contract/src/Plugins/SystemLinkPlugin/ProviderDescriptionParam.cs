/*
 * Property wrapping a string array of provided types. The backing field starts null, so readers
 * must allow for null.
 */
namespace cyravik.Contract.Plugins.SystemLinkPlugin {
    public class ProviderDescriptionParam {
        public string[] ProvidedTypes { get { return _providedTypes; }
            set { _providedTypes = value; }
        }
        private string[] _providedTypes = null;
    }
}
