/*
 * Interns XmlName objects by their string, so repeated element and attribute names during one load
 * share a single instance; Clear drops all entries.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Core.Xml
{
    internal class XmlNameCache
    {
        private Dictionary<string, XmlName> cache;

        internal XmlNameCache()
        {
            this.cache = new Dictionary<string, XmlName>();
        }

        internal XmlName GetName(string name)
        {
            XmlName xName = null;

            // An unseen name creates the XmlName, whose constructor throws on an empty string,
            // before anything is stored.
            if (this.cache.ContainsKey(name))
            {
                xName = this.cache[name];
            }
            else
            {
                xName = new XmlName(name);
                this.cache[name] = xName;
            }

            return xName;
        }

        internal void Clear()
        {
            this.cache.Clear();
        }
    }
}
