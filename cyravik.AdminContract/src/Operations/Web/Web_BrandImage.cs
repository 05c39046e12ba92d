/*
 * Serves a brand image as a raw stream, mapping two routes, with and without a {Size} segment,
 * onto one request. The response wraps an open resource stream that ServiceStack copies into the
 * HTTP body, with PNG Content-Type and Content-Length supplied through Options.
 */
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.IO;
using ServiceStack.Text;
using ServiceStack.Web;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;

namespace cyravik.AdminContract.Operations.Web
{
    [Description("Retrieves brand images")]
    [Route("/webclient/cyravikAdmin/resources/brandimage/{Name}/{Size}", "POST,GET")]
    [Route("/webclient/cyravikAdmin/resources/brandimage/{Name}", "POST,GET")]

    [DataContract]
    public class Web_BrandImage
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        /// <summary>
        /// Filled from the path on the longer route; on the shorter route it stays 0.
        /// </summary>
        [DataMember(Order = 2)]
        public int Size { get; set; }

        [DataMember(Order = 3)]
        public string Language { get; set; }
    }

    public class Web_BrandImageResponse : IDisposable, IHasOptions, IStreamWriter
    {
        private Stream _resourceStream;
        public IDictionary<string, string> Options { get; set; }

        public Web_BrandImageResponse(Stream resourceStream)
        {
            _resourceStream = resourceStream;

            // Content-Length comes from the stream's full Length, which throws for a non-seekable
            // stream. A 2048-byte image sends the header value 2048, so the stream should sit at
            // its start.
            Options = new Dictionary<string, string>
            {
                {HttpHeaders.ContentType, "image/png"},
                {HttpHeaders.ContentLength, _resourceStream.Length.ToString()}
            };
        }

        public void WriteTo(Stream responseStream)
        {
            try
            {
                _resourceStream.WriteTo(responseStream);
                responseStream.Flush();
            }
            finally
            {
                // Closing in finally releases the resource even if the copy fails; Dispose repeats
                // the release for when WriteTo never runs.
                _resourceStream.Close();
            }
        }

        public void Dispose()
        {
            _resourceStream.Dispose();
        }
    }
}
