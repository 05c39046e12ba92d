/*
 * Declares the external-download operations: fetching a published document by identifier and
 * optional token, and listing, deleting and creating download records. It also declares operations
 * that list a download's recipients and each recipient's operations. DownloadDocResponse is the
 * one type with behaviour. ServiceStack calls its WriteTo to copy the supplied content stream
 * straight into the HTTP response; WriteTo then closes that source and raises OnDownloadFinished
 * with whether the copy completed. The other request types carry a SessionGuid and filter or
 * payload fields, and their responses pair results with a ResponseStatus for errors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.IO;
using ServiceStack.Web;
using ServiceStack.Text;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.Download
{
  /// <summary>
  /// Downloads an individual file
  /// </summary>
  [Route("/downloaddoc/{DownloadDocIdentifier}", Verbs = "GET,POST")]
  [Route("/downloaddoc/{DownloadDocIdentifier}/{DownloadDocToken}", Verbs = "GET,POST")]
  [Description("Retrieves a document published for an external downloader")]
  public class DownloadDoc
  {
    [Description("Identifier for external download (guid or named)")]
    public string DownloadDocIdentifier { get; set; }
    [Description("Onetime token for verifying external download (guid or named)")]
    public string DownloadDocToken { get; set; }
  }

  [Route("/downloaddoc", Verbs = "POST")]
  [DataContract]
  public class DownloadDocResponse : IStreamWriter, IDisposable, IHasOptions
  {
    /// <summary>
    /// Raised once per WriteTo call from its finally block, after the content stream has been
    /// closed, so subscribers see the outcome even when the copy threw.
    /// </summary>
    public event EventHandler<DownloadFinishedEventArgs> OnDownloadFinished;

    /// <summary>
    /// Owned by this response from construction on: WriteTo closes it and Dispose disposes it, so
    /// the caller must not reuse the stream after handing it over.
    /// </summary>
    System.IO.Stream _fileContentStream = null;

    public DownloadDocResponse(System.IO.Stream fileContentStream)
    {
      _fileContentStream = fileContentStream;
      // Options starts empty; ServiceStack writes entries added here as HTTP response headers.
      Options = new Dictionary<string, string>();
    }
    public void WriteTo(Stream responseStream)
    {
      // Stays false unless the copy loop reaches the end of the source, so a swallowed listener
      // error or any other exception reports an unsuccessful download.
      bool success = false;

      try
      {

        // Read the data in buffer
        byte[] buffer = new byte[65536];
        int count;

        // Disposing the BinaryWriter also closes responseStream, so the response body is finished
        // once this block exits.
        using (var writer = new System.IO.BinaryWriter(responseStream))
        {
          try
          {
            // Read may return fewer bytes than requested, so each pass writes only count bytes.
            // For example, a 150,000-byte source is copied as 65,536, 65,536 and 18,928 bytes, and
            // the fourth Read returning 0 ends the loop.
            while ((count = _fileContentStream.Read(buffer, 0, buffer.Length)) > 0)
            {
              writer.Write(buffer, 0, count);
            }
            success = true;

          }
          catch (System.Net.HttpListenerException)
          {
            // silently eat exception, since no matter what, we can't get document to user at this time anyway
          }
          writer.Close();
        }
      }
      finally
      {
        // always close and clean the streams!
        _fileContentStream.Close();
        // Notify the outside world that the download is finished.
        OnDownloadFinished?.Invoke(this, new DownloadFinishedEventArgs() { Success = success });
      }
    }

    /// <summary>
    /// Disposes the content stream even if WriteTo never ran, so a response that is created but
    /// never streamed still releases its source.
    /// </summary>
    public void Dispose()
    {
      _fileContentStream.Dispose();
    }

    [DataMember(Order = 1)]
    public IDictionary<string, string> Options { get; set; }


  }

  public class DownloadFinishedEventArgs : EventArgs
  {
    /// <summary>
    /// True only when every byte of the source was written to the response stream without an
    /// exception.
    /// </summary>
    public bool Success { get; set; }
  }






  [System.ComponentModel.Description("Retrieves the list of downloads by various filter criteria")]
  [Route("/getdownloads", Verbs = "GET,POST")]
  [DataContract]
  public class GetDownloads : IRequiresDvSession
  {
    /// <summary>
    /// Integer filters arrive as 0 and the date range as DateTime.MinValue when a client omits
    /// them.
    /// </summary>
    [DataMember(Order = 1)]
    public int FilterByDownloadId { get; set; }
    [DataMember(Order = 2)]
    public int FilterByObjectId { get; set; }
    [DataMember(Order = 3)]
    public int FilterByUserId { get; set; }
    [DataMember(Order = 4)]
    public string FilterByRecipientMailAddress { get; set; }
    [DataMember(Order = 5)]
    public int FilterByDownloadStatus { get; set; }
    [DataMember(Order = 20)]
    public DateTime DateFrom { get; set; }
    [DataMember(Order = 21)]
    public DateTime DateTo { get; set; }

    /// <summary>
    /// Order 10 places the sort conditions after the filters (1 to 5) and before the date range (20
    /// and 21) on the wire.
    /// </summary>
    [DataMember(Order = 10)]
    public List<dvSort> ResultSortConditions { get; set; }

    /// <summary>
    /// PageNumber and PageSize use Orders 201 and 202, keeping the paging fields after every
    /// filter.
    /// </summary>
    [DataMember(Order = 201)]
    public int PageNumber { get; set; }
    [DataMember(Order = 202)]
    public int PageSize { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class GetDownloadsResponse : IHasResponseStatus
  {
    [DataMember(Order = 10)]
    public IList<dtoDownloads> ResultList { get; set; }

    /// <summary>
    /// TotalItemCount and TotalPageCount report paging figures alongside the single page held in
    /// ResultList.
    /// </summary>
    [DataMember(Order = 201)]
    public int TotalItemCount { get; set; }
    [DataMember(Order = 202)]
    public int TotalPageCount { get; set; }
    [DataMember(Order = 203)]
    public int PageSize { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }

  [System.ComponentModel.Description("Deletes existing external downloads.")]
  [Route("/deletedownloads", Verbs = "POST")]
  [DataContract]
  public class DeleteDownloads : IRequiresDvSession
  {

    /// <summary>
    /// All listed IDs go in one call, and the response holds only ResponseStatus, so there is no
    /// per-ID result.
    /// </summary>
    [DataMember(Order = 10)]
    public List<int> DownloadIds { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }

  }
  [DataContract]
  public class DeleteDownloadsResponse : IHasResponseStatus
  {
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }


  [System.ComponentModel.Description("Retrieves download recipients for a specific download set")]
  [Route("/getdownloadrecipients", Verbs = "GET,POST")]
  [DataContract]
  public class GetDownloadRecipients : IRequiresDvSession
  {
    /// <summary>
    /// Recipients sit one level below a download, and GetDownloadOperations goes one level further,
    /// below a single recipient.
    /// </summary>
    [DataMember(Order = 10)]
    public int Downloadid { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class GetDownloadRecipientsResponse : IHasResponseStatus
  {
    [DataMember(Order = 10)]
    public IList<dtoDownloadrecipients> ResultList { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }


  [System.ComponentModel.Description("Retrieves download operations for a specific downloadrecipient set")]
  [Route("/getdownloadoperations", Verbs = "GET,POST")]
  [DataContract]
  public class GetDownloadOperations : IRequiresDvSession
  {
    [DataMember(Order = 10)]
    public int Downloadrecipientid { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class GetDownloadOperationsResponse : IHasResponseStatus
  {
    [DataMember(Order = 10)]
    public IList<dtoDownloadoperations> ResultList { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }


  [System.ComponentModel.Description("Creates a new external download for a document")]
  [Route("/setdownload", Verbs = "POST")]
  [DataContract]
  public class SetDownload : IRequiresDvSession
  {
    /// <summary>
    /// One download and its recipient list are created in a single request; the response returns
    /// both, so clients can take the stored values from it rather than from their own request
    /// objects.
    /// </summary>
    [DataMember(Order = 10)]
    public dtoDownloads Download { get; set; }
    [DataMember(Order = 11)]
    public List<dtoDownloadrecipients> DownloadRecipients { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class SetDownloadResponse : IHasResponseStatus
  {
    [DataMember(Order = 10)]
    public dtoDownloads Download { get; set; }
    [DataMember(Order = 11)]
    public List<dtoDownloadrecipients> DownloadRecipients { get; set; }
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }

}
