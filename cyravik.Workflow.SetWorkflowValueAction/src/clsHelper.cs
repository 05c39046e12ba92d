using System;


using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace cyravik.Workflow.SetWorkflowValueAction {
    /// <summary>
    /// Some helper features to be used by the SetWorkflowValueAction
    /// </summary>
	internal class clsHelper {

        /// <summary>
        /// returns an encoded string from an input string so that it can be stored in an XML-file
        /// in the content of an xml-element
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        public static String XmlEncodeFieldValue(String inputString) {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))
            {   XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);
                xmlTextWriter.WriteString(inputString);
                // Closing the XML writer flushes its buffered text into the StringBuilder, so it
                // must run before the builder is read.
                xmlTextWriter.Close();
                stringWriter.Close();}

            // Trim drops leading and trailing whitespace of the field value itself, not only
            // writer padding.
            String result = stringBuilder.ToString().Trim();

            // also quote double quotes
            result = result.Replace("\"", "&quot;");
            return result;
        }

        /// <summary>
        /// processes a regular expression against an input value.
        /// If the regular expression did not contain any groups, the entired matched value
        /// will be returned
        /// </summary>
        /// <param name="regex"></param>
        /// <param name="inputValue"></param>
        /// <returns></returns>
        public static String ProcessRegex(string regex, String inputValue) {
            // Whitespace and # comments in the pattern are ignored, so a literal space must be
            // escaped; matching ignores case and culture.
            Regex rgx = new Regex(regex, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant );
            return ProcessRegex(rgx, inputValue);
        }

        /// <summary>
        /// Processes a regex in a similar way to ProcessRegex(string regex, String inputValue)
        /// </summary>
        /// <param name="regex"></param>
        /// <param name="inputValue"></param>
        /// <returns></returns>
        public static String ProcessRegex(Regex regex, String inputValue) {
            Match m = regex.Match(inputValue);
            if (m.Success) {
                // Only the first capturing group is used when groups exist; the result is XML
                // encoded, and a failed match yields an empty string.
                return XmlEncodeFieldValue(m.Groups.Count > 1 ? m.Groups[1].Value : m.Value);
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the internal action analyzer regex string.
        /// </summary>
        /// <value>The internal action analyzer regex string.</value>
        public static string InternalActionAnalyzerRegexString {
            get {
                // Captures the shortest text between two ## markers; the lookahead stops a capture
                // from beginning with ##, a double quote or the end of input.
                return "##((?!##|$|\").*?)##";
            }
        }
    }
}
