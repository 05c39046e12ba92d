namespace cyravik.Admin.Logic.ProductClient
{
    /// <summary>
    /// Event args come from the cyravik.Contract.Common namespace, not this one.
    /// </summary>
    public delegate void IncomingServerEventsHandler(object sender, cyravik.Contract.Common.GlobalInformationEventArgs e);
}
