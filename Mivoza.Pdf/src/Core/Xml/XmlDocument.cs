/*
 * Builds a lightweight element tree from an XML stream and writes it back out. Load reads the
 * first element into the root, then walks the reader with a stack whose top is the element being
 * filled. It attaches element and trimmed text children until the root's end tag empties the
 * stack. Non-empty elements named style are kept out of the tree, and their CDATA is parsed into
 * the Css map of selector to property dictionary. A per-load XmlNameCache makes nodes share one
 * XmlName instance per distinct name string and is cleared after the read loop; Save writes an XML
 * declaration and then serializes the root through an XmlWriter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Xml
{
    internal class XmlDocument
    {
        private XmlNode root;
        /// <summary>
        /// Maps each CSS selector text to its property/value pairs; it stays null until a style
        /// CDATA section is read or a caller assigns it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> css;
        /// <summary>
        /// True between the start and end tags of a non-empty style element, so CDATA is parsed as
        /// CSS only inside one.
        /// </summary>
        private bool inStyle;
        /// <summary>
        /// Exists only during Load; LoadRootNode and LoadNodeAttributes depend on Load creating it
        /// before they run.
        /// </summary>
        private XmlNameCache nameCache;

        internal XmlDocument()
        { }

        internal XmlNode Root
        {
            get { return this.root; }
            set { this.root = value; }
        }

        internal Dictionary<string, Dictionary<string, string>> Css
        {
            get { return css; }
            set { css = value; }
        }

        internal void Save(Stream stream)
        {
            // The declaration text goes straight to the stream before the XmlWriter is created, so
            // it comes before the serialized tree.
            PdfTokenWriter.Write(stream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");

            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Encoding = System.Text.Encoding.UTF8;

            XmlWriter xtw = XmlWriter.Create(stream, xws);
            root.Save(xtw);
            // Flush pushes the writer's buffered output into the stream; the writer is not closed
            // here, so the caller keeps using the stream.
            xtw.Flush();
        }

        internal void Load(Stream stream)
        {
            nameCache = new XmlNameCache();

            Stack<XmlNode> nodeStack = new Stack<XmlNode>();

            XmlReaderSettings xrs = new XmlReaderSettings();
            // A DOCTYPE is skipped instead of causing an exception.
            xrs.DtdProcessing = DtdProcessing.Ignore;
            XmlReader xtr = XmlReader.Create(stream, xrs);

            // Positions the reader on the first element and creates root from it; the loop below
            // continues from that element's contents.
            LoadRootNode(xtr);
            nodeStack.Push(this.root);

            XmlNode currentNode = null;

            while (xtr.Read())
            {
                // The stack top is the open element that new children belong to.
                currentNode = nodeStack.Peek();

                if (xtr.NodeType == System.Xml.XmlNodeType.Element)
                {
                    XmlName nodeName = nameCache.GetName(xtr.Name);
                    // A non-empty style element is consumed here without creating a node or
                    // pushing the stack; an empty style element falls through and becomes an
                    // ordinary node.
                    if (nodeName.Value == "style")
                    {
                        if (!xtr.IsEmptyElement)
                        {
                            inStyle = true;
                            continue;
                        }
                    }
                    XmlNode node = new XmlNode(nodeName);
                    node.Document = this;
                    node.ParentNode = currentNode;
                    node.ChildNodes = new List<XmlNode>();

                    if (xtr.HasAttributes)
                    {
                        LoadNodeAttributes(xtr, node);
                    }
                    node.UpdateNamespace();

                    currentNode.ChildNodes.Add(node);

                    // Empty elements produce no EndElement, so only elements with content are
                    // pushed, to be popped at their end tag.
                    if (!xtr.IsEmptyElement)
                    {
                        nodeStack.Push(node);
                    }
                }
                else if (xtr.NodeType == System.Xml.XmlNodeType.Text)
                {
                    XmlNode node = new XmlNode(this.nameCache.GetName("text"));
                    node.Type = XmlNodeType.Text;
                    node.Document = this;
                    node.ParentNode = currentNode;
                    // Text is trimmed; whitespace-only runs arrive as a separate Whitespace node
                    // type that no branch handles, so indentation adds no nodes.
                    string value = xtr.Value.Trim();
                    node.Content = value;
                    currentNode.ChildNodes.Add(node);
                }
                else if (xtr.NodeType == System.Xml.XmlNodeType.EndElement)
                {
                    // This end tag belongs to a style start that was never pushed, so it only
                    // clears inStyle and must not pop.
                    if (xtr.Name == "style")
                    {
                        this.inStyle = false;
                        continue;
                    }
                    XmlNode removed = nodeStack.Pop();
                    // The stack empties only when the root element closes; the loop stops there,
                    // so nothing after the root is read.
                    if (nodeStack.Count != 0)
                    {
                        continue;
                    }
                    break;
                }
                else if (xtr.NodeType == System.Xml.XmlNodeType.CDATA && inStyle)
                {
                    if (this.css == null)
                    {
                        css = new Dictionary<string, Dictionary<string, string>>();
                    }
                    // Splitting on both braces gives alternating selector and body pieces: "p {
                    // color: red } h1{font-size:2em}" yields "p ", " color: red ", " h1",
                    // "font-size:2em", "". Stepping by two pairs each selector with the body after
                    // it, and the Length - 1 bound skips the trailing piece that has no body.
                    string[] styles = xtr.Value.Split('{', '}');
                    for (int i = 0; i < styles.Length - 1; i = i + 2)
                    {
                        Dictionary<string, string> style = new Dictionary<string, string>();
                        string[] rules = styles[i + 1].Split(';');
                        string key = "";
                        for (int j = 0; j < rules.Length; j++)
                        {
                            // Splitting at the first colon only keeps colons inside values; pieces
                            // with an empty key or no colon, such as the empty text after a final
                            // semicolon, are dropped.
                            string[] rule = rules[j].Split(new char[] { ':' }, 2);
                            key = rule[0].Trim();
                            if (key != "" && rule.Length > 1)
                            {
                                style[key] = rule[1].Trim();
                            }
                        }
                        // A repeated selector replaces the earlier entry instead of merging with
                        // it.
                        css[styles[i].Trim()] = style;
                    }
                }
            }
            nameCache.Clear();
            nameCache = null;
        }

        private void LoadRootNode(XmlReader xmlReader)
        {
            System.Xml.XmlNodeType xmlType = System.Xml.XmlNodeType.None;

            try
            {
                // MoveToContent skips the declaration, comments and whitespace; the finally block
                // runs even if it throws, before the exception propagates.
                xmlType = xmlReader.MoveToContent();
            }
            finally
            {
                // If MoveToContent stopped on a non-element node, the reader keeps advancing until
                // it reaches an element.
                while (xmlType != System.Xml.XmlNodeType.Element && xmlReader.Read())
                {
                    xmlType = xmlReader.NodeType;
                }

                // The root keeps a null ParentNode, which is where the ancestor walk in
                // XmlNode.Save ends.
                XmlName rootName = nameCache.GetName(xmlReader.Name);
                root = new XmlNode(rootName);
                root.ChildNodes = new List<XmlNode>();

                if (xmlReader.HasAttributes)
                {
                    LoadNodeAttributes(xmlReader, root);
                }
            }
            root.UpdateNamespace();
            root.Document = this;
        }

        private void LoadNodeAttributes(XmlReader xmlReader, XmlNode node)
        {
            // Replaces any existing attribute dictionary; a repeated attribute name overwrites the
            // earlier value under the same cached XmlName key.
            node.Attributes = new Dictionary<XmlName, string>();
            while (xmlReader.MoveToNextAttribute())
            {
                XmlName attributeName = nameCache.GetName(xmlReader.Name);
                node.Attributes[attributeName] = xmlReader.Value;
            }
            // Moves the reader back from the last attribute to the element, so the caller's
            // IsEmptyElement check and the next Read still see the element.
            xmlReader.MoveToElement();
        }
    }
}
