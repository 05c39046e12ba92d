/*
 * Static XML utilities. TransformXml cleans and parses a source document, then runs an XSLT over
 * it with file-name parameters. GetValuesFromXml flattens the root element's children into a
 * dictionary. FixInvalidXmlCharacters strips control characters and escapes stray ampersands
 * before parsing.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System;
using log4net;


namespace cyravik.AutoProfiler.Logic.Helper
{
	/// <summary>
	/// Contains helper methods to manipulate XML.
	/// </summary>
	public static class XmlHelper
	{
		/// <summary>
		/// Parse errors during transformation are written to the logger named AUTOPROFILER.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER");

		/// <summary>
		/// A source that cannot be parsed is logged and yields an empty string. The stylesheet is
		/// loaded with the document() function disabled and embedded script enabled, and xsl:import
		/// and xsl:include are resolved through XmlUrlResolver. Errors while loading the stylesheet
		/// or transforming are not caught here and reach the caller.
		/// </summary>
		public static string TransformXml(string xml, string xslt, string sourcefile)
		{
			string xmlTransformed = string.Empty;

			string xmlFixed = FixInvalidXmlCharacters(xml);
			using (System.IO.StringReader stringReader = new System.IO.StringReader(xmlFixed))
			{
				XPathDocument doc = null;
				try
				{
					// DTDs are parsed but never fetched, since XmlResolver is null.
					// CheckCharacters is off, so any characters left after the cleanup do not
					// abort parsing.
					XmlReaderSettings readerSettings = new XmlReaderSettings
					{
						DtdProcessing = DtdProcessing.Parse,
						XmlResolver = null,
						CheckCharacters = false
					};
					using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
					{
						doc = new XPathDocument(xmlReader);
					}
				}
				catch (System.Exception ex)
				{
					log.Error("Could not create XPath document from XML source for XSLT transformation!", ex);
					return xmlTransformed;
				}
				XsltSettings editorSettings = new XsltSettings(false, true);
				XslCompiledTransform transformer = new XslCompiledTransform();
				using (System.IO.StringReader reader = new System.IO.StringReader(xslt))
				{
					using (XmlTextReader xsltReader = new XmlTextReader(reader))
					{
						transformer.Load(xsltReader, editorSettings, new XmlUrlResolver());
					}
				}

				// FileInfo only splits the path and does not need the file to exist. For
				// sourcefile scan.pdf, the stylesheet receives doc.Filename scan.pdf,
				// doc.FilenameWithoutExtension scan, and the full path as doc.FullFileName.
				FileInfo fi = new FileInfo(sourcefile);
				XsltArgumentList args = new XsltArgumentList();
				args.AddParam("doc.Filename", string.Empty, fi.Name);
				args.AddParam("doc.FilenameWithoutExtension", string.Empty, Path.GetFileNameWithoutExtension(fi.Name));
				args.AddParam("doc.FullFileName", string.Empty, fi.FullName);

				using (System.IO.StringWriter writer = new StringWriter())
				{
					transformer.Transform(doc, args, writer);
					xmlTransformed = writer.ToString();
				}
			}

			return xmlTransformed;
		}



		/// <summary>
		/// Maps each direct child of the root element to its inner text, keyed by upper-cased name,
		/// so later duplicates overwrite earlier ones. Replacing &amp;amp; undoes one extra level
		/// of escaping: element text A &amp;amp;amp; B yields A &amp; B.
		/// </summary>
		public static Dictionary<string, string> GetValuesFromXml(string xml)
		{
            Dictionary<string, string> xmlValues = new Dictionary<string, string>();
            XmlDocument xmldoc = new XmlDocument();
			xmldoc.LoadXml(xml);
			XmlElement docRootNode = xmldoc.DocumentElement;
			foreach (XmlNode curD in docRootNode.ChildNodes)
			{
				xmlValues[curD.Name.ToUpper()] = curD.InnerText.Replace("&amp;", "&");
            }

            return xmlValues;
		}

		/// <summary>
		/// Removes control characters other than tab, line feed and carriage return. It then
		/// escapes each &amp; that does not start a numeric, hex or named entity reference: Smith
		/// &amp; Sons becomes Smith &amp;amp; Sons, while &amp;lt; and &amp;#38; stay as they are.
		/// Null or empty input is returned as is.
		/// </summary>
		public static string FixInvalidXmlCharacters(string xml) 
		{
			if (string.IsNullOrEmpty(xml))
				return xml;

			// get rid of invalid XML character references
			xml = Regex.Replace(xml, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", string.Empty);

			// replace invalid "&" characters (not & as xml encoded character yet)
			xml = System.Text.RegularExpressions.Regex.Replace(xml, @"&(?!#\d+;|#x[0-9a-fA-F]+;|[A-Za-z_][A-Za-z0-9_.:-]*;)", "&amp;", RegexOptions.Compiled);

			return xml;
		}
	}
}
