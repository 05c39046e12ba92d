/*
 * Defines the POST or GET /web_getresources request, which needs no session and names a language.
 * Its response returns a key-value dictionary of resource strings with ResponseStatus.
 */
using ServiceStack;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;

namespace cyravik.AdminContract.Operations.Web
{
    [Description("Retrieves all language resources for the webclient in the given language")]
    [Route("/web_getresources", "POST,GET")]
    [DataContract]
    public class Web_GetResources
    {
        [DataMember(Order = 1)]
        public string Language { get; set; }
    }

    [DataContract]
    public class Web_GetResourcesResponse : IHasResponseStatus
    {
        /// <summary>
        /// May be null when the service sets none, so a client should not assume an empty
        /// dictionary.
        /// </summary>
        [DataMember(Order = 10)]
        public Dictionary<string, string> ResourceDictionary { get; set; }
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
