// Stand-in for ServiceStack (not served): the IHttpFile extensions 039 (cyravik.Admin) calls to store an uploaded file.
using System.IO;
using ServiceStack.Web;

namespace ServiceStack
{
    public static class AdminHttpFileExtensions
    {
        /// <summary>Copies the uploaded file's content into the stream.</summary>
        public static void WriteTo(this IHttpFile httpFile, Stream stream)
        {
            httpFile.InputStream.CopyTo(stream);
        }

        /// <summary>Stores the uploaded file under the given path.</summary>
        public static void SaveTo(this IHttpFile httpFile, string filePath)
        {
            using (var fs = File.Create(filePath))
            {
                httpFile.WriteTo(fs);
            }
        }
    }
}
