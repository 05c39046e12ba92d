// Stand-in for ICSharpCode.TextEditor (not served): the document interface and the syntax-mode index
// (SyntaxModes.xml: <Mode file=".." name=".." extensions=".."/>) as the real library reads it.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ICSharpCode.TextEditor.Document
{
    /// <summary>
    /// Only TextContent here; the real IDocument also exposes lines and offsets.
    /// </summary>
    public interface IDocument
    {
        string TextContent { get; set; }
    }

    public interface ISyntaxModeFileProvider
    {
        ICollection<SyntaxMode> SyntaxModes { get; }
        XmlTextReader GetSyntaxModeFile(SyntaxMode syntaxMode);
        void UpdateSyntaxModeList();
    }

    public class SyntaxMode
    {
        public SyntaxMode(string fileName, string name, string[] extensions)
        {
            FileName = fileName;
            Name = name;
            Extensions = extensions;
        }

        public string FileName { get; set; }
        public string Name { get; set; }
        public string[] Extensions { get; set; }

        public static List<SyntaxMode> GetSyntaxModes(Stream xmlSyntaxModeStream)
        {
            var modes = new List<SyntaxMode>();
            var doc = new XmlDocument();
            doc.Load(xmlSyntaxModeStream);
            foreach (XmlElement mode in doc.GetElementsByTagName("Mode"))
            {
                modes.Add(new SyntaxMode(mode.GetAttribute("file"), mode.GetAttribute("name"),
                    mode.GetAttribute("extensions").Split(new[] { ';', '|' }, System.StringSplitOptions.RemoveEmptyEntries)));
            }
            return modes;
        }
    }
}
