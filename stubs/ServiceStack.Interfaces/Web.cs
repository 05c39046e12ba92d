// Stand-in for ServiceStack.Interfaces (ServiceStack.Web): the request/response contracts cyravik's DTOs and plug-ins name.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;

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
        object OriginalRequest { get; }
        IResponse Response { get; }
        string OperationName { get; set; }
        string Verb { get; }
        string ContentType { get; }
        string ResponseContentType { get; set; }
        object Dto { get; set; }
        Dictionary<string, object> Items { get; }
        IDictionary<string, Cookie> Cookies { get; }
        NameValueCollection Headers { get; }
        NameValueCollection QueryString { get; }
        NameValueCollection FormData { get; }
        string RawUrl { get; }
        string AbsoluteUri { get; }
        string PathInfo { get; }
        string UserHostAddress { get; }
        string RemoteIp { get; }
        string UserAgent { get; }
        Uri UrlReferrer { get; }
        bool IsLocal { get; }
        bool IsSecureConnection { get; }
        string[] AcceptTypes { get; }
        Stream InputStream { get; }
        long ContentLength { get; }
        IHttpFile[] Files { get; }
        string GetRawBody();
    }

    /// <summary>The HTTP response handed to plug-ins (the host fills in its members).</summary>
    public interface IResponse
    {
        object OriginalResponse { get; }
        IRequest Request { get; }
        int StatusCode { get; set; }
        string StatusDescription { get; set; }
        string ContentType { get; set; }
        Stream OutputStream { get; }
        object Dto { get; set; }
        Dictionary<string, object> Items { get; }
        bool IsClosed { get; }
        bool KeepAlive { get; set; }
        void AddHeader(string name, string value);
        void RemoveHeader(string name);
        string GetHeader(string name);
        void SetCookie(Cookie cookie);
        void Redirect(string url);
        void SetContentLength(long contentLength);
        void Flush();
        void Close();
        void End();
    }

    /// <summary>A file posted in a multipart/form-data request.</summary>
    public interface IHttpFile
    {
        string Name { get; }
        string FileName { get; }
        long ContentLength { get; }
        string ContentType { get; }
        Stream InputStream { get; }
    }
}
