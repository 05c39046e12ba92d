/*
 * Loads the provider's XML config file in the constructor; the path is the calling assembly's path
 * with ".config" appended. appSettings become a string dictionary, and each element under
 * description/objecttypes becomes an ODBCObjectType with one ODBCField per child element. A
 * missing file throws FileNotFoundException. A missing required element or attribute throws
 * NullReferenceException when its Value is read. A later section of the same name replaces an
 * earlier one.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace cyravik.SystemLink.ODBC
{
    /// <summary>
    /// Configuration object. Initialized from key/value pairs in the config file (app.config). The constructor
    /// reads the config file.
    /// </summary>
    public class clsConfiguration
    {
        #region Private Members declaration
        /// <summary>
        /// Stays null when the file has no appSettings element; ODBC.ReadConfiguration rejects that
        /// case.
        /// </summary>
        private Dictionary<string, string> _providerConfiguration = null;
        /// <summary>
        /// Keys are upper-case object type names.
        /// </summary>
        internal ODBCObjectTypeDictionary ObjectTypes = new ODBCObjectTypeDictionary();
        #endregion

        #region Constructor
        public clsConfiguration()
        {
            // GetCallingAssembly is the assembly of the method calling this constructor; a call
            // from another assembly would read that assembly's config file instead.
            string strPath = Assembly.GetCallingAssembly().Location + ".config";
            if (System.IO.File.Exists(strPath))
            {
                XmlDocument objXmlDoc = new XmlDocument();
                objXmlDoc.Load(strPath);

                // loop through ALL nodes
                foreach (XmlNode objXmlNode in objXmlDoc["configuration"].ChildNodes)
                {
                    switch (objXmlNode.Name)
                    {
                        // Read out AppSettings
                        case "appSettings":
                            // A new dictionary per appSettings element, so only the last such
                            // element counts.
                            _providerConfiguration = new Dictionary<string, string>();
                            foreach (XmlNode objXmlSettings in objXmlNode.ChildNodes)
                            {
                                // Comment nodes are skipped; every other child must carry key and
                                // value attributes, and one without them throws here.
                                if (objXmlSettings.NodeType == XmlNodeType.Comment) continue;
                                _providerConfiguration[objXmlSettings.Attributes["key"].Value] = objXmlSettings.Attributes["value"].Value;
                            }
                            break;
                        // Read out ObjectTypes
                        case "description":
                            // Cleared so a second description element replaces the earlier object
                            // types instead of merging with them.
                            ObjectTypes.Clear();
                            foreach (XmlNode objXmlObjectType in objXmlNode["objecttypes"].ChildNodes)
                            {
                                if (objXmlObjectType.NodeType == XmlNodeType.Comment) continue;

                                ODBCObjectType objOdbcObjectType = new ODBCObjectType();
                                // Name, ext and idfield are upper-cased. idfield must match the
                                // upper-case column keys that ODBC builds from the reader.
                                objOdbcObjectType.InternalName = objXmlObjectType.Attributes["name"].Value.ToUpper();
                                objOdbcObjectType.ExternalName = objXmlObjectType.Attributes["ext"].Value.ToUpper();
                                objOdbcObjectType.IdField = objXmlObjectType.Attributes["idfield"].Value.ToUpper();
                                // connectionString, sqlStatement and idWhereClause are required;
                                // the suffix and both connectors are optional and otherwise keep
                                // their defaults.
                                objOdbcObjectType.ConnectionString = objXmlObjectType.Attributes["connectionString"].Value;
                                objOdbcObjectType.SqlStatement = objXmlObjectType.Attributes["sqlStatement"].Value;
                                if (objXmlObjectType.Attributes["sqlStatementSuffix"] != null)
                                {
                                    objOdbcObjectType.SqlStatementSuffix = objXmlObjectType.Attributes["sqlStatementSuffix"].Value;
                                }
                                objOdbcObjectType.IdWhereClause = objXmlObjectType.Attributes["idWhereClause"].Value;
                                if (objXmlObjectType.Attributes["getResultListAndConnector"] != null)
                                {
                                    objOdbcObjectType.GetResultListAndConnector = objXmlObjectType.Attributes["getResultListAndConnector"].Value;
                                }
                                if (objXmlObjectType.Attributes["getResultListOrConnector"] != null)
                                {
                                    objOdbcObjectType.GetResultListOrConnector = objXmlObjectType.Attributes["getResultListOrConnector"].Value;
                                }
                                // Keeps the raw XML of the whole element, comments and all.
                                objOdbcObjectType.FieldMapping = objXmlObjectType.OuterXml;
                                // Every non-comment child is read as a field and must carry name
                                // and ext attributes.
                                foreach (XmlNode objXmlAttribute in objXmlObjectType.ChildNodes)
                                {
                                    // Skip comment nodes
                                    if (objXmlAttribute.NodeType == XmlNodeType.Comment) continue;

                                    ODBCField objOdbcField = new ODBCField();
                                    // Field names keep their case here; the dictionary key is
                                    // upper-cased when the field is added, and column lookups
                                    // upper-case ExternalName later.
                                    objOdbcField.InternalName = objXmlAttribute.Attributes["name"].Value;
                                    objOdbcField.ExternalName = objXmlAttribute.Attributes["ext"].Value;
                                    // disp and format are taken only as a pair; one without the
                                    // other is ignored, so the field reads its ExternalName
                                    // column.
                                    if (objXmlAttribute.Attributes["disp"] != null && objXmlAttribute.Attributes["format"] != null)
                                    {
                                        objOdbcField.DisplayFields = objXmlAttribute.Attributes["disp"].Value;
                                        objOdbcField.DisplayFormat = objXmlAttribute.Attributes["format"].Value;
                                    }
                                    if (objXmlAttribute.Attributes["operators"] != null)
                                    {
                                        objOdbcField.Operators = objXmlAttribute.Attributes["operators"].Value;
                                    }

                                    // A repeated field name within one type throws
                                    // ArgumentException.
                                    objOdbcObjectType.Fields.Add(objOdbcField.InternalName.ToUpper(), objOdbcField);
                                }
                                // InternalName is already upper-case; a repeated type name throws
                                // ArgumentException.
                                ObjectTypes.Add(objOdbcObjectType.InternalName.ToUpper(), objOdbcObjectType);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // ODBC.ReadConfiguration catches this and keeps its previous configuration.
                throw new FileNotFoundException();
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// SystemLink provider configuration
        /// </summary>
        public Dictionary<string, string> ProviderConfiguration
        {
            get
            {
                // Null until an appSettings element has been read.
                return _providerConfiguration;
            }
        }
        #endregion
    }
}
