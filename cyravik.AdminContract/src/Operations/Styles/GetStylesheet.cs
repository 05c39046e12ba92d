/*
 * Maps four style resource paths, each accepting POST or GET, to one request carrying two colour
 * strings. The response wraps another IStreamWriter, which ServiceStack writes straight to the
 * HTTP response stream.
 */
using cyravik.AdminContract.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Web;
using System.ComponentModel;

namespace cyravik.AdminContract.Operations.Styles
{
    [Description("Removes an active session from the server")]
    [Route("/webclient/cyravikAdmin/resources/style", "POST,GET")]
    [Route("/webclient/cyravikAdmin/resources/stylesheet", "POST,GET")]
    [Route("/webclient/cyravikAdmin/resources/getstylesheet", "POST,GET")]
    [Route("/webclient/packages/cyravik/build/resources/cyravik-all-debug", "POST,GET")]
    [DataContract]
    public class GetStylesheet
    {
        [DataMember(Order = 1)]
        public string Color1 { get; set; }

        [DataMember(Order = 1)]
        public string Color2 { get; set; }
    }

    public class GetStylesheetResponse : IStreamWriter, IHasOptions
    {
        private IStreamWriter _streamWriter = null;

        /// <summary>
        /// Options starts empty, so this IHasOptions response adds no headers unless a caller fills
        /// the dictionary after construction.
        /// </summary>
        public GetStylesheetResponse(IStreamWriter streamWriter)
        {
            _streamWriter = streamWriter;
            this.Options = new Dictionary<string, string>();
        }

        public void WriteTo(Stream responseStream)
        {
            // Hands the whole write to the wrapped writer, so a null writer passed to the
            // constructor only fails at this point.
            _streamWriter.WriteTo(responseStream);
        }

        public IDictionary<string, string> Options { get; set; }
    }
}
