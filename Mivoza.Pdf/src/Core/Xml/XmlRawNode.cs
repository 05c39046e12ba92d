/*
 * Holds preformatted markup that Save writes unescaped with WriteRaw, with no tag of its own; the
 * text is stored in a child text node through the inherited Content setter.
 */
using System.Xml;

namespace Mivoza.Pdf.Core.Xml
{
    internal class XmlRawNode : XmlNode
    {
        internal XmlRawNode(string content)
            : base(new XmlName("raw"))
        {
            this.Content = content;
        }

        internal override void Save(XmlWriter xtw)
        {
            xtw.WriteRaw(this.Content);
        }
    }
}
