namespace cyravik.Client.Mail
{
    /// <summary>
    /// The type of the mail client.
    /// </summary>
    public enum dvMailClientType
    {
        /// <summary>
        /// The client will be found automatically.
        /// </summary>
        Auto,
        /// <summary>
        /// The client uses the MAPI type.
        /// </summary>
        MAPI,
        /// <summary>
        /// The client uses the Outlook type.
        /// </summary>
        Outlook
    }

}
