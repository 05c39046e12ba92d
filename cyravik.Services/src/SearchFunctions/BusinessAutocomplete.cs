using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using log4net;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;
using StringComparer = System.StringComparer;

namespace cyravik.Services.SearchFunctions
{
    internal class BusinessAutocomplete : BusinessBase
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(BusinessAutocomplete));
        private readonly BusinessContext _context;

        internal BusinessAutocomplete(BusinessContext context) : base(context)
        {
            _context = context;
        }

        private static readonly object _searcherLockObject = new object();

        internal List<string> GetAutocompleteSuggestions(string userEnteredString)
        {
            // A null searcher means the index is not open; returning null here keeps every later
            // search call away from a missing instance.
            if (IndexWriterBackgroundTask.IndexSearcherInstance == null)
            {
                _log.Warn("Autosuggest service: index searcher is closed, terminating!");
                return null;
            }
            //also intercept empty input to provide autosuggest objects in an empty search field after one focuses it
            if (string.IsNullOrWhiteSpace(userEnteredString)) return null;

            // NEW: Support field-name suggestions when the query uses the two-tilde notation (~~)
            // Example: "~~mandant" → suggests "~~Mandant:"
            // Field-name suggestions: user typed "~~" prefix.
            if (userEnteredString.StartsWith("~~", StringComparison.Ordinal))
            {
                // Input starting with two tildes goes only to field-aware suggestions and never
                // reaches the free-text path below.
                return GetFieldAwareSuggestions(userEnteredString); // This already handles field detection
            }

            //split user-entered string into its last part (whole string is also last part if there is
            //no whitespace) - we like to analyze this last part and perform generic replacements on it (wildcard, escape etc)
            string _EverythingBeforeLastPart = null;
            string _LastPartToBeAnalyzed = null;
            int _iLastWhiteSpace = userEnteredString.LastIndexOf(" ", StringComparison.Ordinal);
            // A space at position 0 is not treated as a split, so " abc" is analysed whole rather
            // than as head " " and last part "abc".
            if (_iLastWhiteSpace > 0)
            {
                _EverythingBeforeLastPart = userEnteredString.Substring(0, _iLastWhiteSpace + 1);
                _LastPartToBeAnalyzed = userEnteredString.Substring(_iLastWhiteSpace + 1);
            }
            else
            {
                _LastPartToBeAnalyzed = userEnteredString;
            }
            // The unescaped text is kept because the token match further down compares against
            // what the user typed, not against the escaped form.
            string _TypedLastPart = _LastPartToBeAnalyzed;
            _LastPartToBeAnalyzed = QueryParserBase.Escape(_LastPartToBeAnalyzed); //remove any control chars from user input

            //we do not support any autocomplete for any boolean expectors, so we ignore these queries
            if (_LastPartToBeAnalyzed.Length < 1 || _LastPartToBeAnalyzed.StartsWith("?", StringComparison.Ordinal)
                || _LastPartToBeAnalyzed.StartsWith("*", StringComparison.Ordinal))
                return null;

            //abort if user entered work delimiter after string, like: x AND_
            //it is not necessary to suggest further completions any longer
            if (userEnteredString.EndsWith(" ", StringComparison.Ordinal))
            {
                // A trailing space means the last word is finished, so there is nothing left to
                // complete.
                return null;
            }

            //append a wildcard in any case to get terms starting with given entry only
            if (!_LastPartToBeAnalyzed.EndsWith("*", StringComparison.Ordinal)) _LastPartToBeAnalyzed += "*";

            //modify query going to be used, to support appending occurences of whole preceding words that may spawn multiple words and hence are not in an instance of the exact search string
            string usedUserInputQuery = _LastPartToBeAnalyzed;
            if (!string.IsNullOrEmpty(_EverythingBeforeLastPart))
            {
                string fullUserEnteredQuery = QueryParserBase.Escape(userEnteredString);
                // With earlier words present, the query becomes "last* OR \"whole input*\"". For
                // example "annual rep" gives rep* OR "annual rep*", which also finds documents
                // where the whole phrase occurs.
                usedUserInputQuery = $"{_LastPartToBeAnalyzed} OR \"{fullUserEnteredQuery}*\"";
            }

            //set up security criterions
            List<Security.RuleAccessRightElement> _enabled = new List<Security.RuleAccessRightElement>();
            List<Security.RuleAccessRightElement> _disabled = new List<Security.RuleAccessRightElement>();
            // Entries with AccessRight above zero go to the enabled list; zero or negative ones go
            // to the disabled list used by the security filter.
            foreach (var _access in this.Business.RuleBasedSecurity.GetUserAccessCriterions())
            {
                if (_access.AccessRight > 0) _enabled.Add(_access);
                else _disabled.Add(_access);
            }

            //execute query we have built above against our lucene suggestion helper index
            List<string> _SuggestedCompletions = new List<string>();
            // One static lock makes all searches in this class run one at a time across every
            // instance.
            lock (_searcherLockObject)
            {
                BooleanQuery boostingQuery = new BooleanQuery
                {
                    Boost = 2.0f
                };
                var now = DateTime.Now;
                var todayStr = DateTools.DateToString(now, DateResolution.SECOND);
                var yesterdayStr = DateTools.DateToString(now.AddDays(-1), DateResolution.SECOND);
                var lastTwoWeeksStr = DateTools.DateToString(now.AddDays(-14), DateResolution.SECOND);
                // Priority: last 24h strongest
                AddRangeQuery(boostingQuery, "FLD-103", yesterdayStr, todayStr, 10.0f);
                AddRangeQuery(boostingQuery, "FLD-105", yesterdayStr, todayStr, 10.0f);
                // Secondary: last 2 weeks weaker (excluding the 24h window partially overlapping, acceptable)
                AddRangeQuery(boostingQuery, "FLD-103", lastTwoWeeksStr, todayStr, 3f);
                AddRangeQuery(boostingQuery, "FLD-105", lastTwoWeeksStr, todayStr, 3f);
                // Fallback: everything boosted slightly
                boostingQuery.Add(new MatchAllDocsQuery(), Occur.SHOULD);

                QueryParser parser = new QueryParser(IndexWriterBackgroundTask.LuceneVersion,
                    "metadata", IndexWriterBackgroundTask.AnalyzerInstance);
                Lucene.Net.Search.Query _luceneQuery;
                try
                {
                    // An unbalanced quote or similar bad syntax makes parsing fail, and that
                    // returns an empty list rather than null.
                    _luceneQuery = parser.Parse(usedUserInputQuery);
                }
                catch (ParseException)
                {
                    //no valid lucene query expected here (and hence no results can be found - return empty set)
                    return _SuggestedCompletions;
                }

                var finalQuery = new BooleanQuery();
                finalQuery.Add(_luceneQuery, Occur.MUST);
                finalQuery.Add(boostingQuery, Occur.MUST); // keep filtering semantics but boosted & ranked

                //apply security filter to result set
                //ignore sort (resulting from volume focus filter query) - just sort by score here
                SecurityFilterHelper filterHelper = new SecurityFilterHelper();
                Filter sf = filterHelper.GetSecurityFilter(this.ValidatedRequestContext, null, _enabled, _disabled);
                // A null field with SCORE sorts by relevance, best first.
                Sort sort = new Sort(new SortField(null, SortFieldType.SCORE, false));

                // Only the ten best documents are read, so at most ten sources feed the
                // suggestions.
                TopDocs topDocs = IndexWriterBackgroundTask.IndexSearcherInstance.Search(finalQuery, sf, 10, sort);

                var suffix = (_TypedLastPart ?? string.Empty).Trim().Trim('"');
                for (int i = 0; i < topDocs.ScoreDocs.Length; i++)
                {
                    //retrieve unique suggestions of (full) metadata field content from the top x search results
                    int docId = topDocs.ScoreDocs[i].Doc;
                    Document document = IndexWriterBackgroundTask.IndexSearcherInstance.Doc(docId);

                    // NEW: surface matching named-field values (FLD1..FLDN etc.) from returned documents (e.g. obj.category:...)
                    // Only fields beginning with FLD are considered; we keep any whose value starts with the entered query (case-insensitive)
                    foreach (IIndexableField field in document.Fields)
                    {
                        var fieldName = field.Name;
                        if (fieldName == null) continue;
                        if (!fieldName.StartsWith("FLD", StringComparison.OrdinalIgnoreCase)) continue; // exclude abspath/object/etc.
                        var val = field.GetStringValue();
                        if (string.IsNullOrEmpty(val)) continue;
                        // Field values are compared against the whole input, not only its last
                        // word, and the full value is suggested.
                        if (val.StartsWith(userEnteredString, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Use full field value as suggestion (decision agreed)
                            if (!ContainsIgnoreCase(_SuggestedCompletions, val))
                            {
                                _SuggestedCompletions.Add(val);
                                if (_SuggestedCompletions.Count >= 10) break;
                            }
                        }
                    }
                    // After each source the count is checked against 10, so the list never grows
                    // past ten entries.
                    if (_SuggestedCompletions.Count >= 10) break;

                    var meta = document.Get("metadata");
                    if (string.IsNullOrEmpty(meta)) continue;

                    if (!string.IsNullOrEmpty(suffix))
                    {
                        // Regex to tokenize: allow letters, digits, underscore, dot, hyphen, plus, @ (email-ish), colon (scheme/time?)
                        // We avoid splitting inside internal dots (file names) or '+' at start (phone)
                        var matches = Regex.Matches(meta, @"(?<![\p{L}\p{N}_])[\+\p{L}\p{N}][\p{L}\p{N}_\.\-\+@:]*", RegexOptions.CultureInvariant);
                        foreach (Match m in matches)
                        {
                            var token = m.Value;
                            if (token.StartsWith(suffix, StringComparison.CurrentCultureIgnoreCase))
                            {
                                // Build suggestion: head (text before last typed token in user input) + possibly newly matched token
                                var candidate = (_EverythingBeforeLastPart ?? string.Empty) + token;
                                // avoid duplicates & reduce case-variants: keep first variant only
                                bool dup = false;
                                foreach (var existing in _SuggestedCompletions)
                                {
                                    if (existing.Equals(candidate, StringComparison.CurrentCultureIgnoreCase)) { dup = true; break; }
                                }
                                if (!dup)
                                {
                                    _SuggestedCompletions.Add(candidate);
                                    if (_SuggestedCompletions.Count >= 10) break;
                                }
                            }
                        }
                    }
                    if (_SuggestedCompletions.Count >= 10) break;
                }
            }
            return _SuggestedCompletions;
        }

        /// <summary>
        /// New: Provides autosuggest suggestions of field names (with two-tilde notation) if user is typing the name of a
        /// metadata field. Explicitly results from dvMetadataMapping (Term: FLD104, Alias: Datum) and the corresponding
        /// index field names in our Lucene index (i.e. FLD104 for instance here).
        /// </summary>
        /// <param name="userEnteredString"></param>
        private List<string> GetFieldAwareSuggestions(string userEnteredString)
        {
            var results = new List<string>();
            // Build mapping fresh each time (could be cached if performance ever becomes an issue)
            var bizIndexQuery = new BusinessIndexQuery(_context);
            // The dictionary is rebuilt on every call. It maps an alias to its term number and
            // name.
            var mapping = bizIndexQuery.BuildFieldDictionary(); // alias -> (termInt, name)

            // Split last clause at boolean operator (so we only autosuggest for the final operand)
            SplitAtLastBooleanOperator(userEnteredString, out string _opHead, out string _last, out string _op);

            // If user typed two tildes at very start (no operator), treat remainder as candidate field/value typing
            bool _hasTilde = userEnteredString.StartsWith("~~", StringComparison.Ordinal); //does the user input contain metadata selection?
            // Only a leading "~~" with no boolean operator before it is stripped; "~~" inside a
            // later clause stays part of the text.
            if (_hasTilde && _opHead.Length == 0 && _last.StartsWith("~~", StringComparison.Ordinal))
            {
                _last = _last.Substring(2);
            }

            // Trailing boolean operator but nothing typed yet: suggest all fields
            if (_op != null && string.IsNullOrWhiteSpace(_last))
            {
                results.AddRange(BuildFieldNameSuggestionsForContext(_opHead, "", mapping, preferObjGroup: true));
                return Limit10(results);
            }

            // within final clause
            var colonIdx = _last.IndexOf(":");
            if (colonIdx < 0)
            {
                // Alias incomplete (no ':')
                var prefixField = _last.Trim();
                results.AddRange(BuildFieldNameSuggestionsForContext(_opHead, prefixField, mapping, preferObjGroup: prefixField.StartsWith("obj.", StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(prefixField)));
                return Limit10(results);
            }

            // Alias complete: produce value suggestions
            var alias = _last.Substring(0, colonIdx).Trim();
            var remainder = _last.Substring(colonIdx + 1).TrimStart();
            // An unknown alias gives similar alias names instead of values, since no index field
            // can be chosen.
            if (!mapping.TryGetValue(alias, out var mappingInfo))
            {
                // Unknown alias: no value suggestions but help by suggesting similar aliases
                results.AddRange(BuildFieldNameSuggestionsForContext(_opHead, alias, mapping, alias.StartsWith("obj.", StringComparison.OrdinalIgnoreCase)));
                return Limit10(results);
            }
            var indexField = GetIndexFieldName(mappingInfo);

            // Security filter (mirror main search)
            List<Security.RuleAccessRightElement> enabled = new List<Security.RuleAccessRightElement>();
            List<Security.RuleAccessRightElement> disabled = new List<Security.RuleAccessRightElement>();
            foreach (var ac in this.Business.RuleBasedSecurity.GetUserAccessCriterions())
            {
                if (ac.AccessRight > 0) enabled.Add(ac); else disabled.Add(ac);
            }
            var filterHelper = new SecurityFilterHelper();
            var sf = filterHelper.GetSecurityFilter(ValidatedRequestContext, null, enabled, disabled);

            // Boosting (reuse existing date logic) for better ranking
            var boostingQuery = new BooleanQuery { Boost = 2.0f };
            var now = DateTime.Now;
            var todayStr = DateTools.DateToString(now, DateResolution.SECOND);
            var lastTwoWeeksStr = DateTools.DateToString(now.AddDays(-14), DateResolution.SECOND);
            // In this path both date windows use the same weight of 2, unlike the 10 and 3 used in
            // free-text search.
            AddRangeQuery(boostingQuery, "FLD-103", lastTwoWeeksStr, todayStr, 2.0f);
            AddRangeQuery(boostingQuery, "FLD-105", lastTwoWeeksStr, todayStr, 2.0f);
            boostingQuery.Add(new Lucene.Net.Search.MatchAllDocsQuery(), Occur.SHOULD);

            // Parse value fragment (allow empty -> all values)
            Lucene.Net.Search.Query valueQuery;
            try
            {
                var cleanedFrag = QueryParserBase.Escape(remainder ?? string.Empty);
                // Escaping an empty fragment gives "*", which the parser may reject; the catch
                // below then matches everything.
                if (!cleanedFrag.EndsWith("*")) cleanedFrag += "*"; // we want prefix matches
                var qp = new QueryParser(IndexWriterBackgroundTask.LuceneVersion, indexField, IndexWriterBackgroundTask.AnalyzerInstance);
                valueQuery = qp.Parse(cleanedFrag);
            }
            catch
            {
                // If parse fails (empty string), fallback to match all
                valueQuery = new Lucene.Net.Search.MatchAllDocsQuery();
            }

            var finalQuery = new BooleanQuery();
            finalQuery.Add(valueQuery, Occur.MUST);
            finalQuery.Add(boostingQuery, Occur.MUST);

            var sort = new Sort(new SortField(null, SortFieldType.SCORE, false));
            // Twenty documents are fetched because the field value and the token pass both draw
            // from this one set.
            var top = IndexWriterBackgroundTask.IndexSearcherInstance.Search(finalQuery, sf, 20, sort);
            // Duplicate checks here ignore case under the current culture, so "Berlin" and
            // "berlin" count as one.
            var unique = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);

            // 1. Direct field matches first
            for (int i = 0; i < top.ScoreDocs.Length && results.Count < 10; i++)
            {
                int docId = top.ScoreDocs[i].Doc;
                var doc = IndexWriterBackgroundTask.IndexSearcherInstance.Doc(docId);
                var val = doc.Get(indexField);
                if (string.IsNullOrEmpty(val)) continue;
                // The value is taken from the resolved index field, such as FLD104, and not from
                // the alias the user typed.
                if (StartsWithIgnoreCase(val, remainder) && unique.Add(val))
                {
                    results.Add(ComposeFieldValueSuggestion(_hasTilde, _opHead, alias, val));
                    if (results.Count >= 10) break;
                }
            }

            // 2. Fallback token extraction from metadata text when still not enough results
            for (int i = 0; i < top.ScoreDocs.Length && results.Count < 10; i++)
            {
                int docId = top.ScoreDocs[i].Doc;
                var doc = IndexWriterBackgroundTask.IndexSearcherInstance.Doc(docId);
                var meta = doc.Get("metadata");
                if (string.IsNullOrEmpty(meta)) continue;
                var matches = Regex.Matches(meta, @"(?<![\p{L}\p{N}_])[\+\p{L}\p{N}][\p{L}\p{N}_\.\-\+@:]*", RegexOptions.CultureInvariant);
                foreach (Match m in matches)
                {
                    var token = m.Value;
                    if (!StartsWithIgnoreCase(token, remainder)) continue;
                    if (!unique.Add(token)) continue;
                    results.Add(ComposeFieldValueSuggestion(_hasTilde, _opHead, alias, token));
                    if (results.Count >= 10) break;
                }
            }
            return Limit10(results);
        }

        private static string ComposeFieldValueSuggestion(bool hasTilde, string head, string alias, string value)
        {
            var h = head;
            if (!string.IsNullOrEmpty(h) && !h.EndsWith(" ", StringComparison.Ordinal)) h += " ";
            // The tildes are added only when nothing comes before the clause, because they belong
            // only at the start of the query.
            var tilde = (string.IsNullOrEmpty(h) && hasTilde) ? "~~" : string.Empty;
            return h + tilde + alias + ": " + value;
        }

        private static bool StartsWithIgnoreCase(string s, string prefix)
        {
            // A null prefix counts as empty, so every non-null string matches.
            if (prefix == null) prefix = string.Empty;
            return s?.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase) ?? false;
        }

        private List<string> BuildFieldNameSuggestionsForContext(string head, string aliasPrefix, Dictionary<string, (int termInt, string indexName)> mapping, bool preferObjGroup)
        {
            var results = new List<string>();
            var headNorm = !string.IsNullOrEmpty(head) && !head.EndsWith(" ", StringComparison.Ordinal) ? head + " " : head;
            // Order: obj.* first if preferObjGroup then others alphabetical
            IEnumerable<string> ordered = mapping.Keys;
            if (preferObjGroup)
            {
                // Aliases beginning with "obj." come first, because true sorts above false in
                // descending order; the rest follow in ordinal order.
                ordered = mapping.Keys.OrderByDescending(k => k.StartsWith("obj.", StringComparison.OrdinalIgnoreCase)).ThenBy(k => k);
            }
            foreach (var alias in ordered)
            {
                if (string.IsNullOrWhiteSpace(aliasPrefix) || alias.StartsWith(aliasPrefix, StringComparison.CurrentCultureIgnoreCase))
                {
                    // The tildes are added only when head is empty, meaning the field is at the
                    // start of the query.
                    var suggestion = headNorm + (head.Length == 0 ? "~~" : string.Empty) + alias + ":";
                    if (!ContainsIgnoreCase(results, suggestion))
                    {
                        results.Add(suggestion);
                        if (results.Count >= 10) break;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// The split uses whichever operator occurs last. In "a AND b OR c" the head is "a AND b OR
        /// " and the last clause is "c".
        /// </summary>
        private static void SplitAtLastBooleanOperator(string input, out string head, out string lastClause, out string opToken)
        {
            head = string.Empty;
            lastClause = input;
            opToken = null;
            // Pattern includes spaces around tokens to respect search grammar style ( AND / OR / NOT )
            var tokens = new[] { " AND ", " OR ", " NOT " };
            int idx = -1; string chosen = null;
            foreach (var t in tokens)
            {
                int i = input.LastIndexOf(t, StringComparison.OrdinalIgnoreCase);
                if (i > idx) { idx = i; chosen = t; }
            }
            // Also treat '-' as NOT prefix operator if preceded by whitespace start or boolean space
            int dashIdx = input.LastIndexOf(" -", StringComparison.Ordinal);
            if (dashIdx > idx) { idx = dashIdx; chosen = " -"; }
            if (idx >= 0)
            {
                var after = idx + chosen.Length;
                head = input.Substring(0, after);
                lastClause = input.Substring(after);
                opToken = chosen.Trim();
            }
        }

        private static string GetIndexFieldName((int termInt, string indexName) mapping)
        {
            // Negative term numbers stand for fixed system fields; any other number becomes "FLD"
            // plus the number, for example -105 gives "FLD-105".
            switch (mapping.termInt)
            {
                case -1: return "abspath";
                case -2: return "object";
                case -3: return "systemreference";
                case -4: return "parentobject";
                case -203: return "FLD-203"; // direct mapping
                default: return "FLD" + mapping.termInt.ToString();
            }
        }

        /// <summary>
        /// Provides base suggestions for field *names* when the user starts typing after '~~'.
        /// Examples: 
        ///  "~~" -> all field names sorted
        ///  "~~ma" -> fields starting with 'ma' (case-insensitive)
        /// </summary>
        private List<string> GetFieldNameSuggestions(string userEnteredString)
        {
            // Remove the leading two tildes to get the user fragment typed so far
            string fragment = userEnteredString.Substring(2); // include potential leading space
            // A colon means the user is already typing a value, so no field names are offered.
            if (fragment.IndexOf(':') >= 0)
            {
                // User already in value context; we do not want field-name list
                return new List<string>();
            }
            string prefix = fragment.Trim(); // ignore surrounding whitespace when comparing
            var list = new List<string>();
            try
            {
                var bizIndexQuery = new BusinessIndexQuery(_context);
                var mapping = bizIndexQuery.BuildFieldDictionary(); // alias -> (Term/zahl, indexField)
                foreach (var aliasEntry in mapping.Keys.OrderBy(k => k))
                {
                    if (aliasEntry.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
                    {
                        var suggestion = "~~" + aliasEntry + ":";
                        if (!ContainsIgnoreCase(list, suggestion))
                        {
                            list.Add(suggestion);
                            if (list.Count >= 10) break; // limit early
                        }
                    }
                }
                // Also scan index fields to allow typing of direct FLDxxx names not in dictionary
                if (list.Count < 10 && IndexWriterBackgroundTask.IndexSearcherInstance != null)
                {
                    var reader = IndexWriterBackgroundTask.IndexSearcherInstance.IndexReader;
                    // Field names from all index segments are merged, so fields missing from the
                    // alias dictionary can still be suggested.
                    FieldInfos fis = MultiFields.GetMergedFieldInfos(reader);
                    foreach (var fi in fis)
                    {
                        var fieldName = fi.Name; // e.g. FLD101, FLD-102, OBJ-...
                        if (string.IsNullOrEmpty(fieldName)) continue;

                        // Restrict to our field namespace prefixes;
                        if (fieldName.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Accept FLD*, OBJ*, SYS* etc. (excluding internal like metadata, object, abspath handled elsewhere)
                            if ((fieldName.StartsWith("FLD", StringComparison.OrdinalIgnoreCase)
                                || fieldName.StartsWith("OBJ", StringComparison.OrdinalIgnoreCase)
                                || fieldName.StartsWith("SYS", StringComparison.OrdinalIgnoreCase)))
                            {
                                var suggestion = "~~" + fieldName + ":";
                                if (!ContainsIgnoreCase(list, suggestion))
                                {
                                    list.Add(suggestion);
                                    if (list.Count >= 10) break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and whatever was collected up to that point is still
                // returned.
                _log.Warn("Field-name suggestion failed: " + ex.Message);
            }
            return list;
        }

        private static bool ContainsIgnoreCase(List<string> list, string value)
        {
            foreach (var existing in list)
            {
                if (existing.Equals(value, StringComparison.CurrentCultureIgnoreCase)) return true;
            }
            return false;
        }

        private static List<string> Limit10(List<string> list)
        {
            // The list is copied only when it holds more than ten entries; otherwise the same
            // instance is returned.
            if (list.Count <= 10) return list;
            return list.Take(10).ToList();
        }

        // NEW: helper to add a range query safely
        private static void AddRangeQuery(BooleanQuery bq, string field, string from, string to, float boost)
        {
            try
            {
                // Both ends are inclusive and compared as strings. DateTools yields fixed-width
                // timestamps, so string order matches time order.
                var range = TermRangeQuery.NewStringRange(field, from, to, true, true);
                range.Boost = boost; // linear weighting for MUST optional clause stack up
                bq.Add(range, Occur.SHOULD);
            }
            catch { /* ignore malformed range issues */ }
        }
    }
}
