/*
 * Runs a full-text search against the shared Lucene index and turns the hits into object DTOs
 * carrying per-object access rights. RunFulltextQuery builds its query in one of two ways: from
 * raw Lucene syntax, using the alias map from BuildFieldDictionary, or from a simple search string
 * escaped by GetEscapedSearchString and given wildcards. It then adds optional parent or path
 * filters, a sort and a security filter. Collection runs under a static lock with a time limit,
 * and only the requested page of object ids is read from the stored documents. Those ids are
 * loaded from the database in batches and, in a user context, their rights are merged from ACL
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Util;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Security;
using NHibernate;
using NHibernate.Criterion;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Queries;

namespace cyravik.Services.SearchFunctions
{
    internal class BusinessIndexQuery : BusinessBase
    {
        /// <summary>
        /// Alias map from BuildFieldDictionary, rebuilt on every raw-syntax query just before it is
        /// handed to the query parser.
        /// </summary>
        private Dictionary<string, (int, string)> _fldMapping = null;

        internal BusinessIndexQuery(BusinessContext context)
            : base(context)
        {

        }

        /// <summary>
        /// Returns the requested page of matching objects and sets totalItemCount to the index hit
        /// count. That count can exceed the number returned when indexed objects no longer load
        /// from the database. Any failure inside the try is logged and rethrown as
        /// InvalidDataFormatException with a localized message, while a missing searcher yields
        /// null with a count of zero.
        /// </summary>
        internal IList<dtoObjectsBase> RunFulltextQuery(Constr search, IList<Objecttypes> objTs, List<dvSort> sortCondition, int pageSize, int pageNumber, out int totalItemCount)
        {
            if (IndexWriterBackgroundTask.IndexSearcherInstance == null)
            {
                aku.Error("Cannot perform index search. Searcher instance is not available");
                totalItemCount = 0;
                return null;
            }

            // Zero means no folder filter; TryParse also leaves zero on bad input, so an
            // unparsable value simply drops the filter.
            int folderFilterAbspath = 0;
            int folderFilterParent = 0;
            Query realFulltextQuery = null;

            try
            {
                if (!string.IsNullOrEmpty(search.Constraintname))
                {
                    // A leading "~~" forces raw Lucene syntax, e.g. "~~title:report" becomes
                    // "title:report" with type I; this changes the caller's search object.
                    if (search.Constraintname.StartsWith("~~"))
                    {
                        search.Constraintname = search.Constraintname.Substring(2);
                        search.Constrainttype = "I";
                    }

                    if (search.Constrainttype.Equals("I", StringComparison.CurrentCultureIgnoreCase))
                    {
                        //directly use lucene parser
                        _fldMapping = BuildFieldDictionary();
                        // The parser receives the alias map, so it gets the standard field
                        // aliases, the objecttype.field keys and the FLD keys.
                        var luceneParser = new BusinessIndexQueryParser(IndexWriterBackgroundTask.LuceneVersion, _fldMapping, IndexWriterBackgroundTask.AnalyzerInstance);
                        realFulltextQuery = luceneParser.Parse(search.Constraintname);
                    }

                    else
                    {
                        var ftq = GetEscapedSearchString(search.Constraintname);

                        // Simple mode searches the three text fields together, requires every term
                        // (AND) and allows a slop of five inside quoted phrases.
                        MultiFieldQueryParser parser = new MultiFieldQueryParser(IndexWriterBackgroundTask.LuceneVersion, new[] { "metadata", "content", "notes" }, IndexWriterBackgroundTask.AnalyzerInstance);
                        parser.DefaultOperator = Operator.AND;
                        parser.PhraseSlop = 5;

                        // Leading wildcards are enabled only when a star appears before the last
                        // character, as in "*report" (index 0 < 6), while "report*" leaves them
                        // off. The check runs before stars are appended below.
                        bool requiresLeadingWildcard = false;
                        if (ftq.IndexOf("*") >= 0 && ftq.IndexOf("*") < ftq.Length - 1)
                            requiresLeadingWildcard = true;

                        if (requiresLeadingWildcard)
                            parser.AllowLeadingWildcard = true;

                        // Each word character followed by whitespace gets a star, and so does the
                        // final one, turning "annual report" into "annual* report*" so every term
                        // matches as a prefix.
                        var regEx = new System.Text.RegularExpressions.Regex(@"(\w)\s", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                        ftq = regEx.Replace(ftq, "$1* ");
                        regEx = new System.Text.RegularExpressions.Regex(@"(\w)$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                        ftq = regEx.Replace(ftq, "$1*");

                        realFulltextQuery = parser.Parse(ftq);
                    }
                }

                // Folder filters apply only when the search has exactly one item condition with
                // operator "="; a path value goes to the abspath field, a parent value to
                // parentobject.
                if (search.Constritems != null && search.Constritems.Count == 1)
                {
                    var itemCond = search.Constritems[0];
                    if ((itemCond.Field == (int)dvStandardField.ObjFullpath) && (itemCond.Operator == "="))
                    {
                        if (!int.TryParse(itemCond.Value, out folderFilterAbspath))
                        {
                            aku.Warn("Illegal sub item search condition detected.");
                        }
                    }
                }

                if (search.Constritems != null && search.Constritems.Count == 1)
                {
                    var itemCond = search.Constritems[0];
                    if ((itemCond.Field == (int)dvStandardField.Object_Parentobject) && (itemCond.Operator == "="))
                    {
                        if (!int.TryParse(itemCond.Value, out folderFilterParent))
                        {
                            aku.Warn("Illegal parent object search condition detected.");
                        }
                    }
                }

                var requiredRights = new AccessRights((int)cyravik.Contract.Common.AccessPermission.ShowObjectEntry);
                var objTypeIds = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, int[]>(objTs);
                var securityRules = new List<RuleAccessRightElement>();
                var deniedSecurityRules = new List<RuleAccessRightElement>();

                Dictionary<RuleBasedSecurity.RuleAndObjecttypeIdentifier, RuleAccessRightElement> ruleDic = null;
                List<int> ruleIds = null;
                Dictionary<RuleBasedSecurity.RuleAndObjecttypeIdentifier, RuleAccessRightElement> allRuleDict = null;
                List<int> allRuleIds = null;

                // Only user contexts gather rules. Granting rules for ShowObjectEntry and deny
                // rules are passed to the security filter, and the full rule set is kept for
                // merging ACL rows after the search. Other contexts pass empty rule lists and
                // later receive full rights.
                if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext)
                {
                    ruleDic = Business.RuleBasedSecurity.GetAccessRuleDictForQueryTypesAndRequiredRights(objTypeIds, requiredRights);
                    ruleIds = ruleDic.Keys.Select(x => x.Constrid).Distinct().ToList();
                    securityRules = ruleDic.Values.ToList();

                    allRuleDict = Business.RuleBasedSecurity.GetAccessRuleDictForQueryTypes(objTypeIds);
                    allRuleIds = allRuleDict.Keys.Select(x => x.Constrid).Distinct().ToList();
                    deniedSecurityRules = Business.RuleBasedSecurity.GetDenyRuleDictForQueryTypes(objTypeIds).Values.ToList();
                }

                //prepare result mapping
                var retList = new List<dtoObjectsBase>();
                var allIndexMatches = new List<int>();
                // Static lock, so searches through the shared searcher run one at a time across
                // all instances; database loading happens after it is released.
                lock (_searcherLockObject)
                {
                    //Prepare final query
                    Query folderFilterQueryAbsPath = null;
                    if (folderFilterParent > 0)
                    {
                        // Exact-match numeric range, e.g. parent 17 gives the range [17,17] on
                        // parentobject.
                        folderFilterQueryAbsPath = NumericRangeQuery.NewInt32Range("parentobject", folderFilterParent, folderFilterParent, true, true);
                    }

                    Query folderFilterQueryObjectId = null;
                    if (folderFilterAbspath > 0)
                    {
                        folderFilterQueryObjectId = NumericRangeQuery.NewInt32Range("abspath", folderFilterAbspath, folderFilterAbspath, true, true);
                    }

                    //Prepare Sort Filter
                    Sort sortFilter = null;
                    // Sort fields are named FLD plus the standard field number and are typed by
                    // its data type letter. T fields are left out and unknown letters sort as
                    // strings. Example: descending by field 12 of type N gives SortField("FLD12",
                    // INT32, reverse true).
                    if ((sortCondition != null) && (sortCondition.Count > 0))
                    {
                        var sortFields = new List<SortField>();
                        foreach (var sortField in sortCondition)
                        {
                            string standardFieldSortType = StandardFieldsHelper.GetDataTypeForStandardField((int)sortField.SortProperty);

                            SortFieldType sortType;
                            switch (standardFieldSortType)
                            {
                                case "D":
                                    sortType = SortFieldType.INT64; //all dates as numerics
                                    break;

                                case "B":
                                case "N":
                                    sortType = SortFieldType.INT32;
                                    break;

                                case "C":
                                    sortType = SortFieldType.DOUBLE;
                                    break;

                                case "T":
                                    continue;

                                default:
                                    sortType = SortFieldType.STRING;
                                    break;
                            }

                            var sortFld = new SortField($"FLD{(int)sortField.SortProperty}", sortType, sortField.SortOrder == dvSortOrder.Desc);
                            sortFields.Add(sortFld);
                        }

                        sortFilter = new Sort(sortFields.ToArray());
                    }

                    //Prepare query objects
                    BooleanQuery luceneQuery = new BooleanQuery();
                    if (realFulltextQuery != null)
                    {
                        luceneQuery.Add(realFulltextQuery, Occur.MUST);
                    }
                    if (folderFilterQueryAbsPath != null) luceneQuery.Add(folderFilterQueryAbsPath, Occur.MUST);
                    if (folderFilterQueryObjectId != null) luceneQuery.Add(folderFilterQueryObjectId, Occur.MUST);

                    TopDocs topDocs = null;

                    //Prepare security filtering based on query by example parameters (findname etc.)
                    var filterHelper = new SecurityFilterHelper(search);
                    Filter securityFilter = filterHelper.GetSecurityFilter(ValidatedRequestContext, objTs, securityRules, deniedSecurityRules);

                    // Collectors keep every hit up to the end of the requested page and earlier
                    // hits are skipped in memory: pageSize 20 with pageNumber 2 collects 60 and
                    // reads hits 40 to 59.
                    var resultsToRetrieve = pageSize * (pageNumber + 1);

                    //Prepare time limiting collector
                    long maxExecutionSeconds = 10000;
                    ICollector dvcoll;
                    // Relevance-ranked collector without a sort, field-sorted collector with one.
                    if (sortFilter == null)
                    {
                        dvcoll = TopScoreDocCollector.Create(resultsToRetrieve, true);
                    }
                    else
                    {
                        dvcoll = TopFieldCollector.Create(sortFilter, resultsToRetrieve, false, false, false, false);
                    }

                    // Wraps the chosen collector so the search aborts with TimeExceededException,
                    // caught below, once the limit passes; SetBaseline starts the clock here.
                    var timeLimitCollector = new TimeLimitingCollector(dvcoll, TimeLimitingCollector.GlobalCounter, maxExecutionSeconds);
                    timeLimitCollector.SetBaseline();

                    //Run query
                    IndexWriterBackgroundTask.IndexSearcherInstance.Search(luceneQuery, securityFilter, timeLimitCollector);
                    // A field-sorted collector does not cast to TopDocsCollector<ScoreDoc>, so the
                    // null result falls through to the TopFieldCollector cast.
                    topDocs = (dvcoll as TopDocsCollector<ScoreDoc>)?.GetTopDocs() ?? ((TopFieldCollector)dvcoll).GetTopDocs();

                    //Build Query Result Bounds
                    totalItemCount = topDocs.TotalHits;

                    // Out-of-range pages fall back to the first page and the last page is trimmed.
                    // With 50 hits and pageSize 20, pageNumber 2 reads hits 40 to 49, while
                    // pageNumber 5 (offset 100) reads hits 0 to 19.
                    var startItemOffset = pageNumber * pageSize;
                    if (startItemOffset >= totalItemCount) startItemOffset = 0;
                    if (startItemOffset + pageSize > totalItemCount) pageSize = totalItemCount - startItemOffset;

                    for (int i = startItemOffset; i < startItemOffset + pageSize; i++)
                    {
                        var doc = IndexWriterBackgroundTask.IndexSearcherInstance.Doc(topDocs.ScoreDocs[i].Doc);
                        // Only the stored object id is read; a missing or non-numeric value parses
                        // to 0 and the hit is skipped.
                        int.TryParse(doc.Get("object"), out var objid);
                        if (objid > 0)
                            allIndexMatches.Add(objid);
                    }
                }

                var indexedResults = new Dictionary<int, dtoObjectsBase>();

                // Ids are loaded 500 at a time to bound each IN list. Objects whose delete flag
                // exceeds TO_BE_ARCHIVED are not returned, so a page can come back shorter than
                // pageSize.
                var sessionBatches = allIndexMatches.Chunk(500).ToList();
                foreach (var batch in sessionBatches)
                {
                    var subSearchCrit = Session.CreateCriteria<Objects>()
                        .Add(Restrictions.In("Objectid", batch.ToList()))
                        .Add(Restrictions.Le("Deleteflag", (int)cyravik.Services.Common.dvDeleteFlag.TO_BE_ARCHIVED));
                    IList<Objects> subSearchResult = subSearchCrit.List<Objects>();
                    var subSearchResultObjects = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(subSearchResult);

                    foreach (var retObj in subSearchResultObjects)
                    {
                        indexedResults[retObj.Objectid] = retObj;
                    }

                    if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext)
                    {
                        // ACL rows come from two queries: rows tied to any rule for the queried
                        // types, and rows granted directly to one of the session's user and group
                        // ids. Both lists are merged in a single pass below.
                        ICriteria secCrit = Session.CreateCriteria<Aclsecurity>()
                            .Add(Restrictions.In("Secrule", allRuleIds))
                            .Add(Restrictions.In("Secobject", batch.ToList()));
                        List<Aclsecurity> aclSecurityFound = secCrit.List<Aclsecurity>().ToList();

                        secCrit = Session.CreateCriteria<Aclsecurity>()
                            .Add(Restrictions.In("Secuser", ActiveUserSession.AllUserAndGroupIds))
                            .Add(Restrictions.In("Secobject", batch.ToList()));
                        List<Aclsecurity> aclSecurityFoundSecObj = secCrit.List<Aclsecurity>().ToList();

                        aclSecurityFound.AddRange(aclSecurityFoundSecObj);

                        // Rights are merged one row at a time into shared dictionary entries. Rows
                        // whose object was not loaded are skipped. A rule row assumes its rule
                        // exists in allRuleDict; otherwise the indexer throws.
                        foreach (var acl in aclSecurityFound)
                        {
                            var objId = acl.Secobject;
                            if (!indexedResults.ContainsKey(objId)) continue;
                            if (acl.Secrule > 0)
                            {
                                var ruleIdent = new RuleBasedSecurity.RuleAndObjecttypeIdentifier(acl.Secrule, indexedResults[objId].Objecttype);
                                var rule = allRuleDict[ruleIdent];
                                var existingAccessRights = indexedResults[objId].AccessRight;
                                if (existingAccessRights > 0)
                                {
                                    indexedResults[objId].AccessRight = (int)new AccessRights(rule.AccessRight).MergeWith(existingAccessRights).AccessRight;
                                }
                                else
                                {
                                    indexedResults[objId].AccessRight = rule.AccessRight;
                                }
                            }
                            else if (acl.Secuser > 0 && acl.Secright > 0)
                            {
                                var existingAccessRights = indexedResults[objId].AccessRight;
                                if (existingAccessRights > 0)
                                {
                                    indexedResults[objId].AccessRight = (int)new AccessRights(acl.Secright).MergeWith(existingAccessRights).AccessRight;
                                }
                                else
                                {
                                    indexedResults[objId].AccessRight = (int)new AccessRights(acl.Secright).AccessRight;
                                }
                            }
                        }

                        // Results are appended in batch order, which follows the index ranking,
                        // and ids that did not load are left out.
                        foreach (var indexedObj in batch)
                        {
                            if (indexedResults.ContainsKey(indexedObj)) retList.Add(indexedResults[indexedObj]);
                        }
                    }
                    else
                    {
                        // Outside a user context no ACLs are read; objects keep database result
                        // order and every collected result gets full rights.
                        retList.AddRange(subSearchResultObjects);
                        var fullAccessRights = (int)AccessRights.CreateFullAccessRights().AccessRight;
                        retList.ForEach(x => x.AccessRight = fullAccessRights);
                    }
                }

                return retList;
            }
            catch (Lucene.Net.QueryParsers.Classic.ParseException pex)
            {
                aku.Warn("Search query could not be parsed.", pex);
                totalItemCount = 0;
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, nameof(RunFulltextQuery), "SearchQueryParseError");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, message);
            }
            catch (Lucene.Net.Search.BooleanQuery.TooManyClausesException qcex)
            {
                aku.Warn("Search query exceeded maximum complexity.", qcex);
                totalItemCount = 0;
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, nameof(RunFulltextQuery), "SearchQueryTooComplex");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, message);
            }
            catch (Lucene.Net.Search.TimeLimitingCollector.TimeExceededException tcex)
            {
                aku.Warn("Search query exceeded time limit.", tcex);
                totalItemCount = 0;
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, nameof(RunFulltextQuery), "SearchQueryTimeExceeded");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, message);
            }
            catch (UnauthorizedAccessException uaex)
            {
                aku.Error("Search denied due to invalid ExecutionContext.", uaex);
                totalItemCount = 0;
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, nameof(RunFulltextQuery), "SearchDeniedInvalidExecutionContext");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, message);
            }
            catch (Exception ex)
            {
                aku.Error("Unexpected error during search execution.", ex);
                totalItemCount = 0;
                var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, nameof(RunFulltextQuery), "SearchQueryUnexpectedError");
                throw new InvalidDataFormatException(ActiveUserSession.Userloginname, message);
            }
        }

        /// <summary>
        /// Escapes slashes and colons so Lucene does not read them as regex or field syntax. It
        /// rewrites the words OR and NOT, in any case and between spaces, into || and !, and drops
        /// a negated bare star. Example: "a/b NOT draft" becomes "a\/b !draft". Null or empty input
        /// returns "*".
        /// </summary>
        internal static string GetEscapedSearchString(string searchString)
        {
            if (string.IsNullOrEmpty(searchString)) return "*";
            var tmpQry = searchString.Replace(@"/", @"\/").Replace(":", @"\:");
            tmpQry = System.Text.RegularExpressions.Regex.Replace(tmpQry, " OR ", " || ", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            tmpQry = System.Text.RegularExpressions.Regex.Replace(tmpQry, " NOT ", " !", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            tmpQry = tmpQry.Replace(" !*", "");
            return tmpQry;
        }

        /// <summary>
        /// Builds a case-insensitive map from every name a raw query may use for a field to its id
        /// and data type letter. Standard fields enter under their alias, and under their cleaned
        /// localized name when that text does not start with OBJ_. Then follow objecttype.field
        /// keys (first one wins), special negative ids and finally FLD keys.
        /// </summary>
        public Dictionary<string, (int, string)> BuildFieldDictionary()
        {
            var ret = new Dictionary<string, (int, string)>(StringComparer.CurrentCultureIgnoreCase);

            foreach (var objStdFld in (dvStandardField[])Enum.GetValues(typeof(dvStandardField)))
            {
                if (objStdFld == dvStandardField.ObjStartObjectField)
                {
                    continue; //skip
                }

                var fldAlias = StringEnum.GetStringValue(objStdFld);
                var fldType = StandardFieldsHelper.GetDataTypeForStandardField((int)objStdFld);

                ret[fldAlias] = ((int)objStdFld, fldType);

                // Example: an alias such as "obj.name" is looked up as prompt key "OBJ_NAME".
                string fixedFldPrompt = fldAlias.Replace("obj.", "obj_").ToUpper();
                string localizedFldName = LocalizedMessageHelper.GetFixedFieldPrompt(ActiveUserSession, fixedFldPrompt);

                if (!localizedFldName.StartsWith("OBJ_"))
                {
                    localizedFldName = CleanFieldPrompt(localizedFldName);
                    if (!string.IsNullOrEmpty(localizedFldName))
                    {
                        ret[localizedFldName] = ((int)objStdFld, fldType);
                    }
                }
            }

            //Add all document types and their fields
            var fullObjectTypeList = Business.ObjectTypes.GetObjectTypes().Where(x => !x.Typeidentifier.Equals("E")).ToList();
            IList<Objecttypedefinition> fullFieldList = null;
            var currentObjectType = "";
            var currentObjectTypeField = "";
            foreach (var objectType in fullObjectTypeList)
            {
                fullFieldList = Business.ObjecttypeDefinition.GetObjectTypeDefinitionForType(objectType.Objecttypeid, false);
                currentObjectType = CleanFieldPrompt(objectType.Name);
                if (!string.IsNullOrEmpty(currentObjectType))
                {
                    foreach (var field in fullFieldList)
                    {
                        var currentField = CleanFieldPrompt(field.Prompt);
                        if (string.IsNullOrEmpty(currentField))
                        {
                            aku.DebugFormat("The field prompt '{0}' for field '{1}' from objecttype '{2}' is not usable for index queries, because it is empty.", field.Prompt, field.Fieldname, objectType.Name);
                        }
                        else
                        {
                            currentObjectTypeField = $"{currentObjectType.ToLower()}.{currentField.ToLower()}";
                            if (!ret.ContainsKey(currentObjectTypeField))
                            {
                                ret[currentObjectTypeField] = (field.Objecttypedefinitionid, GetFieldTypeLetter(field.Fieldtype.Fieldtypeid));
                            }
                            else
                            {
                                aku.DebugFormat("The field prompt '{0}' for field '{1}' from objecttype '{2}' is not usable for index queries (Duplicate).", field.Prompt, field.Fieldname, objectType.Name);
                            }
                        }
                    }
                }
                else
                {
                    aku.WarnFormat("The objecttype '{0}' is not usable for index queries.", objectType.Name);
                }
            }

            //Add 'special' fields for convenience
            ret["abspath"] = (-1, "N");
            ret["obj.abspath"] = (-1, "N");
            ret["object"] = (-2, "N");
            ret["systemreference"] = (-3, "N");
            ret["parentobject"] = (-4, "N");
            ret["objecttypename"] = (-203, "S");
            ret["obj.objecttypename"] = (-203, "S");

            //ADD FIELDS BY ID DEFINITION TO DICTIONARY
            var fldNumericMapping = new Dictionary<string, (int, string)>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var kv in ret)
            {
                var numFldKey = "FLD" + kv.Value.Item1;
                if (!ret.ContainsKey(numFldKey) && !fldNumericMapping.ContainsKey(numFldKey))
                {
                    fldNumericMapping[numFldKey] = kv.Value;
                }
            }

            foreach (var objDefKv in fldNumericMapping)
            {
                ret[objDefKv.Key] = objDefKv.Value;
            }

            return ret;
        }

        /// <summary>
        /// Removes spaces, dots and the characters Lucene query syntax treats specially, so "Due
        /// Date (net)" becomes "DueDatenet". A prompt made only of such characters becomes empty,
        /// which the callers skip.
        /// </summary>
        private string CleanFieldPrompt(string fieldPrompt)
        {
            var troubleChars = " .+-&&||!(){}[]^\"~*?:\\";
            string strTmp = string.Copy(fieldPrompt);
            for (int i = 0; i < troubleChars.Length; i++)
            {
                strTmp = strTmp.Replace(troubleChars[i].ToString(), "");
            }

            return strTmp;
        }

        /// <summary>
        /// Maps field type ids 1 to 6 to the letters S, N, D, C, B and T that the sort switch
        /// understands; any other id becomes S.
        /// </summary>
        private static string GetFieldTypeLetter(int typeId)
        {
            switch (typeId)
            {
                case 1:
                    return "S";

                case 2:
                    return "N";

                case 3:
                    return "D";

                case 4:
                    return "C";

                case 5:
                    return "B";

                case 6:
                    return "T";

            }
            return "S";
        }

        /// <summary>
        /// Static, so every instance of this class shares the one lock.
        /// </summary>
        static object _searcherLockObject = new object();
    }
}
