// Stand-in for ServiceStack.Interfaces (ServiceStack.Web): the request/response contracts cyravik's DTOs and plug-ins name.
using System.Collections.Generic;
using System.IO;

namespace ServiceStack.Web
{
    /// <summary>A response DTO that writes its own body.</summary>
    public interface IStreamWriter
    {
        void WriteTo(Stream responseStream);
    }

    /// <summary>A response DTO that sets HTTP headers (e.g. Content-Type).</summary>
    public interface IHasOptions
    {
        IDictionary<string, string> Options { get; }
    }

    /// <summary>A request DTO that receives the raw request body.</summary>
    public interface IRequiresRequestStream
    {
        Stream RequestStream { get; set; }
    }

    /// <summary>The HTTP request handed to plug-ins (the host fills in its members).</summary>
    public interface IRequest
    {
    }

    /// <summary>The HTTP response handed to plug-ins (the host fills in its members).</summary>
    public interface IResponse
    {
    }
}
