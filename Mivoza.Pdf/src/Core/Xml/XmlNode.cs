/*
 * Represents one element or text node in the tree that XmlDocument builds, holding a name,
 * attributes, a parent link and ordered children. An element's text lives in a child text node,
 * which the Content property reads and creates. Lookups walk direct children level by level,
 * matching full names and optionally filtering by an attribute. Save writes the node recursively
 * through an XmlWriter and resolves a prefixed element's namespace URI from its own declaration or
 * the nearest ancestor's xmlns attribute. The inline style attribute is parsed lazily into a
 * property dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Mivoza.Pdf.Core.Xml
{
    internal class XmlNode
    {
        /// <summary>
        /// Back reference to the owning document; Load sets it, while nodes built elsewhere may
        /// leave it null.
        /// </summary>
        private XmlDocument document;
        private XmlName name;
        /// <summary>
        /// New nodes start as elements; XmlDocument.Load and the Content setter switch text nodes
        /// to Text.
        /// </summary>
        private XmlNodeType type;
        /// <summary>
        /// Used only by text nodes, since an element's text lives in a child node.
        /// </summary>
        private string content;
        /// <summary>
        /// Key of the xmlns:prefix attribute that declares this element's prefix, or null; Save
        /// looks up its value in attributes.
        /// </summary>
        private XmlName xmlNamespace;
        private Dictionary<XmlName, string> attributes;
        /// <summary>
        /// Cache filled by the Style getter.
        /// </summary>
        private Dictionary<string, string> style;
        private XmlNode parentNode;
        private List<XmlNode> childNodes;

        internal XmlNode(XmlName name)
        {
            this.Name = name;
            this.childNodes = new List<XmlNode>();
            this.type = XmlNodeType.Element;
        }

        internal XmlDocument Document
        {
            get { return this.document; }
            set { this.document = value; }
        }

        internal XmlName Name
        {
            get { return this.name; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Name");

                this.name = value;
            }
        }

        internal XmlNodeType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        internal string Content
        {
            get 
            {
                if (this.type == XmlNodeType.Text)
                    return this.content;

                // For an element, returns the content of the first text child only, or "" when
                // there is none; later text children are not joined, so for <p>a<b/>c</p> the
                // result is "a".
                string result = "";
                int i = 0;
                while (i < childNodes.Count)
                {
                    if (childNodes[i].Type == XmlNodeType.Text)
                    {
                        result = childNodes[i].Content;
                        break;
                    }
                    i++;
                }
                return result;
            }
            set
            {
                if (this.type == XmlNodeType.Text)
                {
                    this.content = value;
                }
                else
                {
                    XmlNode textNode = null;

                    int i = 0;
                    while (i < childNodes.Count)
                    {
                        if (childNodes[i].Type == XmlNodeType.Text)
                        {
                            textNode = childNodes[i];
                            break;
                        }
                        i++;
                    }

                    // Without a text child, one is created and appended after the existing
                    // children; otherwise the first text child's value is replaced.
                    if (textNode == null)
                    {
                        textNode = new XmlNode(new XmlName("text"));
                        textNode.Type = XmlNodeType.Text;
                        textNode.Document = this.document;
                        this.childNodes.Add(textNode);
                    }
                    textNode.Content = value;
                }
            }
        }

        internal XmlName XmlNamespace
        {
            get { return this.xmlNamespace; }
            set { this.xmlNamespace = value; }
        }

        internal Dictionary<XmlName, string> Attributes
        {
            get 
            {
                // Reading Attributes on a node that has none allocates an empty dictionary, so
                // this getter never returns null.
                if (attributes == null)
                {
                    attributes = new Dictionary<XmlName, string>();
                }
                return attributes; 
            }
            set { attributes = value; }
        }

        internal Dictionary<string, string> Style
        {
            get 
            {
                // Parsed once from the style attribute and then cached; the result is null while
                // there are no attributes or no style attribute, and in that case the parse is
                // tried again on each read.
                if (style == null)
                {
                    if (attributes != null)
                    {
                        string styleValue = null;
                        // A fresh XmlName works as the key because XmlName compares by string
                        // value.
                        if (attributes.TryGetValue(new XmlName("style"), out styleValue))
                        {
                            style = new Dictionary<string, string>();
                            string[] rules = styleValue.Split(';');
                            string key = "";
                            for (int i = 0; i < rules.Length; i++)
                            {
                                // Same rule parsing as the CSS bodies in XmlDocument.Load: "color:
                                // red; margin:0;" yields color=red and margin=0.
                                string[] pair = rules[i].Split(new char[] { ':' }, 2);
                                key = pair[0].Trim();
                                if (key != "" && pair.Length > 1)
                                {
                                    style[key] = pair[1].Trim();
                                }
                            }
                        }
                    }
                }

                return style; 
            }
        }

        internal XmlNode ParentNode
        {
            get { return this.parentNode; }
            set { this.parentNode = value; }
        }

        internal List<XmlNode> ChildNodes
        {
            get { return this.childNodes; }
            set { this.childNodes = value; }
        }

        internal void UpdateNamespace()
        {
            string prefix = name.Prefix;
            if (this.attributes != null)
            {
                foreach (var item in attributes)
                {
                    // Looks for an attribute whose prefix is xmlns and whose local name equals
                    // this element's prefix, such as xmlns:svg for svg:rect. A default xmlns
                    // attribute has an empty prefix, so it is never chosen, and when nothing
                    // matches the previous value is kept.
                    if (item.Key.Prefix == "xmlns")
                    {
                        if (item.Key.LocalName == prefix)
                        {
                            xmlNamespace = item.Key;
                            break;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Returns the first match of SelectNodes in document order, or null.
        /// </summary>
        internal XmlNode SelectSingleNode(params string[] nodePath)
        {
            List<XmlNode> result = this.SelectNodes(nodePath);
            if (result.Count > 0)
                return result[0];

            return null;
        }

        internal XmlNode SelectSingleNode(string path, string attributeName, string attributeValue)
        {
            XmlNode result = null;
            // A path such as "a/b" is split into steps; each step matches full names, prefix
            // included.
            string[] nodePath = path.Split('/');
            List<XmlNode> nodes = SelectNodes(nodePath);

            if (attributeName == null)
            {
                result = nodes.Count > 0 ? nodes[0] : null;
            }
            else
            {
                XmlName name = new XmlName(attributeName);
                // Returns the first node in SelectNodes order that has the attribute and, when
                // attributeValue is not null, whose value equals it exactly; otherwise returns
                // null. Reading Attributes here gives each node that had none an empty dictionary.
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].Attributes != null)
                    {
                        if (nodes[i].Attributes.ContainsKey(name))
                        {
                            if (attributeValue != null)
                            {
                                if (nodes[i].Attributes[name] != attributeValue)
                                {
                                    continue;
                                }
                            }

                            result = nodes[i];
                            break;
                        }
                    }
                }
            }

            return result;
        }

        internal List<XmlNode> SelectNodes(params string[] nodePath)
        {
            // Searches one level per path step: currList holds the nodes matched by the previous
            // step, starting with this node, and result collects their children named nodePath[i].
            // For the steps "a","b" on the root, it returns every b child of every a child of the
            // root, in document order.
            List<XmlNode> currList = new List<XmlNode>();
            currList.Add(this);
            List<XmlNode> result = new List<XmlNode>();
            int i, j, k;
            for (i = 0; i < nodePath.Length; i++)
            {
                for (j = 0; j < currList.Count; j++)
                {
                    k = 0;
                    while (k < currList[j].ChildNodes.Count)
                    {
                        if (currList[j].ChildNodes[k].Name.Value == nodePath[i])
                        {
                            result.Add(currList[j].ChildNodes[k]);
                        }
                        k++;
                    }
                }
                // A step with no match ends the search with an empty list; an empty nodePath also
                // returns an empty list rather than this node.
                if (result.Count == 0)
                    break;

                // The last step's matches stay in result and are returned.
                if (i != nodePath.Length - 1)
                {
                    currList = result;
                    result = new List<XmlNode>();
                }
            }

            return result;
        }

        internal virtual void Save(XmlWriter xtw)
        {
            if (this.type == XmlNodeType.Element)
            {
                int pi = name.Value.IndexOf(':');
                if (pi != -1)
                {
                    string prefix = name.Prefix;
                    string localName = name.LocalName;

                    if (this.xmlNamespace != null)
                    {
                        // The URI is the value of this element's own xmlns:prefix attribute;
                        // WriteStartElement emits that declaration, which is why the attribute
                        // loop below skips it.
                        string xmlns = this.attributes[this.xmlNamespace];
                        xtw.WriteStartElement(prefix, localName, xmlns);
                    }
                    else
                    {
                        // Otherwise the URI comes from the nearest ancestor that declares
                        // xmlns:prefix; when none does, the empty string is passed.
                        string xmlns = "";
                        XmlName nsName = new XmlName("xmlns:" + prefix);
                        XmlNode node = this.parentNode;
                        while (node != null)
                        {
                            if (node.Attributes != null)
                            {
                                if (node.Attributes.ContainsKey(nsName))
                                {
                                    xmlns = node.Attributes[nsName];
                                    break;
                                }
                            }
                            node = node.ParentNode;
                        }
                        xtw.WriteStartElement(prefix, localName, xmlns);
                    }
                }
                else
                {
                    xtw.WriteStartElement(name.Value);
                }

                // Reads the field rather than the property, so no empty dictionary is created
                // here.
                if (this.attributes != null)
                {
                    foreach (var item in this.attributes)
                    {
                        if (this.xmlNamespace != null)
                        {
                            if (item.Key == this.xmlNamespace)
                                continue;
                        }
                        pi = item.Key.Value.IndexOf(':');
                        if (pi != -1)
                        {
                            string attributePrefix = item.Key.Value.Substring(0, pi);
                            string attributeLocalName = item.Key.Value.Substring(pi + 1);
                            xtw.WriteAttributeString(attributePrefix, attributeLocalName, null, item.Value);
                        }
                        else
                        {
                            xtw.WriteAttributeString(item.Key.Value, item.Value);
                        }
                    }
                }
            }

            // Only text nodes set this field, because the Content setter routes element text into
            // a child, so elements write their text through their children.
            if (!string.IsNullOrEmpty(content))
                xtw.WriteString(this.content);

            // Children are written in list order between the start and end tags; a text child
            // writes only its string.
            for (int i = 0; i < this.childNodes.Count; i++)
            {
                childNodes[i].Save(xtw);
            }

            if (this.type == XmlNodeType.Element)
                xtw.WriteEndElement();

        }

        public override string ToString()
        {
            if (this.type == XmlNodeType.Element)
            {
                return name.Value;
            }
            else
                return this.content;
        }

    }
}
