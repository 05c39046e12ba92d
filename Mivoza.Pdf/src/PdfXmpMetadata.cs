/*
 * Builds and stores a PDF's XMP metadata packet as UTF-8 bytes in a Metadata COS stream. The
 * Metadata property reads or replaces those bytes verbatim. Uncheck parses any existing packet and
 * folds in values from a PdfDocumentInformation. It then rewrites the stream with an xpacket
 * header, an indented XML body and an xpacket trailer. The Dublin Core, PDF, XMP, PDF/UA and PDF/A
 * helper methods each find or create their own rdf:Description under a shared rdf:RDF node, so
 * repeated calls update nodes in place rather than duplicating them. The PDF/A and PDF/UA flags,
 * together with part and conformance, decide which identification blocks are written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Mivoza.Pdf;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    public class PdfXmpMetadata
    {
        /// <summary>
        /// The stream whose InternalStream holds the packet bytes; the Metadata setter and Uncheck
        /// both truncate and rewrite it in place.
        /// </summary>
        private PdfCosStream stream;

        /// <summary>
        /// When true, Uncheck adds or updates PDF/A identification and extension schema data.
        /// </summary>
        private bool isPdfA;
        /// <summary>
        /// Written verbatim into pdfaid:part, and also into pdfuaid:part when the PDF/UA flag is
        /// set, so both identifiers share this one value.
        /// </summary>
        private string part;
        private string conformance;
        /// <summary>
        /// When true, Uncheck adds or updates a pdfuaid Description carrying the part value.
        /// </summary>
        private bool isPdfUA;

        /// <summary>
        /// Raw XML for two rdf:Description blocks, the PDF/A extension schemas and the pdfaid
        /// identification, where {0} takes the part and {1} the conformance through string.Format
        /// without escaping. Any literal brace added to this text must be doubled, or string.Format
        /// throws FormatException.
        /// </summary>
        private const string PdfaExtensionTemplate = "<rdf:Description rdf:about=\"\"\r\n    xmlns:pdfaExtension=\"http://www.aiim.org/pdfa/ns/extension/\"    xmlns:pdfaSchema=\"http://www.aiim.org/pdfa/ns/schema#\"    xmlns:pdfaProperty=\"http://www.aiim.org/pdfa/ns/property#\">\r\n<pdfaExtension:schemas>\r\n   <rdf:Bag>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://ns.adobe.com/pdf/1.3/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>pdf</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>Adobe PDF Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>A name object indicating whether the document has been modified to include trapping information</pdfaProperty:description>\r\n                  <pdfaProperty:name>Trapped</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://ns.adobe.com/xap/1.0/mm/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>xmpMM</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>XMP Media Management Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>UUID based identifier for specific incarnation of a document</pdfaProperty:description>\r\n                  <pdfaProperty:name>InstanceID</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>URI</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://www.aiim.org/pdfa/ns/id/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>pdfaid</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>PDF/A ID Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Part of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>part</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Integer</pdfaProperty:valueType>\r\n               </rdf:li>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Amendment of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>amd</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Conformance level of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>conformance</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n   </rdf:Bag>\r\n</pdfaExtension:schemas>\r\n</rdf:Description>\r\n<rdf:Description rdf:about=\"\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\">\r\n    <pdfaid:part>{0}</pdfaid:part>\r\n    <pdfaid:conformance>{1}</pdfaid:conformance>\r\n</rdf:Description>\r\n";
        private string customValue1;
        private string customValue2;
        private string customValue3;
        /// <summary>
        /// Format string with a single {0} slot for a part number inside a pdfuaid Description
        /// block.
        /// </summary>
        private const string PdfUaTemplate = "<rdf:Description rdf:about=\"\" xmlns:pdfuaid=\"http://www.aiim.org/pdfua/ns/id/\">\r\n    <pdfuaid:part>{0}</pdfuaid:part>\r\n</rdf:Description>\r\n";

        /// <summary>
        /// A new metadata object starts with an empty block stream tagged as an XML Metadata
        /// stream, defaulting to part "1" and conformance "B" until a caller changes them.
        /// </summary>
        public PdfXmpMetadata()
        {
            this.stream = new PdfCosStream();
            this.stream[PdfNames.Type] = PdfNames.Metadata;
            this.stream[PdfNames.Subtype] = PdfNames.XML;
            this.stream.InternalStream = new PdfBlockStream();

            this.part = "1";
            this.conformance = "B";
        }

        /// <summary>
        /// Wraps a stream that was already read from a file; part and conformance stay null here,
        /// and string.Format turns a null argument into an empty string, so an unset part yields an
        /// empty pdfaid:part.
        /// </summary>
        internal PdfXmpMetadata(PdfCosStream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Exposes the underlying COS stream, so a caller can place it in the document's object
        /// graph.
        /// </summary>
        internal PdfCosStream AllocateCommand
        {
            get
            {
                return this.stream;
            }
        }

        /// <summary>
        /// Gets or sets the flag that makes Uncheck write PDF/A identification.
        /// </summary>
        internal bool DetachDatabase
        {
            get
            {
                return this.isPdfA;
            }
            set
            {
                this.isPdfA = value;
            }
        }

        /// <summary>
        /// Text for the part number; Uncheck copies it into pdfaid:part and pdfuaid:part without
        /// validation.
        /// </summary>
        internal string Part
        {
            get
            {
                return this.part;
            }
            set
            {
                this.part = value;
            }
        }

        /// <summary>
        /// Text for the PDF/A conformance level, placed into pdfaid:conformance.
        /// </summary>
        internal string Conformance
        {
            get
            {
                return this.conformance;
            }
            set
            {
                this.conformance = value;
            }
        }

        /// <summary>
        /// Gets or sets the flag that makes Uncheck write the pdfuaid Description.
        /// </summary>
        internal bool ResolveMemory
        {
            get
            {
                return this.isPdfUA;
            }
            set
            {
                this.isPdfUA = value;
            }
        }

        internal string SortTextFile
        {
            get
            {
                return this.customValue1;
            }
            set
            {
                this.customValue1 = value;
            }
        }

        internal string FreePlugin
        {
            get
            {
                return this.customValue2;
            }
            set
            {
                this.customValue2 = value;
            }
        }

        internal string PublishDevice
        {
            get
            {
                return this.customValue3;
            }
            set
            {
                this.customValue3 = value;
            }
        }

        /// <summary>
        /// Reads or replaces the whole packet as a string, with no XML parsing in either direction.
        /// </summary>
        public string Metadata
        {
            get
            {
                // The getter works on the decoded bytes, so a filtered stream is returned as plain
                // text; the cast expects the decoded stream to be a PdfBlockStream.
                var blockStream = this.stream.DecodedStream as PdfBlockStream;

                byte[] bytes = blockStream.ToArray();

                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            set
            {
                // A null value is stored as an empty stream rather than rejected.
                if (value == null)
                {
                    value = ""; 
                }

                byte[] bytes = Encoding.UTF8.GetBytes(value);

                // Dropping the Filter entry marks the stream as unencoded, which matches the raw
                // UTF-8 bytes written next; otherwise a reader would try to decode plain text.
                this.stream[PdfNames.Filter] = null;
                // Truncating first keeps a shorter new value from leaving bytes of the old packet
                // behind.
                this.stream.InternalStream.SetLength(0L);
                this.stream.InternalStream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Merges the document information into the packet and rewrites the stream in place. Any
        /// exception raised in these steps is caught and not rethrown.
        /// </summary>
        internal void Uncheck(PdfDocumentInformation documentInfo)
        {
            var document = new XmlDocument();
            var loadedDocument = new XmlDocument();

            try
            {
                var nameCache = new XmlNameCache();

                // An empty stream skips parsing entirely, so a fresh object starts from a new
                // x:xmpmeta root built below.
                if (this.stream.InternalStream.Length > 0L)
                {
                    loadedDocument.Load(this.stream.DecodedStream);

                    if (loadedDocument.Root != null)
                    {
                        // Only the local name is checked, so an xmpmeta root with any prefix is
                        // kept as the working document.
                        if (loadedDocument.Root.Name.LocalName == "xmpmeta")
                        {
                            document = loadedDocument;
                            // Clearing loadedDocument keeps the wrap step below from adding the
                            // same root a second time.
                            loadedDocument = null;
                        }
                    }
                }

                // Reached with no root when the stream was empty, or when the loaded root was not
                // xmpmeta, for example a bare rdf:RDF packet, which is then nested under the new
                // x:xmpmeta.
                if (document.Root == null)
                {
                    document.Root = new XmlNode(nameCache.GetName("x:xmpmeta"));
                    document.Root.Attributes = new Dictionary<XmlName, string>();
                    document.Root.Attributes[nameCache.GetName("xmlns:x")] = 
                        "adobe:ns:meta/";
                    document.Root.XmlNamespace = nameCache.GetName("xmlns:x");

                    if (loadedDocument != null)
                    {
                        if (loadedDocument.Root != null)
                        {
                            // The foreign root becomes a child of the new xmpmeta, so a loaded
                            // rdf:RDF root is found by the rdf:RDF lookup that follows instead of
                            // a second one being created.
                            document.Root.ChildNodes.Add(loadedDocument.Root);
                            loadedDocument.Root.ParentNode = document.Root;
                            loadedDocument = null;
                        }
                    }
                }

                // All Description blocks below hang off this single rdf:RDF node, found among the
                // root's children or created here.
                XmlNode rdfNode = document.Root.SelectSingleNode("rdf:RDF");

                if (rdfNode == null)
                {
                    rdfNode = new XmlNode(nameCache.GetName("rdf:RDF"));
                    rdfNode.Attributes = new Dictionary<XmlName, string>();
                    rdfNode.Attributes[nameCache.GetName("xmlns:rdf")] = 
                        "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
                    rdfNode.XmlNamespace = nameCache.GetName("xmlns:rdf");

                    document.Root.ChildNodes.Add(rdfNode);
                    rdfNode.ParentNode = document.Root;
                }

                // The xmlns:dc argument tells this lookup which of the several rdf:Description
                // siblings to return.
                var dcDescription = rdfNode.SelectSingleNode("rdf:Description",
                    "xmlns:dc", null);

                if (dcDescription == null)
                {
                    dcDescription = new XmlNode(nameCache.GetName("rdf:Description")); 
                    dcDescription.Attributes = new Dictionary<XmlName, string>();
                    dcDescription.Attributes[nameCache.GetName("rdf:about")] = "";
                    dcDescription.Attributes[nameCache.GetName("xmlns:dc")] = 
                        "http://purl.org/dc/elements/1.1/";

                    rdfNode.ChildNodes.Add(dcDescription);
                    dcDescription.ParentNode = rdfNode;

                    // dc:format is added only when the Dublin Core block is created here; an
                    // existing block keeps whatever format it already had.
                    var formatNode = new XmlNode(nameCache.GetName("dc:format"));
                    formatNode.Content = "application/pdf";
                    dcDescription.ChildNodes.Add(formatNode);
                    formatNode.ParentNode = dcDescription;
                }

                // The order of the update calls decides the order of new Description blocks inside
                // rdf:RDF: Dublin Core, PDF, XMP, then PDF/UA and PDF/A.
                this.UpdateDublinCore(dcDescription, nameCache, documentInfo);

                var pdfDescription = rdfNode.SelectSingleNode("rdf:Description",
                    "xmlns:pdf", null);

                if (pdfDescription == null)
                {
                    pdfDescription = new XmlNode(nameCache.GetName("rdf:Description"));
                    pdfDescription.Attributes = new Dictionary<XmlName, string>();
                    pdfDescription.Attributes[nameCache.GetName("rdf:about")] = "";
                    pdfDescription.Attributes[nameCache.GetName("xmlns:pdf")] = 
                        "http://ns.adobe.com/pdf/1.3/";

                    rdfNode.ChildNodes.Add(pdfDescription);
                    pdfDescription.ParentNode = rdfNode;
                }

                this.UpdatePdfProperties(pdfDescription, nameCache, documentInfo);

                var xmpDescription = rdfNode.SelectSingleNode("rdf:Description",
                    "xmlns:xmp", null);

                if (xmpDescription == null)
                {
                    xmpDescription = new XmlNode(nameCache.GetName("rdf:Description"));
                    xmpDescription.Attributes = new Dictionary<XmlName, string>();
                    xmpDescription.Attributes[nameCache.GetName("rdf:about")] = "";
                    xmpDescription.Attributes[nameCache.GetName("xmlns:xmp")] = 
                        "http://ns.adobe.com/xap/1.0/";

                    rdfNode.ChildNodes.Add(xmpDescription);
                    xmpDescription.ParentNode = rdfNode;
                }

                this.UpdateXmpProperties(xmpDescription, nameCache, documentInfo);

                // PDF/UA identification is handled before PDF/A, so with both flags set on a new
                // packet, its pdfuaid block comes before the PDF/A blocks.
                if (this.isPdfUA)
                {
                    var pdfUaDescription = rdfNode.SelectSingleNode("rdf:Description",
                        "xmlns:pdfuaid", null);

                    if (pdfUaDescription == null)
                    {
                        pdfUaDescription = new XmlNode(nameCache.GetName("rdf:Description"));
                        pdfUaDescription.Attributes = new Dictionary<XmlName, string>();
                        pdfUaDescription.Attributes[nameCache.GetName("rdf:about")] = "";
                        pdfUaDescription.Attributes[nameCache.GetName("xmlns:pdfuaid")] = 
                            "http://www.aiim.org/pdfua/ns/id/";

                        rdfNode.ChildNodes.Add(pdfUaDescription);
                        pdfUaDescription.ParentNode = rdfNode;
                    }

                    this.UpdatePdfUaId(pdfUaDescription, nameCache);
                }

                if (this.isPdfA)
                {
                    var extensionDescription = rdfNode.SelectSingleNode("rdf:Description",
                        "xmlns:pdfaExtension", null);

                    if (extensionDescription != null)
                    {
                        // UpdatePdfaExtension puts an xmlns:pdfaid declaration on the extension
                        // block itself, so this lookup may return that same node; the identity
                        // check keeps it from being removed.
                        var pdfaIdDescription = rdfNode.SelectSingleNode("rdf:Description",
                            "xmlns:pdfaid", null);

                        if (pdfaIdDescription != null)
                        {
                            if (pdfaIdDescription != extensionDescription)
                            {
                                // A separate pdfaid block is dropped because part and conformance
                                // are written into the extension block next, which avoids two
                                // conflicting pdfaid values.
                                var removed = rdfNode.ChildNodes.Remove(pdfaIdDescription);
                            }
                        }

                        this.UpdatePdfaExtension(extensionDescription, nameCache);
                    }
                    else
                    {
                        // With the defaults the template is filled with part "1" and conformance
                        // "B", giving pdfaid:part 1 and pdfaid:conformance B in the second
                        // Description block.
                        extensionDescription = new XmlRawNode(string.Format(PdfaExtensionTemplate, 
                            this.part, this.conformance));

                        rdfNode.ChildNodes.Add(extensionDescription);
                        extensionDescription.ParentNode = rdfNode;
                    }
                }

                // Same reset as the Metadata setter: no filter, empty stream, then the xpacket
                // header comes before any XML.
                this.stream[PdfNames.Filter] = null;
                this.stream.InternalStream.SetLength(0L);
                PdfTokenWriter.Write(this.stream.InternalStream,
                    "<?xpacket begin=\"\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\r\n");

                var xmlWriterSettings = new System.Xml.XmlWriterSettings();
                xmlWriterSettings.Encoding = System.Text.Encoding.UTF8;
                xmlWriterSettings.Indent = true;
                // Character checking is off, so control characters coming from document
                // information fields are written out rather than making the writer throw.
                xmlWriterSettings.CheckCharacters = false;
                // The XML declaration is omitted because the xpacket processing instruction must
                // come first in the stream.
                xmlWriterSettings.OmitXmlDeclaration = true;

                var writer = System.Xml.XmlWriter.Create(this.stream.InternalStream,
                    xmlWriterSettings);

                // Only the root element is saved, so nothing outside it in a loaded document is
                // written back.
                document.Root.Save(writer);
                // Flushing pushes the writer's buffered XML into the stream before the trailer is
                // appended; without it the trailer could land before part of the body.
                writer.Flush();

                // The trailer with end="w" closes the packet written after the header above.
                PdfTokenWriter.Write(this.stream.InternalStream, "\r\n<?xpacket end=\"w\"?>");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds title, description and creator on every call, and subject only when keywords
        /// are present. Each of these properties has its children cleared first, so repeated calls
        /// leave exactly one fresh container rather than adding more.
        /// </summary>
        private void UpdateDublinCore(XmlNode description, XmlNameCache nameCache,
            PdfDocumentInformation documentInfo)
        {
            var titleNode = description.SelectSingleNode("dc:title");

            if (titleNode == null)
            {
                titleNode = new XmlNode(nameCache.GetName("dc:title"));

                description.ChildNodes.Add(titleNode);
                titleNode.ParentNode = description;
            }

            titleNode.ChildNodes.Clear();

            // Title goes into an rdf:Alt with a single x-default language entry; other language
            // entries in an existing title are discarded by the Clear above.
            var container = new XmlNode(nameCache.GetName("rdf:Alt"));

            titleNode.ChildNodes.Add(container);
            container.ParentNode = titleNode;

            var item = new XmlNode(nameCache.GetName("rdf:li"));

            container.ChildNodes.Add(item);
            item.ParentNode = container;

            item.Attributes = new Dictionary<XmlName, string>();
            item.Attributes[nameCache.GetName("xml:lang")] = "x-default";
            item.Content = documentInfo.Title;

            var descriptionNode = description.SelectSingleNode("dc:description");

            if (descriptionNode == null)
            {
                descriptionNode = new XmlNode(nameCache.GetName("dc:description"));

                description.ChildNodes.Add(descriptionNode);
                descriptionNode.ParentNode = description;
            }

            descriptionNode.ChildNodes.Clear();

            container = new XmlNode(nameCache.GetName("rdf:Alt"));

            descriptionNode.ChildNodes.Add(container);
            container.ParentNode = descriptionNode;

            item = new XmlNode(nameCache.GetName("rdf:li"));

            container.ChildNodes.Add(item);
            item.ParentNode = container;

            item.Attributes = new Dictionary<XmlName, string>();
            item.Attributes[nameCache.GetName("xml:lang")] = "x-default";
            item.Content = documentInfo.Subject;

            // With empty keywords any existing dc:subject is left untouched, neither cleared nor
            // removed.
            if (documentInfo.Keywords.Length > 0)
            {
                var subjectNode = description.SelectSingleNode("dc:subject");

                if (subjectNode == null)
                {
                    subjectNode = new XmlNode(nameCache.GetName("dc:subject"));

                    description.ChildNodes.Add(subjectNode);
                    subjectNode.ParentNode = description;
                }

                subjectNode.ChildNodes.Clear();

                var bag = new XmlNode(nameCache.GetName("rdf:Bag"));

                subjectNode.ChildNodes.Add(bag);
                bag.ParentNode = subjectNode;

                // Keywords split on both commas and semicolons, and each piece is trimmed; "pdf,
                // xmp;metadata" gives three rdf:li items, "pdf", "xmp" and "metadata", while
                // "a,,b" also yields an empty middle item.
                var keywords = documentInfo.Keywords.Split(new char[] { ',', ';' });

                for (int j = 0; j < keywords.Length; j++)
                {
                    item = new XmlNode(nameCache.GetName("rdf:li"));

                    bag.ChildNodes.Add(item);
                    item.ParentNode = bag;
                    item.Content = keywords[j].Trim();
                }
            }

            var creatorNode = description.SelectSingleNode("dc:creator");

            if (creatorNode == null)
            {
                creatorNode = new XmlNode(nameCache.GetName("dc:creator"));

                description.ChildNodes.Add(creatorNode);
                creatorNode.ParentNode = description;
            }

            creatorNode.ChildNodes.Clear();

            // Author goes into an ordered rdf:Seq with one entry; the author string is not split
            // into several creators.
            container = new XmlNode(nameCache.GetName("rdf:Seq"));

            creatorNode.ChildNodes.Add(container);
            container.ParentNode = creatorNode;

            item = new XmlNode(nameCache.GetName("rdf:li"));

            container.ChildNodes.Add(item);
            item.ParentNode = container;
            item.Content = documentInfo.Author;
        }

        /// <summary>
        /// Unlike dc:subject, pdf:Keywords receives the unsplit keyword string; both nodes are
        /// reused when present, so only their content changes.
        /// </summary>
        private void UpdatePdfProperties(XmlNode description, XmlNameCache nameCache,
            PdfDocumentInformation documentInfo)
        {
            var keywordsNode = description.SelectSingleNode("pdf:Keywords");

            if (keywordsNode == null)
            {
                keywordsNode = new XmlNode(nameCache.GetName("pdf:Keywords"));

                description.ChildNodes.Add(keywordsNode);
                keywordsNode.ParentNode = description;
            }

            keywordsNode.Content = documentInfo.Keywords;

            var producerNode = description.SelectSingleNode("pdf:Producer");

            if (producerNode == null)
            {
                producerNode = new XmlNode(nameCache.GetName("pdf:Producer"));

                description.ChildNodes.Add(producerNode);
                producerNode.ParentNode = description;
            }

            producerNode.Content = documentInfo.Producer;
        }

        /// <summary>
        /// Fills CreatorTool from the document's Creator field, and the create and modify dates,
        /// reusing existing nodes and overwriting their content.
        /// </summary>
        private void UpdateXmpProperties(XmlNode description, XmlNameCache nameCache,
            PdfDocumentInformation documentInfo)
        {
            var creatorToolNode = description.SelectSingleNode("xmp:CreatorTool");

            if (creatorToolNode == null)
            {
                creatorToolNode = new XmlNode(nameCache.GetName("xmp:CreatorTool"));

                description.ChildNodes.Add(creatorToolNode);
                creatorToolNode.ParentNode = description;
            }

            creatorToolNode.Content = documentInfo.Creator;

            var createDateNode = description.SelectSingleNode("xmp:CreateDate");

            if (createDateNode == null)
            {
                createDateNode = new XmlNode(nameCache.GetName("xmp:CreateDate"));

                description.ChildNodes.Add(createDateNode);
                createDateNode.ParentNode = description;
            }

            // Both dates are converted to text by PdfTokenConverter.FormatXmpDate before being
            // stored.
            createDateNode.Content = PdfTokenConverter.FormatXmpDate(documentInfo.CreationDate);

            var modifyDateNode = description.SelectSingleNode("xmp:ModifyDate");

            if (modifyDateNode == null)
            {
                modifyDateNode = new XmlNode(nameCache.GetName("xmp:ModifyDate"));

                description.ChildNodes.Add(modifyDateNode);
                modifyDateNode.ParentNode = description;
            }

            modifyDateNode.Content = PdfTokenConverter.FormatXmpDate(documentInfo.ModifyDate);
        }

        /// <summary>
        /// The shared part value becomes pdfuaid:part, and the namespace declaration is forced onto
        /// the block even when it already existed with another URI.
        /// </summary>
        private void UpdatePdfUaId(XmlNode description, XmlNameCache nameCache)
        {
            this.SetNamespace(description, "pdfuaid",
                "http://www.aiim.org/pdfua/ns/id/", nameCache);

            this.SetChildContent(description, "pdfuaid:part", this.part, nameCache);
        }

        /// <summary>
        /// Forces the three PDF/A namespace declarations onto the extension block and overwrites
        /// pdfaid:part and pdfaid:conformance there. pdfaExtension:schemas is only ensured to
        /// exist; its contents are not rebuilt here.
        /// </summary>
        private void UpdatePdfaExtension(XmlNode description, XmlNameCache nameCache)
        {
            this.SetNamespace(description, "pdfaid", 
                "http://www.aiim.org/pdfa/ns/id/", nameCache);

            this.SetNamespace(description, "pdfaSchema", 
                "http://www.aiim.org/pdfa/ns/schema#", nameCache);

            this.SetNamespace(description, "pdfaProperty", 
                "http://www.aiim.org/pdfa/ns/property#", nameCache);

            var partNode = this.SetChildContent(description, "pdfaid:part", 
                this.part, nameCache);

            var conformanceNode = this.SetChildContent(description, "pdfaid:conformance",
                this.conformance, nameCache);

            var schemasNode = this.GetOrAddChild(description, 
                "pdfaExtension:schemas", nameCache);
        }

        /// <summary>
        /// Ends with the attribute equal to namespaceUri in every case, whether it was missing,
        /// different or already equal; node.Attributes must be non-null.
        /// </summary>
        private void SetNamespace(XmlNode node, string prefix, string namespaceUri,
            XmlNameCache nameCache)
        {
            var attributeName = nameCache.GetName("xmlns:" + prefix);

            if (node.Attributes.ContainsKey(attributeName))
            {
                if (node.Attributes[attributeName] != namespaceUri)
                {
                    node.Attributes[attributeName] = namespaceUri;
                }
            }
            else
            {
                node.Attributes[attributeName] = namespaceUri;
            }
        }

        /// <summary>
        /// Reuses the child that SelectSingleNode finds by this name, otherwise appends a new empty
        /// one and links its parent, so each call leaves at least one such child.
        /// </summary>
        private XmlNode GetOrAddChild(XmlNode parent, string name, 
            XmlNameCache nameCache)
        {
            var child = parent.SelectSingleNode(name);

            if (child == null)
            {
                child = new XmlNode(nameCache.GetName(name));

                parent.ChildNodes.Add(child);
                child.ParentNode = parent;
            }

            return child;
        }

        /// <summary>
        /// Overwrites the content of the found or created child and returns it, so callers can
        /// chain further lookups on the same node.
        /// </summary>
        private XmlNode SetChildContent(XmlNode parent, string name, string content,
            XmlNameCache nameCache)
        {
            var child = this.GetOrAddChild(parent, name, nameCache);
            child.Content = content;

            return child;
        }

        /// <summary>
        /// Makes sure an rdf:Bag exists under the schemas node, then updates the PDF, media
        /// management and PDF/A ID schema entries in that order, each matched by its namespace URI.
        /// </summary>
        private void UpdateExtensionSchemas(XmlNode schemasNode, XmlNameCache nameCache)
        {
            var bag = this.GetOrAddChild(schemasNode, "rdf:Bag", nameCache);

            this.UpdatePdfSchema(bag.ChildNodes, nameCache);

            this.UpdateMediaManagementSchema(bag.ChildNodes, nameCache);

            this.UpdatePdfaIdSchema(bag.ChildNodes, nameCache);
        }

        /// <summary>
        /// The schema entry is matched by its namespace URI, and its prefix, name and single
        /// Trapped property are rewritten, so a rerun updates the same rdf:li instead of adding
        /// another.
        /// </summary>
        private void UpdatePdfSchema(List<XmlNode> items, XmlNameCache nameCache)
        {
            var schema = this.FindOrAddItem(items, "pdfaSchema:namespaceURI",
                "http://ns.adobe.com/pdf/1.3/", nameCache);

            var namespaceNode = this.SetChildContent(schema, "pdfaSchema:namespaceURI",
                "http://ns.adobe.com/pdf/1.3/", nameCache);

            var prefixNode = this.SetChildContent(schema, "pdfaSchema:prefix",
                "pdf", nameCache);

            var schemaNode = this.SetChildContent(schema, "pdfaSchema:schema",
                "Adobe PDF Schema", nameCache);

            var propertyNode = this.GetOrAddChild(schema, "pdfaSchema:property",
                nameCache);

            var sequence = this.GetOrAddChild(propertyNode, "rdf:Seq",
                nameCache);

            this.UpdateSchemaProperty(sequence.ChildNodes, "Trapped", "internal",
                "A name object indicating whether the document has been modified to include " +
                "trapping information", "Text", nameCache);
        }

        /// <summary>
        /// Same pattern for the media management schema, keyed by its namespace URI, with one
        /// InstanceID property of type URI.
        /// </summary>
        private void UpdateMediaManagementSchema(List<XmlNode> items, XmlNameCache nameCache)
        {
            var schema = this.FindOrAddItem(items, "pdfaSchema:namespaceURI",
                "http://ns.adobe.com/xap/1.0/mm/", nameCache);

            this.SetChildContent(schema, "pdfaSchema:namespaceURI", 
                "http://ns.adobe.com/xap/1.0/mm/", nameCache);

            var prefixNode = this.SetChildContent(schema, "pdfaSchema:prefix",
                "xmpMM", nameCache);

            var schemaNode = this.SetChildContent(schema, "pdfaSchema:schema",
                "XMP Media Management Schema", nameCache);

            var propertyNode = this.GetOrAddChild(schema, "pdfaSchema:property",
                nameCache);

            var sequence = this.GetOrAddChild(propertyNode, "rdf:Seq",
                nameCache);

            this.UpdateSchemaProperty(sequence.ChildNodes, "InstanceID", "internal", 
                "UUID based identifier for specific incarnation of a document", "URI", 
                nameCache);
        }

        /// <summary>
        /// Same pattern for the PDF/A ID schema, which declares three properties, part, amd and
        /// conformance, each matched by name inside the shared rdf:Seq.
        /// </summary>
        private void UpdatePdfaIdSchema(List<XmlNode> items, XmlNameCache nameCache)
        {
            var schema = this.FindOrAddItem(items, "pdfaSchema:namespaceURI",
                "http://www.aiim.org/pdfa/ns/id/", nameCache);

            var namespaceNode = this.SetChildContent(schema, "pdfaSchema:namespaceURI",
                "http://www.aiim.org/pdfa/ns/id/", nameCache);

            this.SetChildContent(schema, "pdfaSchema:prefix", "pdfaid",
                nameCache);

            var schemaNode = this.SetChildContent(schema, "pdfaSchema:schema",
                "PDF/A ID Schema", nameCache);

            var propertyNode = this.GetOrAddChild(schema, "pdfaSchema:property", nameCache);
            var sequence = this.GetOrAddChild(propertyNode, "rdf:Seq", nameCache);

            this.UpdateSchemaProperty(sequence.ChildNodes, "part", "internal",
                "Part of PDF/A standard", "Integer", nameCache);

            this.UpdateSchemaProperty(sequence.ChildNodes, "amd", "internal",
                "Amendment of PDF/A standard", "Text", nameCache);

            this.UpdateSchemaProperty(sequence.ChildNodes, "conformance", "internal",
                "Conformance level of PDF/A standard", "Text", nameCache);
        }

        /// <summary>
        /// A property entry is found by its pdfaProperty:name text; then category, description,
        /// name and value type are set, so an existing entry with that name is updated rather than
        /// duplicated.
        /// </summary>
        private void UpdateSchemaProperty(List<XmlNode> items, string name, string category,
            string description, string valueType, XmlNameCache nameCache)
        {
            var property = this.FindOrAddItem(items, "pdfaProperty:name",
                name, nameCache);

            this.SetChildContent(property, "pdfaProperty:category", 
                category, nameCache);

            var descriptionNode = this.SetChildContent(property, "pdfaProperty:description",
                description, nameCache);

            var nameNode = this.SetChildContent(property, "pdfaProperty:name", name, nameCache);

            this.SetChildContent(property, "pdfaProperty:valueType", valueType, nameCache);
        }

        /// <summary>
        /// Scans items in order and returns the first whose named child has exactly the given
        /// content; the string comparison is ordinal and case-sensitive, so a URI with a trailing
        /// space does not match and a new item is appended instead.
        /// </summary>
        private XmlNode FindOrAddItem(List<XmlNode> items, string childName, string content,
            XmlNameCache nameCache)
        {
            XmlNode xmlNode = null;

            for (int j = 0; j < items.Count; j++)
            {
                var child = items[j].SelectSingleNode(childName);

                if (child != null)
                {
                    if (child.Content == content)
                    {
                        xmlNode = items[j];
                        break;
                    }
                }
            }

            if (xmlNode == null)
            {
                xmlNode = this.AddResourceItem(items, nameCache);
            }

            return xmlNode;
        }

        /// <summary>
        /// Appends a new rdf:li marked with parseType Resource directly to the given list and
        /// returns it for the caller to fill.
        /// </summary>
        private XmlNode AddResourceItem(List<XmlNode> items, XmlNameCache nameCache)
        {
            var item = new XmlNode(nameCache.GetName("rdf:li"));

            item.Attributes[nameCache.GetName("rdf:parseType")] = "Resource";

            items.Add(item);

            return item;
        }
    }
}
