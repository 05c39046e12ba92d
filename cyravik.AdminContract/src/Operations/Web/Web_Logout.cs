/*
 * Defines the POST or GET /logout request, which takes a language and the session GUID. Its
 * response carries the page's message texts, URL prefix, colours and title with ResponseStatus.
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
    [Description("Retrieve the logout page for web client")]
    [Route("/logout", "POST,GET")]

    [DataContract]
    public class Web_Logout : IRequiresAdminSession
    {
        [DataMember(Order = 9)]
        public string Language { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class Web_LogoutResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public string MessageHeader { get; set; }

        [DataMember(Order = 11)]
        public string MessageText { get; set; }

        /// <summary>
        /// The response repeats Web_IndexResponse's page fields without the startup option,
        /// version, platform flag and culture.
        /// </summary>
        [DataMember(Order = 12)]
        public string UrlPrefix { get; set; }

        [DataMember(Order = 13)]
        public string Color1 { get; set; }

        [DataMember(Order = 14)]
        public string Color2 { get; set; }

        [DataMember(Order = 15)]
        public string Title { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
