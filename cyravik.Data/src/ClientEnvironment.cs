namespace cyravik.Data.Dal
{
    /// <summary>
    /// Environment a client session runs in; paired with the session type in
    /// AllowedClientTypeCombinationsForSingleSession ("session-env,env,env").
    /// </summary>
    public enum ClientEnvironment
    {
        Notset = 0,
        Server = 1,
        Browser = 2
    }
}
