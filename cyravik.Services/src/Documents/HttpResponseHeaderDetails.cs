namespace cyravik.Services.Documents
{
    /// <summary>
    /// Download headers of a response, handed by a service to the SetDownloadHeaders filter
    /// through the request item HTTPRESPONSEHEADER_DETAILS. A ContentLength64 of 0 means chunked
    /// transfer.
    /// </summary>
    public class HttpResponseHeaderDetails
    {
        public string ContentType { get; set; }

        public long ContentLength64 { get; set; }

        public string FileName { get; set; }

        public bool DownloadAsAttachment { get; set; }
    }
}
