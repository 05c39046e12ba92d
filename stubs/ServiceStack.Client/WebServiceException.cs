// Stand-in for ServiceStack.Client (WebServiceException): the error a JsonServiceClient call throws for an HTTP error status.
using System;

namespace ServiceStack
{
    public class WebServiceException : Exception, IHasStatusCode
    {
        public WebServiceException() { }

        public WebServiceException(string message) : base(message) { }

        public WebServiceException(string message, Exception innerException) : base(message, innerException) { }

        public int StatusCode { get; set; }

        public string StatusDescription { get; set; }

        /// <summary>The raw body of the error response.</summary>
        public string ResponseBody { get; set; }

        /// <summary>The error body read as the response DTO the call expected.</summary>
        public object ResponseDto { get; set; }

        public ResponseStatus ResponseStatus { get; set; }

        public string ErrorCode => ResponseStatus?.ErrorCode ?? StatusDescription;

        public string ErrorMessage => ResponseStatus?.Message;

        public override string Message => ErrorMessage ?? base.Message;
    }
}
