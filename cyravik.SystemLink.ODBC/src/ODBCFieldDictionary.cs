/*
 * Wraps DictionaryBase keyed by upper-case internal field name, with a second Hashtable indexing
 * the same fields by external name for GetFieldByExternalName. Add, the setter and Remove update
 * both tables, while Clear and other DictionaryBase members touch only the main one. When two
 * fields share an external name, only the last one stored is reachable by that name.
 */
using System;
using System.Collections;

namespace cyravik.SystemLink.ODBC
{
    public class ODBCFieldDictionary : DictionaryBase
    {
        Hashtable _externalNamesTable = new Hashtable();
        public ODBCField this[string internalName]
        {
            get
            {
                return (ODBCField) this.Dictionary[internalName];
            }
            set
            {
                this.Dictionary[internalName] = value;
                ODBCField objOdbcField = (ODBCField) value;
                this._externalNamesTable[objOdbcField.ExternalName] = value;
            }
        }

        public void Add(string internalName, ODBCField field)
        {
            this.Dictionary.Add(internalName, field);
            _externalNamesTable[field.ExternalName] = field;
        }
        public void Remove(string internalName)
        {
            ODBCField objOdbcField = this[internalName];
            this._externalNamesTable.Remove(objOdbcField.ExternalName);
            this.Dictionary.Remove(internalName);
        }

        public bool Contains(string internalName)
        {
            return this.Dictionary.Contains(internalName);
        }

        public ODBCField GetFieldByExternalName(string externalName)
        {
            return this._externalNamesTable[externalName] as ODBCField;
        }
    }
}
