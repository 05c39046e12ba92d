/*
 * Wraps DictionaryBase to map upper-case object type names to ODBCObjectType. The indexer returns
 * null for an unknown name instead of throwing. Add throws ArgumentException on a duplicate name,
 * as the underlying Hashtable does.
 */
using System;
using System.Collections;

namespace cyravik.SystemLink.ODBC
{
    public class ODBCObjectTypeDictionary : DictionaryBase
    {
        public ODBCObjectType this[string internalName]
        {
            get
            {
                return (ODBCObjectType) this.Dictionary[internalName];
            }
            set
            {
                this.Dictionary[internalName] = value;
            }
        }
        public void Add(string internalName, ODBCObjectType field)
        {
            this.Dictionary.Add(internalName, field);
        }
        public void Remove(string internalName)
        {
            this.Dictionary.Remove(internalName);
        }

        public bool Contains(string internalName)
        {
            return this.Dictionary.Contains(internalName);
        }
    }
}
