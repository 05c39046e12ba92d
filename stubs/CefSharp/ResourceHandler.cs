// Stand-in for CefSharp (not served): ResourceHandler answers a request with a stream; a subclass fills
// MimeType, Stream, ResponseLength and StatusCode in ProcessRequestAsync and calls callback.Continue().
using System.IO;

namespace CefSharp
{
    public class ResourceHandler : IResourceHandler
    {
        public string MimeType { get; set; } = "text/html";
        public Stream Stream { get; set; }
        public long? ResponseLength { get; set; }
        public int StatusCode { get; set; } = 200;

        public virtual CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            callback.Continue();
            return CefReturnValue.Continue;
        }

        public virtual void Dispose()
        {
            Stream?.Dispose();
        }
    }
}
