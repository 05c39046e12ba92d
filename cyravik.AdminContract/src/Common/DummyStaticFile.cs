/*
 * Declares an empty ServiceStack request type routed to /dummystaticfile; it carries no fields.
 */
using System.ComponentModel;
using ServiceStack;

namespace cyravik.AdminContract.Common
{
    [Description("Dummy service class for static file requests")]
    [Route("/dummystaticfile")]
    public class DummyStaticFile
    {
    }
}
