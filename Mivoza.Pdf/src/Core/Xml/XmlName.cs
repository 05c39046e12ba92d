/*
 * Wraps a non-empty qualified XML name string and splits it at its first colon into a prefix and a
 * local part. It compares by the full string, so separate instances with the same text act as the
 * same dictionary key.
 */
namespace Mivoza.Pdf.Core.Xml
{
    internal class XmlName
    {
        private string value;

        internal XmlName(string value)
        {
            this.Value = value;
        }

        internal string Value
        {
            get { return this.value; }
            set
            {
                // Empty names are rejected too, with the same ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentNullException("Value");
                }
                this.value = value;
            }
        }

        internal string Prefix
        {
            get
            {
                string prefix = "";
                // Takes the text before the first colon: "svg:rect" gives "svg", and "rect" gives
                // "".
                int pi = value.IndexOf(":");
                if (pi != -1)
                    prefix = value.Substring(0, pi);

                return prefix;
            }
        }

        internal string LocalName
        {
            get
            {
                string localName = value;
                // Takes the text after the first colon: "xmlns:svg" gives "svg", and a name
                // without a colon is returned whole.
                int pi = value.IndexOf(":");
                if (pi != -1)
                    localName = value.Substring(pi + 1);

                return localName;
            }
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool result = false;

            XmlName xmlName = obj as XmlName;

            // Anything that is not an XmlName, including null, compares unequal; the string
            // comparison is ordinal and case-sensitive.
            if (xmlName != null)
                result = this.value.Equals(xmlName.Value);

            return result;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
