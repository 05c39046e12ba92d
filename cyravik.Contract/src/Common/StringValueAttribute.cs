/*
 * Carries one string, fixed in the constructor and exposed read-only through Value, for tagging
 * enum members.
 */
using System;

namespace cyravik.Contract.Common
{
    public class StringValueAttribute : Attribute
    {
        private string _value;

        public StringValueAttribute( string value )
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
