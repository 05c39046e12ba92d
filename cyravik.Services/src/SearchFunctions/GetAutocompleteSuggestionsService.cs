/*
 * Serves autocomplete suggestions for a search term: it calls the business layer's autocomplete
 * lookup inside a read-uncommitted unit of work and returns the resulting list in the response.
 */
using System;
using ServiceStack.Web;
using cyravik.Contract.Operations.Search;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;

namespace cyravik.Services.SearchFunctions
{
  public class GetAutocompleteSuggestionsService : dvBaseSessionSecuredService
  {
    public object Get(GetAutocompleteSuggestions request)
    {
      // GET runs through the POST handling, so both verbs return the same response.
      return Post(request);
    }

    public object Post(GetAutocompleteSuggestions request)
    {
      var response = new GetAutocompleteSuggestionsResponse();

      UnitOfWork.RunBusiness((_session, _business) =>
      {
        try
        {
          response.SuggestionList = _business.Autocomplete.GetAutocompleteSuggestions(request.SearchTerm);
        }
        catch (Exception ex)
        {
        }


      }, System.Data.IsolationLevel.ReadUncommitted);

      return response;
    }
  }
}
