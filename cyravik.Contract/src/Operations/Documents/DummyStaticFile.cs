/*
 * Binds the /dummystaticfile route to an empty request type that carries no data.
 */
using ServiceStack;
using System.ComponentModel;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Dummy service class for static file requests")]
    [Route("/dummystaticfile")]
    public class DummyStaticFile
    {
    }
}
