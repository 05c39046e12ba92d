using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using ServiceStack.Web;
using Stream = System.IO.Stream;

// Note: 
// Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.

namespace cyravik.Contract.Operations.Web
{
   /// <summary>
   /// Returns an HTML rendering of a document, for example an e-invoice, by way of a transformation
   /// attempt.
   /// </summary>
   [DataContract]
   [Description("Retrieves a preview document after the atempt to transform the passed document as HTML (e.g. X-Rechnung).")]
   [ServiceStack.Route("/web_gettransformedpreview", Verbs = "GET,POST")]
   public class Web_GetTransformedPreview : IRequiresDvSession, ISupportsDvRequestContext
   {
      /// <summary>
      /// The stored object to preview.
      /// </summary>
      [DataMember(Order = 10)]
      public int ObjectId { get; set; }

      /// <summary>
      /// Selects the version of that object.
      /// </summary>
      [DataMember(Order = 11)]
      public int VersionId { get; set; }

      /// <summary>
      /// Document content sent with the request itself rather than loaded by ID.
      /// </summary>
      [DataMember(Order = 12)]
      public string FileContent { get; set; }

      /// <summary>
      /// The session GUID identifying the current user session.
      /// </summary>
      [DataMember(Order = 1)]
      public System.Guid SessionGuid { get; set; }

      /// <summary>
      /// The request context, which this request supports through ISupportsDvRequestContext.
      /// </summary>
      [DataMember(Order = 2)]
      public dvRequestContext Context { get; set; }
   }

   /// <summary>
   /// The body is streamed through IStreamWriter. The wrapped stream belongs to this object and is
   /// closed here.
   /// </summary>
   [DataContract]
   public class Web_GetTransformedPreviewResponse : IDisposable, IStreamWriter
   {
      /// <summary>
      /// The HTML preview as text, for use when the response is serialized rather than streamed.
      /// </summary>
      [DataMember(Order = 10)]
      public string TransformedPreview { get; set; }

      /// <summary>
      /// The status of the response, including error information if any.
      /// </summary>
      [DataMember(Order = 1)]
      public ServiceStack.ResponseStatus ResponseStatus { get; set; }

      /// <summary>
      /// Set only through the constructor. WriteTo and Dispose assume it is not null.
      /// </summary>
      private Stream _fileContentStream = null;

      public Web_GetTransformedPreviewResponse(Stream fileContentStream)
      {
         _fileContentStream = fileContentStream;
      }

      /// <summary>
      /// Copies the stream into the response and closes the source in every case, even when the
      /// copy fails.
      /// </summary>
      public void WriteTo(Stream responseStream)
      {
         try
         {
            // 64 KiB chunks, which is 65536 bytes, are copied until Read returns 0.
            var buffer = new byte[0x10000];

            int bytesRead;

            // Disposing the writer also closes responseStream.
            using (var writer = new BinaryWriter(responseStream))
            {
               try
               {
                  // A HttpListenerException during the copy, for example when the client
                  // disconnects, ends the copy quietly.
                  while ((bytesRead = _fileContentStream.Read(buffer, 0, buffer.Length)) > 0)
                  {
                     writer.Write(buffer, 0, bytesRead);
                  }

               }
               catch (HttpListenerException)
               {
                  // Ignore exception.
               }
               finally
               {
                  writer.Close();
               }
            }
         }
         finally
         {
            // The source is closed even if the writer throws. A later Dispose is a second close,
            // which Stream allows.
            _fileContentStream.Close();
         }
      }

      public void Dispose()
      {
         // Dispose uses the field without a null check.
         _fileContentStream.Dispose();
      }

   }

}
