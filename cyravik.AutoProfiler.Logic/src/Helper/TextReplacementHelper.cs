using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace cyravik.AutoProfiler.Logic.Helper
{
    /// <summary>
    /// Hilfsklasse, welche das Ersetzen von Text übernimmt
    /// </summary>
    static class TextReplacementHelper
    {
        /// <summary>
        /// Enthält Text aus einer Seite
        /// </summary>
        private static string pageText;

        /// <summary>
        /// Statisches Dictionary 
        /// </summary>
        static Dictionary<string, string> dictValues;

        /// <summary>
        /// Ersetzt die Platzhalter im Ausdruck durch Werte aus dem Dictionary oder aus dem Seitentext.
        /// </summary>
        /// <param name="expression">Der Ausdruck, in dem der Platzhalter ersetzt werden soll</param>
        /// <param name="regexValue">Der Regex-String, mit dem gesucht wird</param>
        /// <param name="dictValues">Das Dictionary mit den Werten, die eingetragen werden sollen</param>
        /// <param name="alternativePageText">Falls die Werte für den Platzhalter nicht im Dictionary gefunden werden, kann hier
        /// ein Alternativ-Text angegeben werden. Mit dem Regex-String ist es der Entsprechung
        /// innerhalb des Textes zu finden und auszugeben</param>
        /// <param name="escapeForXml">Legt fest, ob die Ersetzung XML-escaped werden soll</param>
        /// <returns>Den ersetzten Text</returns>
        internal static string GetStringReplacementResult(string expression,
                                                          string regexValue,
                                                          Dictionary<string, string> dictValues,
                                                          string alternativePageText,
                                                          bool escapeForXml)
        {
            // The placeholder context lives in static fields because the MatchEvaluator delegates
            // take only the Match; concurrent calls would overwrite each other's values.
            TextReplacementHelper.dictValues = dictValues;
            TextReplacementHelper.pageText = alternativePageText;

            MatchEvaluator evaluator = null;
            if (escapeForXml)
            {
                evaluator = new MatchEvaluator(ContentXmlEvaluator);
            }
            else
            {
                evaluator = new MatchEvaluator(ContentEvaluator);
            }

            // The pattern's first capture group must hold the placeholder name; ContentEvaluator
            // reads Groups[1].
            string result = Regex.Replace(expression, regexValue, evaluator);
            return result;
        }

        /// <summary>
        /// Wertet den übergebenen Placeholder aus und gibt das Ergebnis XML-escaped zurück
        /// </summary>
        /// <param name="mPlaceholder">Der gefundene Platzhalter</param>
        /// <returns>Den XML-escapten Ersetzungswert</returns>
        static string ContentXmlEvaluator(Match mPlaceholder)
        {
            string value = ContentEvaluator(mPlaceholder);
            return clsHelper.XmlEncodeFieldValue(value);
        }

        /// <summary>
        /// Wertet den übergebenen Placeholder aus, sodass evtl. vorhandene Regulare Expressions im Placeholder mit dem Wert
        /// aus dem Dictionary oder dem PageText ersetzt werden
        /// </summary>
        /// <param name="mPlaceholder">Der gefundene Platzhalter</param>
        /// <returns>Den Ersetzungswert</returns>
        static string ContentEvaluator(Match mPlaceholder)
        {
            if (mPlaceholder.Success)
            {
                // A name of the form "KEY::pattern" splits into the key and a sub-pattern; "::" at
                // position 0 or at the very end is left as part of the key.
                string s = mPlaceholder.Groups[1].Value;

                string regExValue = null;
                int iRegexPos = s.IndexOf("::");
                if (iRegexPos > 0 && s.Length > iRegexPos + 2)
                {
                    regExValue = s.Substring(iRegexPos + 2);
                    s = s.Substring(0, iRegexPos);
                }

                // Lookup uses the upper-cased name, so dictionary keys must already be stored
                // upper-case for a match.
                if (dictValues != null && dictValues.ContainsKey(s.ToUpper()))
                {
                    string resValue = dictValues[s.ToUpper()] ?? string.Empty;

                    // Nur einen Wert aus dem Dictionary übernehmen (kommt vom FileSummary)
                    if (regExValue == null)
                    {
                        // Single quotes become spaces, likely so the value cannot close a quoted
                        // literal in a later expression; text taken from the page is returned
                        // unchanged.
                        return resValue.Replace("'", " ");
                    }
                    else
                    {
                        // Die Variable aus einen RegEx ausschneiden
                        string sResult = clsHelper.ProcessRegex(regExValue, resValue);
                        return sResult.Replace("'", " ");
                    }
                }
                else if (!String.IsNullOrEmpty(pageText))
                {
                    // Den Wert aus dem Text herausholen
                    string resValue = clsHelper.ProcessRegex(s, pageText);

                    // An empty regex result from the page text falls through to the not-found
                    // handling below.
                    if (resValue.Length > 0)
                    {
                        // Der Wert kam durch den Regex-String, deshalb rauslöschen
                        if (regExValue == null)
                            return resValue;
                        else
                        {
                            return clsHelper.ProcessRegex(regExValue, resValue);
                        }
                    }
                }
            }

            // Keinen Wert gefunden, falls es nicht zur eliminierung gekenntzeichnet ist
            if (mPlaceholder.Value.ToUpper() == "@@FILENAME@@" ||
                mPlaceholder.Value.ToUpper() == "@@FILEDELETE@@")
            {
                return mPlaceholder.Value;
            }

            // Keinen Wert gefunden
            return String.Empty;
        }
    }
}
