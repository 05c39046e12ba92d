/*
 * Defines the web client's entry request on /web and /debug, each also reachable with an extra
 * {StartUpOption} path segment, for POST or GET. The response carries the page's message texts,
 * startup option, URL prefix, two colours, version, platform flag, title and culture. HEAD on /web
 * and /debug is declared on Web_TestConnection instead, since these routes list only POST and GET.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;

namespace cyravik.AdminContract.Operations.Web
{
    [Description("Retrieves the initial login page")]
    [Route("/web", "POST,GET")]
    [Route("/web/{StartUpOption}", "POST,GET")]
    [Route("/debug", "POST,GET")]
    [Route("/debug/{StartUpOption}", "POST,GET")]
    [DataContract]
    public class Web_Index : IRequiresAdminSession
    {
        [DataMember(Order = 10)]
        public string StartupOption { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class Web_IndexResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public string MessageHeader { get; set; }

        [DataMember(Order = 11)]
        public string MessageText { get; set; }

        [DataMember(Order = 11)]
        public string StartupOption { get; set; }

        [DataMember(Order = 12)]
        public string UrlPrefix { get; set; }

        /// <summary>
        /// Color1 and Color2 match the pair of strings the GetStylesheet request accepts, so a
        /// client can pass them on to the stylesheet routes.
        /// </summary>
        [DataMember(Order = 13)]
        public string Color1 { get; set; }

        [DataMember(Order = 14)]
        public string Color2 { get; set; }

        [DataMember(Order = 15)]
        public string Version { get; set; }

        /// <summary>
        /// A plain bool, so it reads false when the service leaves it unset.
        /// </summary>
        [DataMember(Order = 16)]
        public bool IsLinux { get; set; }

        [DataMember(Order = 17)]
        public string Title { get; set; }

        [DataMember(Order = 18)]
        public string Culture { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
