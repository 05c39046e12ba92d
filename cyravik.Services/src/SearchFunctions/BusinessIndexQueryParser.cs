/*
 * Turns classic Lucene query syntax into queries over a business index by overriding the
 * QueryParser hooks for plain terms, wildcards, fuzzy terms, ranges and prefixes. Each hook looks
 * the user-facing field up in the field mapping and renames it with GetIndexFieldName.
 * GetFieldQuery and GetRangeQuery also read operators, TO ranges and date markers, and build int,
 * double or millisecond-based long NumericRangeQuery objects for fields typed N or B, C or D.
 * Terms without a field arrive with the empty default field and are spread over metadata, content
 * and notes. Text that cannot be read for its type falls back to the base parser under the mapped
 * field name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Lucene.Net.Analysis;
using Lucene.Net.Index;
using Lucene.Net.Queries;
using Lucene.Net.Search;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Util;
using log4net;

namespace cyravik.Services.SearchFunctions
{
  public class BusinessIndexQueryParser: QueryParser
  {
    /// <summary>
    /// The default field is the empty string, so unqualified terms reach GetFieldQuery and
    /// GetPrefixQuery with an empty field and take their multi-field branch. AND makes every term
    /// required, a phrase slop of 5 lets quoted words stand up to five positions apart, and leading
    /// wildcards are allowed.
    /// </summary>
    public BusinessIndexQueryParser(LuceneVersion matchVersion, Dictionary<string, (int, string)> fieldMapping, Analyzer analyzer)
    : base(matchVersion, "", analyzer)
    {
      _fieldMapping = fieldMapping;
      DefaultOperator = Operator.AND;
      PhraseSlop = 5;
      AllowLeadingWildcard = true;
    }

    /// <summary>
    /// Keys are the field names written in queries. The tuple holds the number that
    /// GetIndexFieldName turns into an index field name, and a type code: N and B are read as int,
    /// C as double and D as a date, and any other code leaves the term to the base parser.
    /// </summary>
    private readonly Dictionary<string, (int objtypeindex, string fieldType)> _fieldMapping;

    // Logger für Debugging
    private static readonly ILog _log = LogManager.GetLogger(typeof(BusinessIndexQueryParser));

    // Hilfsmethode zur Bestimmung des Index-Feldnamens
    private string GetIndexFieldName((int objtypeindex, string fieldType) mapping)
    {
      // Spezialfall 203 mit 'FLD-' Präfix
      switch (mapping.objtypeindex)
      {
        // The numbers -1 to -4 name fixed fields; any other value is appended to FLD, so 42 gives
        // FLD42 and -7 gives FLD-7.
        case -1: return "abspath";
        case -2: return "object";
        case -3: return "systemreference";
        case -4: return "parentobject";
        case -203: return "FLD-203";
        default: return "FLD" + mapping.objtypeindex.ToString();
      }
    }

    /// <summary>
    /// Called by the base parser for each plain or quoted term. An empty field builds a multi-field
    /// query, a mapped field is renamed and turned into a numeric or date range by its type, and an
    /// unmapped field goes to the base parser unchanged. Each type branch returns as soon as its
    /// value parses, so only text that fails to parse reaches the fallback at the end of the mapped
    /// block.
    /// </summary>
    protected override Query GetFieldQuery(string field, string queryText, bool quoted)
    {
      // Spezialfall: leerer Feldname -> alle Felder (genutzt bei Match der Gesamtheit metadata)
      if (string.IsNullOrWhiteSpace(field))
      {
        // A term shaped like ~~word~ becomes a fuzzy search. For ~~abc~ (length 6), Substring(2,
        // 3) keeps abc, which is lowercased because no analyzer runs on it, then OR-ed as a
        // FuzzyQuery over each default field.
        if (queryText.StartsWith("~~") && queryText.EndsWith("~"))
        {
          //special case fuzzy search
          //queryText could be like ~~krenuwi~
          string fuzzySearchString = queryText.Substring(2, queryText.Length - 3).ToLowerInvariant();
          BooleanQuery booleanQuery = new BooleanQuery();
          foreach (string defaultMultiField in DefaultMultiFields)
          {
            booleanQuery.Add(new FuzzyQuery(new Term(defaultMultiField, fuzzySearchString)), Occur.SHOULD);
          }

          return booleanQuery;
        }
        else
        {
          string queryString = BusinessIndexQuery.GetEscapedSearchString(queryText);
          //wildcard and infix searches are allowed
          //query          : dating
          //transformation : dating*
          Regex regex2 = new Regex(@"(\w)\s", RegexOptions.Compiled | RegexOptions.IgnoreCase);
          // Each word gets a trailing * so that it matches as a prefix. If the escaped text is
          // dating club, the first regex gives dating* club and the second gives dating* club*. A
          // word whose last character is not a letter, digit or underscore gets no *.
          queryString = regex2.Replace(queryString, "$1* ");
          regex2 = new Regex(@"(\w)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
          queryString = regex2.Replace(queryString, "$1*");

          // A separate MultiFieldQueryParser spreads the text over metadata, content and notes
          // with its own AND operator and a tighter phrase slop of 2. It uses this parser's
          // analyzer but none of this class's overrides.
          MultiFieldQueryParser parser = new MultiFieldQueryParser(BackgroundTasks.IndexWriterBackgroundTask.LuceneVersion, DefaultMultiFields, this.Analyzer);
          parser.DefaultOperator = Operator.AND;
          parser.PhraseSlop = 2;
          bool supportLeadingAndInfixWildcard = false;
          // Leading wildcards are turned on only when the first * is not the last character. For
          // dating*, the * sits at index 6 of a 7-character string, so they stay off; for dating*
          // club*, the first * is at 6 and the length is 13, so they are turned on.
          if (queryString.IndexOf("*") >= 0 && queryString.IndexOf("*") < queryString.Length - 1) supportLeadingAndInfixWildcard = true;
          if (supportLeadingAndInfixWildcard) parser.AllowLeadingWildcard = true;

          return parser.Parse(queryString);
        }
      }

      if (_fieldMapping.TryGetValue(field, out var mapping))
      {
        string indexField = GetIndexFieldName(mapping);
        string fieldType = mapping.fieldType;

        _log.Debug($"Processing field query for field '{field}' (mapped to '{indexField}'), queryText='{queryText}', fieldType='{fieldType}'");

        // Special legacy behavior: abspath="<n>" should behave as id equality.
        // Some clients/import tools still emit abspath for filters.
        if (mapping.objtypeindex == -1)
        {
          // Every run of digits in the text is read as an id. The set drops duplicates, and the
          // ids are OR-ed as exact int matches on the abspath field, so 12 7 12 gives two clauses,
          // 12 and 7. Digit runs too large for int are skipped, and text with no usable digits
          // goes on to the typed handling below.
          MatchCollection legacyArgs = Regex.Matches(queryText ?? string.Empty, @"\d+");
          if (legacyArgs != null && legacyArgs.Count > 0)
          {
            BooleanQuery legacyIdsQuery = new BooleanQuery();
            HashSet<int> legacySeen = new HashSet<int>();
            foreach (Match lm in legacyArgs)
            {
              if (int.TryParse(lm.Value, out int idValue) && legacySeen.Add(idValue))
              {
                legacyIdsQuery.Add(NumericRangeQuery.NewInt32Range(indexField, idValue, idValue, true, true), Occur.SHOULD);
              }
            }

            if (legacyIdsQuery.Clauses != null && legacyIdsQuery.Clauses.Count > 0)
            {
              _log.Debug($"Translated legacy abspath expression '{queryText}' to numeric OR over {legacyIdsQuery.Clauses.Count} id(s).");
              return legacyIdsQuery;
            }
          }
        }

        // numeric handling
        if (fieldType.Equals("N", StringComparison.OrdinalIgnoreCase) || fieldType.Equals("B", StringComparison.OrdinalIgnoreCase))
        {
          string numOperator = null;
          string numVal = queryText;

          // Two-character operators are tested before their one-character prefixes; otherwise >=10
          // would be read as > with the value =10, which fails to parse. Text without an operator
          // is kept whole, so 10 means equality.
          if (queryText.StartsWith(">="))
          {
            numOperator = ">="; numVal = queryText.Substring(2);
          }
          else if (queryText.StartsWith(">"))
          {
            numOperator = ">"; numVal = queryText.Substring(1);
          }
          else if (queryText.StartsWith("<="))
          {
            numOperator = "<="; numVal = queryText.Substring(2);
          }
          else if (queryText.StartsWith("<"))
          {
            numOperator = "<"; numVal = queryText.Substring(1);
          }

          // int.TryParse uses the current culture and rejects decimals, so 2.5 or an out-of-range
          // number skips the numeric query and reaches the base parser.
          if (int.TryParse(numVal, out int parsedInt))
          {
            if (numOperator != null)
            {
              switch (numOperator)
              {
                // For >5 the range runs from 5 exclusive to int.MaxValue inclusive. The < cases
                // mirror this down to int.MinValue.
                case ">":
                  return NumericRangeQuery.NewInt32Range(indexField, parsedInt, int.MaxValue, false, true);
                case ">=":
                  return NumericRangeQuery.NewInt32Range(indexField, parsedInt, int.MaxValue, true, true);
                case "<":
                  return NumericRangeQuery.NewInt32Range(indexField, int.MinValue, parsedInt, true, false);
                case "<=":
                  return NumericRangeQuery.NewInt32Range(indexField, int.MinValue, parsedInt, true, true);
              }
            }
            else
            {
              // A NumericRangeQuery whose two bounds are equal matches exactly that value, which
              // is how equality is expressed on a numeric field.
              return NumericRangeQuery.NewInt32Range(indexField, parsedInt, parsedInt, true, true);
            }
          }
        }
        else if (fieldType.Equals("C", StringComparison.OrdinalIgnoreCase))
        {
          // currency handling (similar encoding to numeric)
          string numOperator = null;
          // Uses the same operator reading as the N and B branch, but the value is parsed as a
          // double in the current culture and bounded by double.MinValue and double.MaxValue.
          string numVal = queryText;

          if (queryText.StartsWith(">="))
          {
            numOperator = ">="; numVal = queryText.Substring(2);
          }
          else if (queryText.StartsWith(">"))
          {
            numOperator = ">"; numVal = queryText.Substring(1);
          }
          else if (queryText.StartsWith("<="))
          {
            numOperator = "<="; numVal = queryText.Substring(2);
          }
          else if (queryText.StartsWith("<"))
          {
            numOperator = "<"; numVal = queryText.Substring(1);
          }

          // parse as double
          if (double.TryParse(numVal, out double parsedDoubleVal))
          {
            if (numOperator != null)
            {
              switch (numOperator)
              {
                case ">":
                  return NumericRangeQuery.NewDoubleRange(indexField, parsedDoubleVal, double.MaxValue, false, true);
                case ">=":
                  return NumericRangeQuery.NewDoubleRange(indexField, parsedDoubleVal, double.MaxValue, true, true);
                case "<":
                  return NumericRangeQuery.NewDoubleRange(indexField, double.MinValue, parsedDoubleVal, true, false);
                case "<=":
                  return NumericRangeQuery.NewDoubleRange(indexField, double.MinValue, parsedDoubleVal, true, true);
              }
            }
            else
            {
              return NumericRangeQuery.NewDoubleRange(indexField, parsedDoubleVal, parsedDoubleVal, true, true);
            }
          }
        }
        else if (fieldType.Equals("D", StringComparison.OrdinalIgnoreCase))
        {
          // Date handling
          string dateOperator = null;
          string dateVal = queryText;

          if (queryText.StartsWith(">="))
          {
            dateOperator = ">="; dateVal = queryText.Substring(2);
          }
          else if (queryText.StartsWith(">"))
          {
            dateOperator = ">"; dateVal = queryText.Substring(1);
          }
          else if (queryText.StartsWith("<="))
          {
            dateOperator = "<="; dateVal = queryText.Substring(2);
          }
          else if (queryText.StartsWith("<"))
          {
            dateOperator = "<"; dateVal = queryText.Substring(1);
          }

          // Strip trailing wildcard '*' introduced by GetEscapedSearchString (e.g. "today*" -> "today")
          dateVal = dateVal.TrimEnd('*', '?').Trim();

          DateTime parsedDateTime;
          bool hasTimeComponent;
          // today is taken as midnight of the current local day with no time, so equality covers
          // the whole day; now keeps the full current time, milliseconds included. Any other text
          // goes to TryParseSpecialOrFormattedDate, which leaves DateTime.MinValue when nothing
          // parses.
          if (dateVal.Equals("today", StringComparison.OrdinalIgnoreCase))
          {
            var now = DateTime.Now;
            parsedDateTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0); // Start of today
            hasTimeComponent = false;
          }
          else if (dateVal.Equals("now", StringComparison.OrdinalIgnoreCase))
          {
            parsedDateTime = DateTime.Now;
            hasTimeComponent = true;
          }
          else
          {
            bool isValid = TryParseSpecialOrFormattedDate(dateVal, out parsedDateTime, out hasTimeComponent);
          }

          // DateTime.MinValue marks a failed parse, so a date that cannot be read falls through to
          // the base parser at the end of the mapped block.
          if (parsedDateTime != DateTime.MinValue)
          {
            if (dateOperator != null)
            {
              switch (dateOperator)
              {
                case ">":
                  if (hasTimeComponent)
                  {
                    // Dates are compared as DateTime ticks divided by 10,000, which gives whole
                    // milliseconds counted from DateTime.MinValue. With a time, > leaves out the
                    // given instant itself.
                    long ticks = parsedDateTime.Ticks / TimeSpan.TicksPerMillisecond;
                    return NumericRangeQuery.NewInt64Range(indexField, ticks, long.MaxValue, false, true);
                  }
                  else
                  {
                    // For a date without a time, > starts at the next midnight inclusive, so >D
                    // skips every moment of day D and not only its first millisecond.
                    var nextDay = parsedDateTime.AddDays(1);
                    long nextTicks = nextDay.Ticks / TimeSpan.TicksPerMillisecond;
                    return NumericRangeQuery.NewInt64Range(indexField, nextTicks, long.MaxValue, true, true);
                  }
                case ">=":
                  // The lower bound is the parsed value, inclusive. For a date without a time that
                  // is its midnight, so the whole day is included.
                  long gtTicks = parsedDateTime.Ticks / TimeSpan.TicksPerMillisecond;
                  return NumericRangeQuery.NewInt64Range(indexField, gtTicks, long.MaxValue, true, true);
                case "<":
                  long ltTicks;
                  if (hasTimeComponent)
                  {
                    ltTicks = parsedDateTime.Ticks / TimeSpan.TicksPerMillisecond;
                    return NumericRangeQuery.NewInt64Range(indexField, long.MinValue, ltTicks, true, false);
                  }
                  else
                  {
                    // For a date without a time, < ends one second before that day's midnight,
                    // inclusive, so the day itself is left out.
                    var prevSecond = parsedDateTime.AddSeconds(-1);
                    long prevTicks = prevSecond.Ticks / TimeSpan.TicksPerMillisecond;
                    return NumericRangeQuery.NewInt64Range(indexField, long.MinValue, prevTicks, true, true);
                  }
                case "<=":
                  // The upper bound is the parsed value itself, which for a date without a time is
                  // its midnight.
                  long lteTicks = parsedDateTime.Ticks / TimeSpan.TicksPerMillisecond;
                  return NumericRangeQuery.NewInt64Range(indexField, long.MinValue, lteTicks, true, true);
              }
            }
            else
            {
              // Exact equality on a date
              if (!hasTimeComponent)
              {
                // if it's just a date, we want to match the entire day yyyyMMdd 00:00:00 to 23:59:59
                long startOfDayTicks = parsedDateTime.Date.Ticks / TimeSpan.TicksPerMillisecond;
                long endOfDayTicks = parsedDateTime.Date.AddHours(23).AddMinutes(59).AddSeconds(59).Ticks / TimeSpan.TicksPerMillisecond;
                return NumericRangeQuery.NewInt64Range(indexField, startOfDayTicks, endOfDayTicks, true, true);
              }
              else
              {
                // With a time, the range holds one point, so only that exact millisecond matches.
                long exactTicks = parsedDateTime.Ticks / TimeSpan.TicksPerMillisecond;
                return NumericRangeQuery.NewInt64Range(indexField, exactTicks, exactTicks, true, true);
              }
            }
          }
        }

        // Reached when the type is not N, B, C or D, or when the value did not parse. The base
        // parser then analyzes the text against the renamed index field.
        _log.Debug($"Falling back to base.GetFieldQuery for field '{indexField}' with queryText='{queryText}'");
        return base.GetFieldQuery(indexField, queryText, quoted);
      }

      _log.Debug($"No mapping found for field '{field}', using base implementation.");
      // Fields absent from the mapping keep their own name.
      return base.GetFieldQuery(field, queryText, quoted);
    }

    /// <summary>
    /// Called by the base parser for terms that contain * or ?. Mapped fields are renamed, and
    /// abspath wildcards are turned into id matches just as in GetFieldQuery. Terms made only of *,
    /// ? and spaces give null in place of a query.
    /// </summary>
    protected override Query GetWildcardQuery(string field, string termStr)
    {
      if (_fieldMapping.TryGetValue(field, out (int objtypeindex, string fieldType) mapping2))
      {
        string indexField = GetIndexFieldName(mapping2);

        // Legacy compatibility for old abspath filters that now target the numeric object id field.
        if (mapping2.objtypeindex == -1)
        {
          MatchCollection legacyArgs = Regex.Matches(termStr ?? string.Empty, @"\d+");
          if (legacyArgs != null && legacyArgs.Count > 0)
          {
            BooleanQuery legacyWildcardIds = new BooleanQuery();
            HashSet<int> legacySeen = new HashSet<int>();
            foreach (Match lm in legacyArgs)
            {
              if (int.TryParse(lm.Value, out int idValue) && legacySeen.Add(idValue))
              {
                legacyWildcardIds.Add(NumericRangeQuery.NewInt32Range(indexField, idValue, idValue, true, true), Occur.SHOULD);
              }
            }

            if (legacyWildcardIds.Clauses != null && legacyWildcardIds.Clauses.Count > 0)
            {
              _log.Debug($"Translated legacy abspath wildcard '{termStr}' to numeric OR over {legacyWildcardIds.Clauses.Count} id(s).");
              return legacyWildcardIds;
            }
          }
        }

        // Reject wildcard-only terms to avoid expensive/noisy scans in server logs.
        // Examples: '*', '*.*', '?*'
        string wildcardBody = (termStr ?? string.Empty).Trim(new[] { '*', '?', ' ' });
        // Trim strips *, ? and spaces from both ends, so * or ?* leaves an empty body and is
        // rejected, while a* keeps a and goes on.
        if (wildcardBody.Length == 0)
        {
          _log.Warn($"Rejected wildcard-only query for field '{field}'. termStr='{termStr}'");
          return null;
        }

        return base.GetWildcardQuery(indexField, termStr);
      }

      // Fields absent from the mapping go to the base parser under their own name.
      return base.GetWildcardQuery(field, termStr);
    }

    // FuzzyQuery support: route fuzzy terms to the mapped concrete index field (FLD-XXX, FLD-203, etc.)
    protected override Query GetFuzzyQuery(string field, string termStr, float minSimilarity)
    {
      string indexField = field;
      if (_fieldMapping.TryGetValue(field, out var mapping))
      {
        indexField = GetIndexFieldName(mapping);
      }

      // The term is built straight into a FuzzyQuery with no analyzer, so it is lowercased here; a
      // null term becomes the empty string.
      string term = termStr != null ? termStr.ToLowerInvariant() : string.Empty;
      _log.Debug($"Creating FuzzyQuery for field '{field}' mapped to '{indexField}' with term '{term}'");
      return new FuzzyQuery(new Term(indexField, term));
    }

    /// <summary>
    /// Handles bracketed TO ranges. Mapped fields are renamed, and when both ends parse for the
    /// field's type they become int, double or millisecond long ranges that keep the inclusive
    /// flags the parser passed. Anything else goes to the base parser under the mapped name.
    /// </summary>
    protected override Query GetRangeQuery(string field, string part1, string part2, bool startInclusive, bool endInclusive)
    {
      if (_fieldMapping.TryGetValue(field, out var mapping))
      {
        string indexField = GetIndexFieldName(mapping);
        string fieldType = mapping.fieldType;

        // Range-Queries (z.B. Num:1 TO 100) haben oft kein "*", daher greift GetWildcardQuery nicht.
        _log.Debug($"Processing range query for field '{field}' (mapped to '{indexField}'), part1='{part1}', part2='{part2}', fieldType='{fieldType}'");

        if (fieldType.Equals("N", StringComparison.OrdinalIgnoreCase) || fieldType.Equals("B", StringComparison.OrdinalIgnoreCase))
        {
          // Both ends must parse; a null or non-integer end fails int.TryParse and sends the whole
          // range to the base parser.
          if (int.TryParse(part1, out int p1) && int.TryParse(part2, out int p2))
          {
            return NumericRangeQuery.NewInt32Range(indexField, p1, p2, startInclusive, endInclusive);
          }
        }
        else if (fieldType.Equals("C", StringComparison.OrdinalIgnoreCase))
        {
          if (double.TryParse(part1, out double p1) && double.TryParse(part2, out double p2))
          {
            return NumericRangeQuery.NewDoubleRange(indexField, p1, p2, startInclusive, endInclusive);
          }
        }
        else if (fieldType.Equals("D", StringComparison.OrdinalIgnoreCase))
        {
          // Remove trailing wildcards / spaces from part values before parsing
          string p1Raw = (part1 ?? string.Empty).TrimEnd('*', '?').Trim();
          string p2Raw = (part2 ?? string.Empty).TrimEnd('*', '?').Trim();

          // Support special/formatted date markers (TODAY, NOW, yyyyMMdd, yyyyMMddHHmmss)
          DateTime p1, p2;
          bool p1HasTime = false, p2HasTime = false;
          // A null part counts as valid so that side stays open: its bound becomes null below, and
          // NewInt64Range treats a null bound as unbounded. Empty text left after trimming does
          // not parse, so only a true null opens a side.
          bool validP1_Special = TryParseSpecialOrFormattedDate(p1Raw, out p1, out p1HasTime) || part1 == null;
          bool validP2_Special = TryParseSpecialOrFormattedDate(p2Raw, out p2, out p2HasTime) || part2 == null;

          if (validP1_Special && validP2_Special)
          {
            // For a followed range where part2 has no time component, make it end at the end of day
            if (!p1HasTime) p1 = p1.Date;
            // A lower bound without a time starts at its midnight, and an upper bound without a
            // time ends at 23:59:59 of its day, so a range from day D1 to day D2 covers both whole
            // days.
            if (!p2HasTime) p2 = p2.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

            long? l1 = part1 == null ? (long?)null : p1.Ticks / TimeSpan.TicksPerMillisecond;
            long? l2 = part2 == null ? (long?)null : p2.Ticks / TimeSpan.TicksPerMillisecond;
            return NumericRangeQuery.NewInt64Range(indexField, l1, l2, startInclusive, endInclusive);
          }

          // Fallback to generic DateTime.TryParse
          validP1_Special = DateTime.TryParse(p1Raw, out p1);
          validP2_Special = DateTime.TryParse(p2Raw, out p2);

          if (validP1_Special && validP2_Special)
          {
            if (!p1Raw.Contains(":")) p1 = p1.Date;
            if (!p2Raw.Contains(":")) p2 = p2.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

            long l1 = p1.Ticks / TimeSpan.TicksPerMillisecond;
            long l2 = p2.Ticks / TimeSpan.TicksPerMillisecond;
            return NumericRangeQuery.NewInt64Range(indexField, l1, l2, startInclusive, endInclusive);
          }
        }

        _log.Debug($"Falling back to base.GetRangeQuery for field '{indexField}' with parts '{part1}' and '{part2}'");
        // Reached for other type codes or ends that did not parse; the base parser builds its own
        // range on the renamed field.
        return base.GetRangeQuery(indexField, part1, part2, startInclusive, endInclusive);
      }

      _log.Debug($"No mapping found for field '{field}' in range query, using base implementation.");
      return base.GetRangeQuery(field, part1, part2, startInclusive, endInclusive);
    }

    /// <summary>
    /// Called for terms such as abc*. The term is lowercased because PrefixQuery text is not
    /// analyzed. An empty field ORs the prefix over metadata, content and notes; otherwise the
    /// mapped name, or the field as given, is used.
    /// </summary>
    protected override Query GetPrefixQuery(string field, string termStr)
    {
      // Map field to indexed field name
      string indexField = field;
      if (_fieldMapping != null && _fieldMapping.TryGetValue(field, out var mapping))
      {
        indexField = GetIndexFieldName(mapping);
      }

      string term = termStr != null ? termStr.ToLowerInvariant() : string.Empty;
      if (string.IsNullOrWhiteSpace(field))
      {
        BooleanQuery prefixQuery = new BooleanQuery();
        foreach (string defaultMultiField in DefaultMultiFields)
        {
          prefixQuery.Add(new PrefixQuery(new Term(defaultMultiField, term)), Occur.SHOULD);
        }
        return prefixQuery;
      }
      return new PrefixQuery(new Term(indexField, term));
    }

    // Hilfsmethode: erkennt Spezial-Datumswerte und alternative Datumsformate
    private static bool TryParseSpecialOrFormattedDate(string input, out DateTime dt, out bool hasTime)
    {
      // Returns true with the parsed value, or false with DateTime.MinValue, which callers treat
      // as the failure marker. TODAY and NOW are matched without regard to case, and NOW is cut to
      // whole seconds. The explicit formats are tried with the invariant culture before a
      // current-culture DateTime.TryParse.
      hasTime = false;
      dt = DateTime.MinValue;
      if (string.IsNullOrWhiteSpace(input)) return false;

      var s = input.Trim().ToUpperInvariant();
      if (s == "TODAY")
      {
        dt = DateTime.Now.Date;
        hasTime = false;
        return true;
      }
      if (s == "NOW")
      {
        var now = DateTime.Now;
        dt = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        hasTime = true;
        return true;
      }

      // explicit formats: yyyymmddhhmmss, yyyymmdd, yyyy-mm-dd, dd.MM.yyyy, dd.MM.yyyy HH:mm:ss
      var formats = new[] { "yyyyMMddHHmmss", "yyyyMMdd", "yyyy-MM-dd", "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss" };
      if (DateTime.TryParseExact(input, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
      {
        // hasTime is set when the text has a colon or is 14 characters long, the length of the
        // yyyyMMddHHmmss form. The 8-character yyyyMMdd form and the dashed or dotted 10-character
        // forms count as date only.
        hasTime = input.Contains(":") || input.Length == 14;
        if (!hasTime && input.Length == 10 && input[4] == '-' && input[7] == '-')
        {
          hasTime = false;
        }
        return true;
      }

      if (DateTime.TryParse(input, out dt))
      {
        // Other forms accepted by the current culture count as having a time only when they
        // contain a colon.
        hasTime = input.Contains(":");
        return true;
      }

      return false;
    }

    /// <summary>
    /// Fields searched when a term has no field; the fuzzy, multi-field and prefix paths of the
    /// empty-field case all OR over them.
    /// </summary>
    new private static readonly string[] DefaultMultiFields = new[] { "metadata", "content", "notes" };
  }

}
