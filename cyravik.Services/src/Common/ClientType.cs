namespace cyravik.Contract.Common
{
    /// <summary>
    /// The client kinds an authentication module lists in SupportedClients and a client names in
    /// its request: the desktop client 0 and the web client 1, numbered like dvSessionType, then
    /// the portal.
    /// </summary>
    public enum ClientType
    {
        DV5 = 0,
        DVWEB = 1,
        DVPORTAL = 2
    }

    /// <summary>
    /// The Standard module's names for the client kinds, on ClientType's numbers; Windows (3) is
    /// the Office add-ins, which run on the Windows desktop.
    /// </summary>
    public enum dvClientType
    {
        Client = ClientType.DV5,
        WebApp = ClientType.DVWEB,
        Windows = 3
    }

    /// <summary>
    /// The Windows module's names for the same numbers, as SupportedClient.ClientType takes them.
    /// </summary>
    public static class AuthenticationModuleClientType
    {
        public const int Windows = (int)ClientType.DV5;
        public const int Web = (int)ClientType.DVWEB;
        public const int VSTO = (int)dvClientType.Windows;
    }

    /// <summary>
    /// Session types a brand pairs with its own sessions in AllowedClientTypeCombinationsForSingleSession,
    /// written as the numbers the restriction parser reads (dvSessionType's, the console after them).
    /// </summary>
    public static class dvClientTypes
    {
        public const int Desktop = (int)dvSessionType.Desktop;
        public const int Web = (int)dvSessionType.Web;
        public const int Console = 3;
    }
}
