/*
 * Defines the ServiceStack request and response contract for fetching the mobile web client's
 * login page. A GET on the route binds to Mobile_Login, which carries a session GUID, filters,
 * language and the trailing URL path. The reply, Mobile_LoginResponse, returns system lists,
 * message text, styling values, culture and version.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Mobile
{
    [System.ComponentModel.Description("Retrieve the login page for web client")]
    [Route("/webclient/cyravikMobile/{PathInfo*}", Verbs = "GET")]
    public class Mobile_Login : IRequiresDvSession
    {
        /// <summary>
        /// The Order values fix member sequence for serializers that honor DataMember ordering.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 10)]
        public string FilterByRegisteredSystem { get; set; }

        [DataMember(Order = 11)]
        public string ObjectId { get; set; }

        [DataMember(Order = 12)]
        public string Language { get; set; }
        [DataMember(Order = 12)]
        public string PathInfo { get; set; }
    }


    [DataContract]
    public class Mobile_LoginResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        [DataMember(Order = 10)]
        public IList<dtoRegisteredsystems> SystemsList { get; set; }

        [DataMember(Order = 11)]
        public string MessageHeader { get; set; }

        [DataMember(Order = 12)]
        public string ObjectId { get; set; }

        [DataMember(Order = 13)]
        public string MessageText { get; set; }

        [DataMember(Order = 14)]
        public string UrlPrefix { get; set; }

        [DataMember(Order = 15)]
        public string Version { get; set; }

        [DataMember(Order = 16)]
        public string Color1 { get; set; }

        [DataMember(Order = 17)]
        public string Color2 { get; set; }

        [DataMember(Order = 18)]
        public string Title { get; set; }

        [DataMember(Order = 19)]
        public string Culture { get; set; }

        [DataMember(Order = 20)]
        public IList<dtoRegisteredsystems> AllSystemsList { get; set; }

        [DataMember(Order = 21)]
        public string ExternalDownload { get; set; }

    }

}
