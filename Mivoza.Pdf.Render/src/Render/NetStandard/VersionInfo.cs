/*
 * Version strings as constants; rootSession appends ".1" to the shared prefix.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    class VersionInfo
    {
        const string versionPrefix = "10.2.2";

        internal const string rootSession = versionPrefix + ".1";

        internal const string userDataLength = "10.2.2";
    }
}
