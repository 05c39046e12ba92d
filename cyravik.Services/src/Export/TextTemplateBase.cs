using System;
using System.Globalization;
using System.Text;

namespace cyravik.Services.Export
{
    /// <summary>
    /// Base of the preprocessed text templates (HtmlPageHeader, HtmlTableHeader, HtmlTableRow):
    /// the text is collected in GenerationEnvironment, values are written with the template's culture.
    /// </summary>
    public class TextTemplateBase
    {
        private StringBuilder _generationEnvironment;
        private readonly ToStringInstanceHelper _toStringHelper = new ToStringInstanceHelper();

        protected StringBuilder GenerationEnvironment
        {
            // Created on first use. The setter lets a caller swap in another buffer.
            get { return _generationEnvironment ?? (_generationEnvironment = new StringBuilder()); }
            set { _generationEnvironment = value; }
        }

        public ToStringInstanceHelper ToStringHelper
        {
            get { return _toStringHelper; }
        }

        public void Write(string textToAppend)
        {
            // Null or empty text appends nothing, but WriteLine still adds the line break.
            if (!string.IsNullOrEmpty(textToAppend))
            {
                GenerationEnvironment.Append(textToAppend);
            }
        }

        public void WriteLine(string textToAppend)
        {
            Write(textToAppend);
            GenerationEnvironment.AppendLine();
        }

        public class ToStringInstanceHelper
        {
            /// <summary>
            /// Defaults to the invariant culture, so output does not depend on the server culture
            /// unless FormatProvider is set.
            /// </summary>
            private IFormatProvider _formatProvider = CultureInfo.InvariantCulture;

            public IFormatProvider FormatProvider
            {
                get { return _formatProvider; }
                // A null provider is ignored and the previous one is kept.
                set { if (value != null) _formatProvider = value; }
            }

            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                {
                    throw new ArgumentNullException(nameof(objectToConvert));
                }
                if (objectToConvert is IConvertible convertible)
                {
                    return convertible.ToString(_formatProvider);
                }
                // Otherwise a public ToString(IFormatProvider) is looked up by reflection, falling
                // back to plain ToString().
                var method = objectToConvert.GetType().GetMethod("ToString", new[] { typeof(IFormatProvider) });
                return method != null
                    ? (string)method.Invoke(objectToConvert, new object[] { _formatProvider })
                    : objectToConvert.ToString();
            }
        }
    }

    public class HtmlPageHeaderBase : TextTemplateBase
    {
    }

    public class HtmlTableHeaderBase : TextTemplateBase
    {
    }

    public class HtmlTableRowBase : TextTemplateBase
    {
    }
}
