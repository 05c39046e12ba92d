// Stand-in for NovaPDFUtils.PInvokeNetworking (novaPDF SDK utilities): connects to and disconnects from a
// network share (Windows WNetAddConnection2/WNetCancelConnection2). A host stand-in: there are no Windows
// network connections here, so both calls report that nothing was done.
namespace NovaPDFUtils.PInvokeNetworking
{
    public static class PinvokeWindowsNetworking
    {
        public static string connectToRemote(string remoteUNC, string username, string password)
        {
            return null;
        }

        public static string disconnectRemote(string remoteUNC)
        {
            return null;
        }
    }
}
