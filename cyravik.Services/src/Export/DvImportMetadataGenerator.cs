/*
 * Writes the export metadata as an indented UTF-8 XML file with an import root, a data element and
 * one object element per exported object, with each property stored as an attribute.
 * InitMetadataFile opens the writer and the two outer elements, AddMetadataRow opens an object
 * element and writes its attributes, FinishMetadataRow closes that element, and FinishMetadataFile
 * closes the outer elements and the file. BusinessExport closes a row only after exporting a
 * container's children, so child object elements end up nested inside their parent's.
 */
using System.Collections.Generic;

namespace cyravik.Services.Export {
    internal class DvImportMetadataGenerator : IExportMetadataGenerator {
        public string MetadataFileExtension => "dvImport";

        public void InitMetadataFile(cyravik.Data.Dal.Usersessions activeUserSession, cyravik.Contract.Operations.ExportFunctions.GetExportSet request, string metadataFile) {
            this._activeUserSession = activeUserSession;
            this._request = request;
            this._metadataFile = metadataFile;
            _dvImportDataWriter = new System.Xml.XmlTextWriter(this._metadataFile,
                                                               System.Text.Encoding.UTF8);
            _dvImportDataWriter.Formatting = System.Xml.Formatting.Indented;
            _dvImportDataWriter.WriteStartDocument();
            _dvImportDataWriter.WriteStartElement("import");
            _dvImportDataWriter.WriteStartElement("data");
        }
        /// <summary>
        /// All attributes, including doc.Filename, are written here before any nested row begins,
        /// because XML attributes must come before an element's child content.
        /// </summary>
        public void AddMetadataRow(int depth, IList<cyravik.Contract.Common.dvObjectProperty> propList, string docFilePath) {
            _dvImportDataWriter.WriteStartElement("object");
            foreach(cyravik.Contract.Common.dvObjectProperty prop in propList) {
                // Names of fields with negative IDs are rewritten with dots and lower case, for
                // example "Abc_Def" becomes "abc.def"; this changes the property object that was
                // passed in.
                if(prop.FieldId < 0) {
                    prop.FieldName = prop.FieldName.Replace("_",
                                                            ".").ToLower();
                }
                // Fields -100 and -104 are dropped only when the request asks to skip object IDs.
                // Fields -105 to -107 are always dropped, and -203 is renamed to "type".
                if(prop.FieldId == -100 && this._request.SkipObjectId) continue; // skip element
                if(prop.FieldId == -104 && this._request.SkipObjectId) continue; // skip element
                if(prop.FieldId == -203) prop.FieldName = "type";
                if(prop.FieldId == -105 || prop.FieldId == -106 || prop.FieldId == -107) continue; // skip element
                // Unset values (null, or empty strings) and unknown field types write no
                // attribute; dates use the current culture's short date format.
                switch(prop.FieldType.ToUpper()) {
                    case "B":
                        if(prop.FieldValueBool != null) _dvImportDataWriter.WriteAttributeString(prop.FieldName,
                                                                                                 prop.FieldValueBool.ToString());
                        break;
                    case "C":
                        if(prop.FieldValueCurrency != null) _dvImportDataWriter.WriteAttributeString(prop.FieldName,
                                                                                                     prop.FieldValueCurrency.ToString());
                        break;
                    case "D":
                        if(prop.FieldValueDateTime != null) _dvImportDataWriter.WriteAttributeString(prop.FieldName,
                                                                                                     prop.FieldValueDateTime.Value.ToShortDateString());
                        break;
                    case "N":
                        if(prop.FieldValueNumeric != null) _dvImportDataWriter.WriteAttributeString(prop.FieldName,
                                                                                                    prop.FieldValueNumeric.ToString());
                        break;
                    case "S": // String Value
                        if(!string.IsNullOrEmpty(prop.FieldValueString)) _dvImportDataWriter.WriteAttributeString(prop.FieldName,
                                                                                                                  prop.FieldValueString);
                        break;
                }
            }
            if(!string.IsNullOrEmpty(docFilePath)) _dvImportDataWriter.WriteAttributeString("doc.Filename",
                                                                                            docFilePath);
        }
        public void FinishMetadataRow() {
            _dvImportDataWriter.WriteEndElement();
        }
        /// <summary>
        /// Closes the data and import elements and then the file. The null check and the reset make
        /// later calls, and Dispose, do nothing.
        /// </summary>
        public void FinishMetadataFile() {
            if(this._dvImportDataWriter != null) {
                _dvImportDataWriter.WriteEndElement();
                _dvImportDataWriter.WriteEndElement();
                _dvImportDataWriter.WriteEndDocument();
                _dvImportDataWriter.Close();
                this._dvImportDataWriter = null;
            }
        }

        /// <summary>
        /// Closes the writer when FinishMetadataFile has not run, without writing the closing
        /// elements.
        /// </summary>
        public void Dispose() {
            if(_dvImportDataWriter != null) {
                _dvImportDataWriter.Close();
                this._dvImportDataWriter = null;
            }
        }

        private cyravik.Data.Dal.Usersessions _activeUserSession = null;
        private string _metadataFile = null;
        private System.Xml.XmlTextWriter _dvImportDataWriter = null;
        private int _lastDepthLevel = 0;
        private cyravik.Contract.Operations.ExportFunctions.GetExportSet _request = null;
    }
}
