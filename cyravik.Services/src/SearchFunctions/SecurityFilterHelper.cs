/*
 * Builds the Lucene filter that limits search hits to what the session may see. In the user
 * context a document must carry at least one allowed acl term and none of the denied ones. In the
 * import context it must match one systemreference value, and any other context throws. A
 * non-empty object type list adds a required OR over exact objecttype values.
 */
using Lucene.Net.Queries;
using Lucene.Net.Search;
using log4net;
using System;
using System.Collections.Generic;
using Lucene.Net.Index;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Security;
using Objecttypes = cyravik.Data.Dal.Objecttypes;

namespace cyravik.Services.SearchFunctions
{
  internal class SecurityFilterHelper
  {
    private static readonly ILog _log = LogManager.GetLogger("cyravik.Server");

    Dictionary<int, Filter> _objecttypeFilterCache = new Dictionary<int, Filter>();

    Dictionary<string, Filter> _aclFilterCache = new Dictionary<string, Filter>();

    /// <summary>
    /// When set with a positive Systemreference, this overrides the session's system reference in
    /// the import context.
    /// </summary>
    private Constr _constr = null;

    internal SecurityFilterHelper()
    {
    }

    internal SecurityFilterHelper(Constr c)
    {
      _constr = c;
    }

    public Filter GetSecurityFilter(dvValidatedRequestContext context, IList<Data.Dal.Objecttypes> otList, List<RuleAccessRightElement> accessList, List<RuleAccessRightElement> denyList)
    {
      BooleanFilter booleanFilter = new BooleanFilter();

      if ((ExecutionContext)context.UserSession.CurrentExecutionContext == ExecutionContext.UserContext)
      {
        // Allowed terms (Logic: A OR B)
        List<Term> shouldTerms = new List<Term>();
        // MustNot Clauses (Logic: NOT (C OR D))
        List<Term> mustNotTerms = new List<Term>();

        if (accessList != null && accessList.Count > 0)
        {
          foreach (var item in accessList)
          {
            shouldTerms.Add(new Term("acl", $"r{item.Constr.Constrid}"));
          }
        }

        if (denyList != null && denyList.Count > 0)
        {
          foreach (var item in denyList)
          {
            mustNotTerms.Add(new Term("acl", $"r{item.Constr.Constrid}"));
          }
        }

        // Now, add the user/group IDs to both shouldTerms and mustNotTerms,
        // as all lists represent the same user or their member groups.
        foreach (var id in context.UserSession.AllUserAndGroupIds)
        {
          // For ids 5 and 9 this adds acl:u5 and acl:u9 to the allowed terms and acl:d5 and acl:d9
          // to the denied ones. Access and deny entries add r followed by their Constrid, such as
          // acl:r3.
          shouldTerms.Add(new Term("acl", $"u{id}"));
          mustNotTerms.Add(new Term("acl", $"d{id}"));
        }

        TermsFilter shouldTermsFilter = new TermsFilter(shouldTerms);
        TermsFilter mustNotTermsFilter = new TermsFilter(mustNotTerms);

        // MUST on the allowed TermsFilter means any one listed term is enough. MUST_NOT on the
        // denied one drops a document that carries any of those terms, so a d term outweighs a
        // matching u or r term.
        booleanFilter.Add(new FilterClause(shouldTermsFilter, Occur.MUST));
        booleanFilter.Add(new FilterClause(mustNotTermsFilter, Occur.MUST_NOT));
      }
      else if ((ExecutionContext)context.UserSession.CurrentExecutionContext == ExecutionContext.DvImportContext)
      {
        int systemReference = _constr != null && _constr.Systemreference > 0 ? _constr.Systemreference : context.UserSession.Systemreference;
        // In the import context, only documents whose numeric systemreference equals the chosen
        // value pass.
        Filter systemUserAndGroupFilter = NumericRangeFilter.NewInt32Range("systemreference", systemReference, systemReference, true, true);
        booleanFilter.Add(new FilterClause(systemUserAndGroupFilter, Occur.MUST));
      }
      else
      {
        // Execution context could not be determined — deny all results as a security fallback.
        _log.Error("GetSecurityFilter - Unexpected or missing ExecutionContext. Denying all search results as a security precaution.");
        throw new System.UnauthorizedAccessException("Search denied: invalid ExecutionContext.");
      }

      if (otList != null && otList.Count > 0)
      {
        BooleanFilter otFilter = new BooleanFilter();
        foreach (var ot in otList)
        {
          int objTypeIndex = ot.Objecttypeid;
          Filter filter = NumericRangeFilter.NewInt32Range("objecttype", objTypeIndex, objTypeIndex, true, true);
          // Each object type is a SHOULD clause, so the nested filter accepts any listed type;
          // adding that filter as MUST makes the match required on top of the security clauses.
          otFilter.Add(new FilterClause(filter, Occur.SHOULD));
        }
        booleanFilter.Add(new FilterClause(otFilter, Occur.MUST));
      }

     return booleanFilter;

    }
  }
}
