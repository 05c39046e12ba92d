using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Browsing;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;

namespace cyravik.Services.BatchImportAPI
{
    /// <summary>
    /// Runs the XML templates (batch import sets) that objects of a type are given when they are
    /// created, changed or added to a workspace.
    /// </summary>
    public class XmlTemplateProcessor
    {
        private readonly Usersessions _activeUserSession;
        private readonly XmlTemplateProcessingInstruction _instruction;

        public XmlTemplateProcessor(Usersessions activeUserSession, XmlTemplateProcessingInstruction instruction)
        {
            _activeUserSession = activeUserSession;
            _instruction = instruction;
        }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        private static readonly object _templateExecutionLockObject = new object();

        /// <summary>
        /// Runs the XML template of the instruction's object type for the object: its @@field@@
        /// placeholders are filled from the object's properties, then the set is imported.
        /// </summary>
        public void ProcessTemplates()
        {
            string xml = null;
            UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
            {
                Objecttypes ot = session.Get<Objecttypes>(_instruction.ObjectTypeId);
                Objects o = session.Get<Objects>(_instruction.ObjectId);
                if (ot == null || o == null || string.IsNullOrEmpty(ot.Xmltemplate)) return;

                BusinessConnector business = new BusinessConnector(session, _activeUserSession);
                IList<dvObjectProperty> properties = business.Browsing.GetObjectPropertyList(o, GetObjectProperties.RequestPurpose.DisplayObject);
                Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (dvObjectProperty p in properties.Where(x => !string.IsNullOrEmpty(x.FieldName)))
                {
                    values[p.FieldName] = PropertyValueToString(p);
                }
                values["OBJ.ID"] = o.Objectid.ToString(CultureInfo.InvariantCulture);
                values["OBJ.PARENTID"] = o.Parentobject.ToString(CultureInfo.InvariantCulture);

                string filled = Regex.Replace(ot.Xmltemplate, clsHelper.InternalAnalyzerRegexString, m =>
                {
                    string v;
                    return values.TryGetValue(m.Groups[1].Value.Trim(), out v) ? SecurityElement.Escape(v ?? string.Empty) : string.Empty;
                });
                xml = CreateXmlDocumentFromTemplate(filled);
            }, System.Data.IsolationLevel.ReadUncommitted);

            if (string.IsNullOrEmpty(xml)) return;

            using (StringReader sr = new StringReader(xml))
            using (XmlTextReader xReader = new XmlTextReader(sr))
            {
                xReader.XmlResolver = null;
                xReader.WhitespaceHandling = WhitespaceHandling.None;
                xReader.Read(); // XML declaration
                xReader.Read(); // ImportType element
                xReader.Read(); // Systemimport element

                // Only one template import runs at a time.
                lock (_templateExecutionLockObject)
                {
                    try
                    {
                        new BatchImportWorker(_activeUserSession, _instruction).ProcessData(xReader);
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format("Could not process XML template of object type {0} for object {1}", _instruction.ObjectTypeId, _instruction.ObjectId), ex);
                    }
                }
            }
        }

        /// <summary>
        /// The complete import document of a template: a template holding only the import
        /// elements is put into the XML declaration, the ImportType and the Systemimport element;
        /// a complete document is returned as it is.
        /// </summary>
        public static string CreateXmlDocumentFromTemplate(string template)
        {
            if (template == null) return null;

            string t = template.Trim();
            if (t.StartsWith("<?xml", StringComparison.InvariantCultureIgnoreCase))
            {
                return t;
            }
            if (t.StartsWith("<ImportType", StringComparison.InvariantCultureIgnoreCase))
            {
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + t;
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><ImportType><Systemimport>" + t + "</Systemimport></ImportType>";
        }

        private static string PropertyValueToString(dvObjectProperty p)
        {
            if (p.FieldValueString != null) return p.FieldValueString;
            if (p.FieldValueNumeric.HasValue) return p.FieldValueNumeric.Value.ToString(CultureInfo.InvariantCulture);
            if (p.FieldValueCurrency.HasValue) return p.FieldValueCurrency.Value.ToString(CultureInfo.InvariantCulture);
            if (p.FieldValueDateTime.HasValue) return p.FieldValueDateTime.Value.ToString("s", CultureInfo.InvariantCulture);
            if (p.FieldValueBool.HasValue) return p.FieldValueBool.Value.ToString();
            return string.Empty;
        }

        /// <summary>
        /// What to process: the object and the template to run for it.
        /// </summary>
        public class XmlTemplateProcessingInstruction
        {
            public int ObjectId { get; set; }

            public int ObjectTypeId { get; set; }

            /// <summary>
            /// The object was created by the request (rather than changed or added to a workspace).
            /// </summary>
            public bool BaseObjectIsNew { get; set; }
        }
    }
}
