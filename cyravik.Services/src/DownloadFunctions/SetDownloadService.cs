/*
 * Saves a download and its recipients for a logged-in session: request DTOs are mapped to data
 * entities, the business layer stores them together with a base services URL built from the
 * caller's referrer, and the stored result is mapped back into the response.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Download;
using cyravik.Services.Common;
using System;

namespace cyravik.Services.DownloadFunctions
{
    public class SetDownloadService : dvBaseSessionSecuredService
    {
        public object Post(SetDownload request)
        {
            // Keeps the referrer's scheme, host and port but replaces its path with the alias plus
            // /services and drops the query, giving the base URL passed to SetDownload.
            var callerUriBuilder = new UriBuilder(Request.UrlReferrer.AbsoluteUri); 
            callerUriBuilder.Path = $"{StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName}/services";
            callerUriBuilder.Query = null;

            SetDownloadResponse response = new SetDownloadResponse();
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                var dto = StaticObjects.AutoMapperInstance.Map<dtoDownloads, Data.Dal.Downloads>(request.Download);
                dto.DownloadRecipients = StaticObjects.AutoMapperInstance.Map<System.Collections.Generic.List<dtoDownloadrecipients>, System.Collections.Generic.IList<Data.Dal.Downloadrecipients>>(request.DownloadRecipients);

                var returnValue = _business.Downloads.SetDownload(dto, callerUriBuilder.ToString());

                response.DownloadRecipients = StaticObjects.AutoMapperInstance.Map<System.Collections.Generic.IList<Data.Dal.Downloadrecipients>, System.Collections.Generic.List<dtoDownloadrecipients>>(returnValue.DownloadRecipients);

                //ist der Adhoc-Download, so eine Url zurückliefern
                if (returnValue.Dltype == 2)
                {
                    // Indexes the first recipient of both lists, so this branch needs at least one
                    // returned recipient.
                    response.DownloadRecipients[0].Url = returnValue.DownloadRecipients[0].Url ;
                }

                response.Download = StaticObjects.AutoMapperInstance.Map<Data.Dal.Downloads, dtoDownloads>(returnValue);

            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
