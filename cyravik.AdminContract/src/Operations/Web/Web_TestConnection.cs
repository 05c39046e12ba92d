/*
 * Maps HEAD on /web, /index, /debug and /testconnection to a member-less request, so those paths
 * answer HEAD requests, which by HTTP carry no response body.
 */
using ServiceStack;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;

namespace cyravik.AdminContract.Operations.Web
{
    [Route("/web", Verbs = "HEAD")]
    [Route("/index", Verbs = "HEAD")]
    [Route("/debug", Verbs = "HEAD")]
    [Route("/testconnection", Verbs = "HEAD")]
    public class Web_TestConnection
    {
    }
}
