/*
 * Looks up the barcode value of each document's first page on the server and writes the match into
 * the page's values as PAT and DOK entries. The constructor opens one JSON service client that
 * carries the session cookie. BarcodeSearch then walks the shared page collection in order: first
 * pages that passed barcode scanning without errors are searched, and the following pages of the
 * same document take over that first page's error state. Pages with errors end up deselected,
 * progress is reported for every page, and the last failure is rethrown once the loop is done.
 */
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using cyravik.Client.ScanModule.Models;
using cyravik.Contract.Operations.Search;
using cyravik.Contract.Dto;
using cyravik.Client.ScanModule.Helpers;
using log4net;

namespace cyravik.Client.ScanModule.Workers
{
    public class BarcodeSearchWorker
    {
        private BackgroundWorker _bw = null;
        private int _pageCount = 0;
        private int _totalPages = 0;

        private int _errors = 0;
        private Exception _lastException = null;


        private ObservableCollection<SinglePage> _pageCollection = null;

        private string _serverurl = null;
        private dtoUsersessions _userSession = null;
        private dtoServiceextensionuploadroute _serviceExtensionUploadRoute = null;
        /// <summary>
        /// _client is created once per worker and reused for every search request of the run.
        /// </summary>
        private JsonServiceClient _client = null;

        public BarcodeSearchWorker(BackgroundWorker bw, ObservableCollection<SinglePage> pageCollection, string serverUrl, dtoUsersessions userSession, dtoServiceextensionuploadroute serviceExtensionUploadRoute)
        {
            _bw = bw;
            _pageCollection = pageCollection;
            _serverurl = serverUrl;
            _userSession = userSession;
            _client = new JsonServiceClient(_serverurl);
            // The session GUID goes out as the Sessionguid cookie on every request from this
            // client.
            _client.SetCookie("Sessionguid", _userSession.Sessionguid);
            _serviceExtensionUploadRoute = serviceExtensionUploadRoute;
        }

