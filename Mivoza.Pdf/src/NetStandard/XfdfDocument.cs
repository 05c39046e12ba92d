/*
 * Reads XFDF form data from XML. XfdfDocument loads a stream or file into an XmlDocument and hands
 * it to XfdfReader, which takes the href of the f element and the field elements under fields.
 * Nested field elements are read into a tree of XfdfField objects and then flattened into one list
 * of leaf fields, whose names join the ancestor names with dots. Each leaf keeps either one value,
 * several values or the empty string.
 */
using System.IO;
using Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One form field: a single Value, several Values when more than one value element exists, and
    /// Children for nested fields before flattening.
    /// </summary>
    internal class XfdfField
    {
        private string name;
        private string value;
        private string[] values;
        private XfdfFieldCollection children;

        internal XfdfField(string name, string value, string[] values)
        {
            this.name = name;
            this.value = value;
            this.values = values;
        }

        internal string Name
        {
            get { return name; }
            set { name = value; }
        }

        internal string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        internal string[] Values
        {
            get { return values; }
            set { values = value; }
        }

        internal XfdfFieldCollection Children
        {
            get { return children; }
            set { children = value; }
        }
    }

    /// <summary>
    /// List of fields kept in document order.
    /// </summary>
    internal sealed class XfdfFieldCollection : System.Collections.Generic.List<XfdfField>
    {
        internal XfdfFieldCollection(XfdfDocument owner)
        {
        }
    }

    internal class XfdfDocument
    {
        private string name;
        private string fileReference;
        private XfdfFieldCollection fields;
        /// <summary>
        /// Starts as true; AllocateCommand changes it only while it is false.
        /// </summary>
        private bool locked = true;

        internal XfdfDocument()
        {
            name = "";
        }

        /// <summary>
        /// Parses the stream right away; unlike Load, this constructor does not dispose the stream.
        /// </summary>
        internal XfdfDocument(Stream stream)
        {
            name = "";
            DetachDatabase(stream);
        }

        internal string Name
        {
            get { return name; }
            set { name = value; }
        }

        internal string FileReference
        {
            get { return fileReference; }
        }

        internal XfdfFieldCollection Fields
        {
            get { return fields; }
        }

        internal static XfdfDocument Load(string fileName)
        {
            // The file stream is disposed by Load, since the file name passed there is
            // not null.
            FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            return XfdfDocument.Load(fileName, stream);
        }

        /// <summary>
        /// Because an empty string is passed rather than null, this overload also disposes the
        /// caller's stream after reading.
        /// </summary>
        internal static XfdfDocument Load(Stream stream)
        {
            return XfdfDocument.Load("", stream);
        }

        /// <summary>
        /// The stream is disposed in finally whether parsing succeeds or throws, unless fileName is
        /// null; the exception is rethrown unchanged.
        /// </summary>
        internal static XfdfDocument Load(string fileName, Stream stream)
        {
            XfdfDocument formInfo = new XfdfDocument();
            try
            {
                formInfo.DetachDatabase(stream);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (null != fileName)
                {
                    stream.Dispose();
                }
            }

            return formInfo;
        }

        public void InsertGroup()
        {
            AllocateCommand(true);
        }

        protected void AllocateCommand(bool value)
        {
            // Sets locked only when it is false and Name is not empty.
            if (false == this.locked)
            {
                if (name != "")
                {
                    this.locked = true;
                }
            }
        }

        /// <summary>
        /// Reads form information from Xml stream.
        /// </summary>
        protected void DetachDatabase(Stream stream)
        {
            // Fields and FileReference are replaced by the reader's results; Fields becomes null
            // when the XML has no fields element.
            XmlDocument document = new XmlDocument();
            document.Load(stream);

            XfdfReader reader = new XfdfReader(document);
            reader.Read();

            fields = reader.Fields;
            fileReference = reader.FileReference;
        }
    }

    internal class XfdfReader
    {
        private XmlDocument document;

        private XfdfFieldCollection fields;
        private string fileReference;

        internal XfdfReader(XmlDocument document)
        {
            this.document = document;
        }

        internal XfdfFieldCollection Fields
        {
            get { return fields; }
        }

        internal string FileReference
        {
            get { return fileReference; }
        }

        internal void Read()
        {
            // Both f and fields are looked up directly under the root; a missing f element or href
            // leaves FileReference null.
            XmlNode root = document.Root;
            XmlNode fileNode = root.SelectSingleNode("f");

            XmlName hrefName = new XmlName("href");

            if (null != fileNode)
            {
                if (fileNode.Attributes[hrefName] != null)
                {
                    this.fileReference = fileNode.Attributes[hrefName].Trim();
                }
            }

            XmlNode fieldsNode = root.SelectSingleNode("fields");

            if (null != fieldsNode)
            {
                this.fields = ParseFields(fieldsNode.ChildNodes);
            }
        }

        /// <summary>
        /// Reading first builds the nested tree; flattening then turns it into leaf fields with
        /// dotted names.
        /// </summary>
        private XfdfFieldCollection ParseFields(System.Collections.Generic.List<XmlNode> nodes)
        {
            XfdfFieldCollection result = ReadFields(nodes);
            result = FlattenFields(result);
            return result;
        }

        private XfdfFieldCollection ReadFields(System.Collections.Generic.List<XmlNode> nodes)
        {
            XfdfFieldCollection result = new XfdfFieldCollection(null);
            XmlName nameAttribute = new XmlName("name");

            for (int n = 0; n < nodes.Count; ++n)
            {
                // Fields without a non-blank name attribute are skipped, along with everything
                // nested in them.
                string fieldName = "";
                string fieldValue = "";

                XmlNode node = nodes[n];
                if (node.Attributes[nameAttribute] != null)
                {
                    fieldName = node.Attributes[nameAttribute].Trim();
                }

                if (fieldName.Length > 0)
                {
                    XfdfField field = new XfdfField(fieldName, fieldValue, null);
                    result.Add(field);

                    System.Collections.Generic.List<XmlNode> childNodes =
                        node.SelectNodes("field");

                    // A field with nested field elements keeps only its children; its own value
                    // elements are ignored.
                    if (childNodes.Count > 0)
                    {
                        field.Children = ReadFields(childNodes);
                    }
                    else
                    {
                        System.Collections.Generic.List<XmlNode> valueNodes = node.SelectNodes("value");

                        // One value element sets Value, and several set Values in order while
                        // Value stays empty; with none, Value stays empty.
                        if (valueNodes.Count > 0)
                        {
                            if (valueNodes.Count > 1)
                            {
                                string[] values = new string[valueNodes.Count];

                                for (int x = 0; x < valueNodes.Count; ++x)
                                {
                                    values[x] = valueNodes[x].Content;
                                }

                                field.Values = values;
                            }
                            else
                            {
                                field.Value = valueNodes[0].Content;
                            }
                        }
                    }
                }
            }

            return result;
        }

        private XfdfFieldCollection FlattenFields(XfdfFieldCollection fields)
        {
            XfdfFieldCollection result = new XfdfFieldCollection(null);

            for (int x = 0; x < fields.Count; ++x)
            {
                AddField(result, fields[x].Name, fields[x]);
            }

            return result;
        }

        private void AddField(XfdfFieldCollection result, string fullName, XfdfField field)
        {
            // Only leaves are added: a field named a holding b and c yields a.b and a.c, and a
            // itself is not listed. Duplicate names are kept.
            if (field.Children != null &&
                field.Children.Count > 0)
            {
                for (int x = 0; x < field.Children.Count; ++x)
                {
                    this.AddField(result, fullName + "." + field.Children[x].Name,
                        field.Children[x]);
                }
            }
            else
            {
                XfdfField flatField = new XfdfField(fullName,
                    field.Value, field.Values);
                result.Add(flatField);
            }
        }
    }
}
