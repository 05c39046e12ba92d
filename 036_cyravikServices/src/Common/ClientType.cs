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
}
