using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using SystemLinkPlugin = cyravik.Contract.Plugins.SystemLinkPlugin;

namespace cyravik.SystemLink.ODBC
{
    /// <summary>
    /// Returns the description of the available object types of the SystemLink provider.
    /// </summary>
    public class clsProviderDescription
    {
        /// <summary>
        /// Returns a <see cref="SystemLinkPlugin.ProviderDescriptionParam"/> from the object in argument cfg. The values of the SystemLink
        /// provider are initialized with the data of the clsConfiguration object in cfg.
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns>SystemLinkPlugin.ProviderDescriptionParam object</returns>
        public static SystemLinkPlugin.ProviderDescriptionParam GetDescription(clsConfiguration cfg)
        {
            // Returns null when no configuration is given, rather than an empty description.
            SystemLinkPlugin.ProviderDescriptionParam pdp = null;
            if (cfg != null)
            {
                pdp = new SystemLinkPlugin.ProviderDescriptionParam();
                // The array is sized from the count up front; each object type fills exactly one
                // slot.
                pdp.ProvidedTypes = new string[cfg.ObjectTypes.Count];
                int i = 0;
                // Loop through all object types in configuration
                IDictionaryEnumerator dicEnu = cfg.ObjectTypes.GetEnumerator();
                while (dicEnu.MoveNext())
                {
                    // Add the internal name of each object type in the configuration
                    ODBCObjectType objOdbcObjectType = (ODBCObjectType) dicEnu.Value;
                    // Order follows the hashtable enumeration in DictionaryBase, so it is not the
                    // config file order.
                    pdp.ProvidedTypes[i++] = objOdbcObjectType.InternalName;
                }
            }
            return pdp;
        }
    }
}
