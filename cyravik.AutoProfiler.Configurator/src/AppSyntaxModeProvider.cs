/*
 * Supplies ICSharpCode.TextEditor with syntax highlighting definitions taken from resources
 * embedded in the executing assembly. The constructor reads the list of modes once from the
 * SyntaxModes.xml resource. GetSyntaxModeFile then opens the file for one mode by adding that
 * mode's FileName to the same resource namespace.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using ICSharpCode.TextEditor.Document;

namespace cyravik.AutoProfiler.Configurator
{
    public class AppSyntaxModeProvider : ISyntaxModeFileProvider
    {
        public ICollection<SyntaxMode> SyntaxModes
        {
            get
            {
                return syntaxModes;
            }
        }

        /// <summary>
        /// Set by the constructor. If the SyntaxModes.xml resource is missing, it becomes an empty
        /// list, so SyntaxModes does not return null after construction.
        /// </summary>
        List<SyntaxMode> syntaxModes = null;
        public AppSyntaxModeProvider()
        {
            Assembly m_objAssembly = Assembly.GetExecutingAssembly();

            Stream m_objXmlFile = m_objAssembly.GetManifestResourceStream("cyravik.AutoProfiler.Configurator.Resources.SyntaxModes.xml");
            if (m_objXmlFile != null)
            {
                syntaxModes = SyntaxMode.GetSyntaxModes(m_objXmlFile);
            }
            else
            {
                syntaxModes = new List<SyntaxMode>();
            }
        }

        public XmlTextReader GetSyntaxModeFile(SyntaxMode syntaxMode)
        {
            Assembly m_objAssembly = Assembly.GetExecutingAssembly();

            // The resource name is the namespace prefix plus FileName: for example, "X.xshd"
            // becomes "cyravik.AutoProfiler.Configurator.Resources.X.xshd".
            Stream m_objXmlFile = m_objAssembly.GetManifestResourceStream("cyravik.AutoProfiler.Configurator.Resources." + syntaxMode.FileName);
            return new XmlTextReader(m_objXmlFile);
        }

        public void UpdateSyntaxModeList()
        {
            // resource update not needed
        }
    }
}
