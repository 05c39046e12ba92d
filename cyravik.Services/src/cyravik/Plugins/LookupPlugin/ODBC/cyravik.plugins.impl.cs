using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Plugins.LookupPlugin.ODBC
{
    /// <summary>
    /// Class for keeping configuration from database
    /// </summary>
    public class ODBCField
    {
        public string InternalName = string.Empty;
        public string ExternalName = string.Empty;
        public string DisplayFields = string.Empty;
        public string DisplayFormat = string.Empty;
        public string Operators = string.Empty;
    }

    /// <summary>
    /// Collection for ODBCField class
    /// </summary>
    public class ODBCFieldDictionary : System.Collections.DictionaryBase
    {
        /// <summary>
        /// Second index by ExternalName that points to the same ODBCField objects as the main
        /// dictionary. Both must be updated together.
        /// </summary>
        private System.Collections.Hashtable _externalNamesTable = new System.Collections.Hashtable();

        /// <summary>
        /// Access by name
        /// </summary>
        public ODBCField this[string internalName]
        {
            get
            {
                return (ODBCField)Dictionary[internalName];
            }

            set
            {
                ODBCField old = (ODBCField)Dictionary[internalName];
                if (old != null && ReferenceEquals(_externalNamesTable[old.ExternalName], old))
                    _externalNamesTable.Remove(old.ExternalName);

                Dictionary[internalName] = value;

                ODBCField o = value;
                // If external names are duplicated, the last field stored wins for
                // GetFieldByExternalName.
                _externalNamesTable[o.ExternalName] = value;
            }
        }

        /// <summary>
        /// Add new item
        /// </summary>
        public void Add(string internalName, ODBCField field)
        {
            // A duplicate internal name throws here, before the external index is touched.
            Dictionary.Add(internalName, field);
            _externalNamesTable[field.ExternalName] = field;
        }

        /// <summary>
        /// Remove item
        /// </summary>
        public void Remove(string internalName)
        {
            // The entry is read first because its ExternalName is needed. The name must exist,
            // otherwise o is null.
            ODBCField o = this[internalName];
            _externalNamesTable.Remove(o.ExternalName);

            Dictionary.Remove(internalName);
        }

        /// <summary>
        /// Check if contains item
        /// </summary>
        /// <param name="internalName">Collection item to check</param>
        /// <returns>True if field exist</returns>
        public bool Contains(string internalName)
        {
            return Dictionary.Contains(internalName);
        }


        /// <summary>
        /// Get field using "External Name" key
        /// </summary>
        public ODBCField GetFieldByExternalName(string externalName)
        {
            // An unknown external name returns null, because Hashtable returns null for missing
            // keys.
            return _externalNamesTable[externalName] as ODBCField;
        }
    }

}
