// Stand-in for ServiceStack.Interfaces (ResponseStatus, ResponseError, ErrorResponse): the error envelope of every response DTO.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ServiceStack
{
    /// <summary>A response DTO that carries the error state of the call.</summary>
    public interface IHasResponseStatus
    {
        ResponseStatus ResponseStatus { get; set; }
    }

    [DataContract]
    public class ResponseStatus
    {
        public ResponseStatus() { }

        public ResponseStatus(string errorCode) : this(errorCode, null) { }

        public ResponseStatus(string errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        [DataMember(Order = 1)]
        public string ErrorCode { get; set; }

        [DataMember(Order = 2)]
        public string Message { get; set; }

        [DataMember(Order = 3)]
        public string StackTrace { get; set; }

        [DataMember(Order = 4)]
        public List<ResponseError> Errors { get; set; }

        [DataMember(Order = 5)]
        public Dictionary<string, string> Meta { get; set; }
    }

    [DataContract]
    public class ResponseError
    {
        [DataMember(Order = 1)]
        public string ErrorCode { get; set; }

        [DataMember(Order = 2)]
        public string FieldName { get; set; }

        [DataMember(Order = 3)]
        public string Message { get; set; }

        [DataMember(Order = 4)]
        public Dictionary<string, string> Meta { get; set; }
    }

    /// <summary>The body sent for a failed call whose response DTO is unknown.</summary>
    [DataContract]
    public class ErrorResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}

namespace ServiceStack.Model
{
    /// <summary>An exception that turns itself into the ResponseStatus sent to the client.</summary>
    public interface IResponseStatusConvertible
    {
        ResponseStatus ToResponseStatus();
    }
}
