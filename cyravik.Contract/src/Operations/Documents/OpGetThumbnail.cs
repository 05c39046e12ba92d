/*
 * Describes a thumbnail request by object id and a response that writes raw image bytes instead of
 * a serialized body. The constructor keeps the byte array and sets the Content-Type header to PNG
 * through Options. ServiceStack then calls WriteTo to emit the bytes.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Retrieves a thumbnail preview for the requested document, if available")]
    [Route("/getthumbnail", Verbs = "GET,POST")]
    [DataContract]
    public class GetThumbnail : IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public Int32 ObjectId { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetThumbnailResponse : IStreamWriter, IHasOptions
    {
        public GetThumbnailResponse(byte[] thumbnailData)
        {
            this._thumbnailData = thumbnailData;

            // The constructor replaces Options, so the client receives image/png regardless of
            // what the bytes hold.
            Options = new Dictionary<string, string> { { HttpHeaders.ContentType, MimeTypes.ImagePng } };
        }

        private readonly byte[] _thumbnailData;

        // This IStreamWriter implementation is what gets executed
        public void WriteTo(Stream stream)
        {
            // Null or zero-length data writes nothing, which leaves an empty body that still
            // carries the PNG content type; a 2048-byte array is written in a single call.
            if (_thumbnailData != null && _thumbnailData.Length != 0)
            {
                stream.Write(_thumbnailData, 0, _thumbnailData.Length);
            }
        }

        // Also need to implement IHasOptions to set the HTTP ContentType
        public IDictionary<string, string> Options { get; set; }
    }
}
