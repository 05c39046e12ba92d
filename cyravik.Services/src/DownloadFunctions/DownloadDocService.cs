using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Download;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using log4net;
using ServiceStack;
using System;
using System.Data;
using System.IO;

namespace cyravik.Services.DownloadFunctions
{
    [SetDownloadHeaders]
    public class DownloadDocService : dvBaseService
    {
        public object Get(DownloadDoc request)
        {
            return Post(request);
        }

        public object Post(DownloadDoc request)
        {
            object response;
            
            string ip = Request.RemoteIp;
            string agent = Request.UserAgent;
            
            bool redirect = false;
            string systemGuid = null;

            DownloadDocResponse result = null;

            try
            {
                UnitOfWorkHelpers.Run(UnitOfWork, _session =>
                {
                    bool downloadOnDvServer = false;
                    string retContentType = "";
                    string retFileName = "";
                    long retFileLength = 0;

                    bool _isDownloadAsAttachment;
                    dvExternalDownloadType downloadType;
                    
                    var sessionContext = new Usersessions { UiCulture = Culture.TwoLetterISOLanguageName };
                    var business = new BusinessDownloads(new BusinessContext(_session, sessionContext));

                    if (business.GetDownloadDocEntry(request.DownloadDocIdentifier, out downloadOnDvServer, out downloadType, out systemGuid) == true)
                    {
                        if (string.IsNullOrEmpty(request.DownloadDocToken) == false ||
                            downloadType == dvExternalDownloadType.UrlForDownloadOnCyravikServer)
                        {
                            if (downloadType == dvExternalDownloadType.UrlForDownloadOnCyravikServer ||
                                business.VerifyDownload(request.DownloadDocIdentifier, request.DownloadDocToken) == true)
                            {
                                Stream downloadStream = null;

                                Downloadoperations dlOperation = null;
                                downloadStream = business.DownloadDoc(request, ip, agent, out retFileLength, out retContentType, out retFileName, out _isDownloadAsAttachment, out dlOperation);

                                result = new DownloadDocResponse(downloadStream);
                                result.OnDownloadFinished += (object sender, DownloadFinishedEventArgs ev) =>
                                {
                                    UnitOfWorkHelpers.Run(UnitOfWork, _eventSession =>
                                    {
                                        var eventBusiness = new BusinessDownloads(new BusinessContext(_eventSession));
                                        
                                        if (ev.Success)
                                        {
                                            dlOperation.Downloadoperationstatus = (int)dvDownloadoperationstatus.FinishedSuccessfully;
                                        }
                                        else
                                        {
                                            dlOperation.Downloadoperationstatus = (int)dvDownloadoperationstatus.DownloadError;
                                        }

                                        _eventSession.Update(dlOperation);
                                    }, IsolationLevel.ReadUncommitted);
                                };

                                var responseHeader = new Documents.HttpResponseHeaderDetails
                                {
                                    ContentLength64 = retFileLength
                                    ,ContentType = retContentType
                                    ,FileName = retFileName
                                    ,DownloadAsAttachment = _isDownloadAsAttachment
                                };

                                base.Request.Items["HTTPRESPONSEHEADER_DETAILS"] = responseHeader;
                            }
                            else
                            {
                                //eigentlich kann dieser Fall nicht vorkommen, da der Identifier zufällig festgelegt wird und nur das zugehörige Dokument holt.
                                //wird dennoch für Handlerinterne Logikfehler ein entsprechender Fehler ausgelöst.
                                throw new AccessViolationException(string.Format("Document download {0} could not be verified.", request.DownloadDocIdentifier));
                            }
                        }
                        else
                        {
                            //route to login page
                            if (downloadOnDvServer == true)
                            { 
                                redirect = true;
                            }
                            else
                            {
                                throw new NotImplementedException("Dieser Fall ist noch nicht vorgesehen"); 
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid document download identifier");
                    }
                }, IsolationLevel.ReadUncommitted);
            }
            catch (Exception ex)
            {
                response = new HttpError(System.Net.HttpStatusCode.NotFound, ex.Message);
                return response;
            }

            if (redirect == true)
            {
#if RELEASE
                var debug = "web";
#else
                                var debug = "debug";
#endif

                var targetUrl = string.Format("/{0}/services/{1}/{2}?ObjectId=external-{3}", Common.StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName, debug, systemGuid, request.DownloadDocIdentifier);

                response = new HttpResult
                {
                    StatusCode = System.Net.HttpStatusCode.Found,
                    Headers = {
                        { HttpHeaders.Location, targetUrl },
                    }
                };
            }
            else
            {
                response = result;
            }

            return response;
        }
    }
}
