/*
 * Declares two endpoints whose responses write raw content instead of a serialized DTO. Each
 * response wraps an IStreamWriter that is passed to its constructor. ServiceStack calls WriteTo to
 * write the body directly into the response stream, and the Options dictionary supplies response
 * headers. GetStylesheet carries two color strings and, unlike the other requests here, no
 * SessionGuid.
 */
using cyravik.Contract.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack.Web;
using ServiceStack;

namespace cyravik.Contract.Operations.Styles
{
    [Description("Removes an active session from the server")]
    [DataContract]
    [Route("/getvalidationscripts", "GET,POST")]
    public class GetValidationScripts : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetValidationScriptsResponse : IStreamWriter, IHasOptions
    {
        /// <summary>
        /// Set by the constructor and used only by WriteTo. Passing null makes WriteTo throw a
        /// NullReferenceException.
        /// </summary>
        IStreamWriter _streamWriter = null;

        public GetValidationScriptsResponse(IStreamWriter streamWriter)
        {
            _streamWriter = streamWriter;
            // Starts empty so callers can add headers, such as a content type, without a null
            // check.
            Options = new Dictionary<string, string>();
        }

        public void WriteTo(System.IO.Stream responseStream)
        {
            _streamWriter.WriteTo(responseStream);
        }

        [DataMember(Order = 1)]
        public IDictionary<string, string> Options { get; set; }
    }

    /// <summary>
    /// Four routes map to the same DTO, so each listed path reaches one handler. On GET,
    /// ServiceStack binds Color1 and Color2 from the query string.
    /// </summary>
    [Description("Removes an active session from the server")]
    [DataContract]
    [Route("/webclient/cyravik/resources/style", "GET,POST")]
    [Route("/webclient/cyravik/resources/stylesheet", "GET,POST")]
    [Route("/webclient/cyravik/resources/getstylesheet", "GET,POST")]
    [Route("/webclient/packages/cyravik/build/resources/cyravik-all-debug", "GET,POST")]
    public class GetStylesheet
    {
        [DataMember(Order = 1)]
        public String Color1 { get; set; }

        [DataMember(Order = 2)]
        public String Color2 { get; set; }
    }

    [DataContract]
    public class GetStylesheetResponse : IStreamWriter, IHasOptions
    {
        IStreamWriter _streamWriter = null;

        public GetStylesheetResponse(IStreamWriter streamWriter)
        {
            _streamWriter = streamWriter;
            Options = new Dictionary<string, string>();
        }

        public void WriteTo(System.IO.Stream responseStream)
        {
            _streamWriter.WriteTo(responseStream);
        }

        /// <summary>
        /// ServiceStack adds each entry as an HTTP header on the response.
        /// </summary>
        [DataMember(Order = 1)]
        public IDictionary<string, string> Options { get; set; }
    }
}