        public void BarcodeSearch()
        {
            _pageCount = 0;
            _totalPages = 0;

            // spTemp points at the first page of the document being walked. It is cleared at a
            // page flagged as its document's last page, so the pages after that one stop
            // inheriting its error state.
            SinglePage spTemp = null;

            for (int i = 0; i < _pageCollection.Count; i++)
            {
                if (_pageCollection[i].IsSelected)
                    _totalPages++;
            }

            for (int i = 0; i < _pageCollection.Count; i++)
            {

                SinglePage sp = _pageCollection[i];
                SinglePage spPrevious = null;
                if (i > 0)
                {
                    spPrevious = _pageCollection[i - 1];
                }

                // Only a validated, error-free first page of a document triggers a search; every
                // other page goes to the else branch below.
                if (sp.IsSelected && sp.PageIsValidated && sp.IsDocumentPage && sp.IsFirstDocumentPage && !sp.HasErrors)
                {
                    try
                    {
                        spTemp = sp;
                        // The barcode is the first page value whose name matches BarcodeFieldName,
                        // ignoring case. Without such a value nothing is searched and the page
                        // values stay as they are.
                        string barcode = sp.PageValues.FirstOrDefault(kvp => kvp.Name.EqualsIgnoreCase(_serviceExtensionUploadRoute.BarcodeFieldName))?.Value;

                        if (barcode != null)
                        {
                            // A single constraint compares the configured field with the barcode
                            // for equality, within the configured object type.
                            var dtoc = new dtoConstr
                            {
                                Constrainttype = "P",
                                Objecttype = _serviceExtensionUploadRoute.BarcodeObjecttype,
                                Constritems = new List<dtoConstritems>() { 
                                new dtoConstritems()
                                {
                                    Position = 0,
                                    Andor = 1,
                                    Field = _serviceExtensionUploadRoute.BarcodeObjecttypeDefintion,
                                    Operator = "=",
                                    Value = barcode
                                },
                            }.ToList()
                            };


                            var searchRequest = new GetQueryResultSet()
                            {
                                QueryDetails = dtoc
                            };

                            var searchResponse = _client.Send<GetQueryResultSetResponse>(searchRequest);
                            string croId = "";
                            string docName = "";
                            // Exactly one hit supplies its Name and Description. No hit or several
                            // hits put an error text into croId and flag the page, leaving docName
                            // empty.
                            if (searchResponse != null && searchResponse.ResultList.Count == 1)
                            {
                                var item = searchResponse.ResultList.First();
                                croId = item.Name;
                                docName = item.Description;
                            }
                            else if (searchResponse == null || searchResponse.ResultList.Count == 0)
                            {

                                croId = "Nicht gefunden!";
                                sp.HasErrors = true;

                            }
                            else if (searchResponse != null && searchResponse.ResultList.Count > 1)
                            {
                                croId = "Mehrere Treffer!";
                                sp.HasErrors = true;

                            }
                            else
                            {
                                croId = "nogo";
                                sp.HasErrors = true;

                            }



                            {
                                var existingvalues = sp.PageValues;
                                if (existingvalues != null && existingvalues.Count > 0)
                                {
                                    // Old PAT and DOK values are removed first so that a repeated
                                    // search does not add duplicates. The index steps back after
                                    // RemoveAt so that the entry sliding into that slot is checked
                                    // as well; e.g. after removing at 2, the next check looks at 2
                                    // again.
                                    for (int ttttt = 0; ttttt < existingvalues.Count; ttttt++)
                                    {
                                        if (existingvalues[ttttt].Name.EqualsIgnoreCase("PAT") || existingvalues[ttttt].Name.EqualsIgnoreCase("DOK"))
                                        {
                                            existingvalues.RemoveAt(ttttt--);
                                        }
                                    }
                                }

                                // DOK is added whenever croId is non-empty, which includes the
                                // error texts, so a failed lookup still shows its reason on the
                                // page; PAT appears only for a single hit with a description.
                                if (!String.IsNullOrEmpty(docName))
                                    sp.PageValues.Add(new PageValue() { Name = "PAT", Value = docName, IsNotifying = true });

                                if (!String.IsNullOrEmpty(croId))
                                    sp.PageValues.Add(new PageValue() { Name = "DOK", Value = croId, IsNotifying = true });
                            }
                        }


                    }
                    catch (Exception e)
                    {
                        // A failing search flags the page and closes the previous page's document.
                        // Only the message is kept, in a new exception, for the rethrow after the
                        // loop.
                        _log.ErrorFormat("Error while search for barcode. Details: {0}", e);

                        var eTemp = new Exception(e.Message);
                        sp.HasErrors = true;
                        if (spPrevious != null)
                        {
                            spPrevious.IsLastDocumentPage = true;
                        }
                        _lastException = eTemp;
                        _errors++;
                    }
                    finally
                    {
                    }
                }
                else
                {
                    // Pages that do not start a document copy the error state of the current
                    // document's first page, so one failed lookup marks the whole document.
                    if (spTemp != null)
                    {
                        sp.HasErrors = spTemp.HasErrors;
                    }

                }

                if (sp.IsLastDocumentPage)
                {
                    spTemp = null;
                }

                if (sp.HasErrors)
                {
                    // Pages with errors are deselected, so steps that act only on selected pages,
                    // such as the import, leave them out.
                    sp.IsSelected = false;
                }

                _pageCount++;
                _bw.ReportProgress(
                    0,
                    new BatchPageEventArgs
                    {
                        PageCounter = _pageCount,
                        TotalPages = _totalPages,
                        PageIndexInThumbnailList = i
                    }
                );
            }

            // throw any occurred exception to main thread
            if (_errors > 0)
            {
                // Only the last exception is thrown, and only after all pages have been walked.
                throw _lastException;
            }
        }

        private static ILog _log = LogManager.GetLogger("BarcodeSearchWorker");
    }
}
