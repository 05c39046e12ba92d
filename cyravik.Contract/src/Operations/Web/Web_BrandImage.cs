/*
 * Serves a brand image as a raw PNG stream. The request names the image and, through a second
 * route, optionally a size. The constructor sets the headers from the stream it receives, WriteTo
 * copies that stream to the response body and then closes it, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Web;
using Stream = System.IO.Stream;

// Note: 
// Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.

namespace cyravik.Contract.Operations.Web
{
   [DataContract]
   [Description("Retrieves brand images")]
   [ServiceStack.Route("/webclient/cyravik/resources/brandimage/{Name}/{Size}", Verbs = "GET,POST")]
   [ServiceStack.Route("/webclient/cyravik/resources/brandimage/{Name}", Verbs = "GET,POST")]
   public class Web_BrandImage 
   {

      [DataMember(Order = 1)]
      public string Name { get; set; }

      /// <summary>
      /// The route without {Size} leaves this at 0.
      /// </summary>
      [DataMember(Order = 2)]
      public Int32 Size { get; set; }

      [DataMember(Order = 3)]
      public string Language { get; set; }

   }

   [DataContract]
   public class Web_BrandImageResponse : IDisposable, IHasOptions, IStreamWriter
   {
      private Stream _resourceStream;

      [DataMember(Order = 1)]
      public IDictionary<string, string> Options { get; set; }

      public Web_BrandImageResponse(Stream resourceStream)
      {
         _resourceStream = resourceStream;
         // Reading Length needs a seekable stream; a 2048-byte stream yields a Content-Length
         // header of "2048".
         Options = new Dictionary<string, string>() { { "Content-Type", "image/png" }, { "Content-Length", _resourceStream.Length.ToString()} };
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
            // Sits in finally, so the resource stream is closed even if the copy or the flush
            // throws.
            _resourceStream.Close();
         }
      }

      public void Dispose()
      {
         _resourceStream.Dispose();
      }

   }
}
