namespace cyravik.Contract.Common
{
    /// <summary>
    /// LocalizedServerMessage adds the possibility to show a
    /// translated server message to the user.
    /// </summary>
    public class LocalizedServerMessage
    {
        /// <summary>
        /// Set's the message (usually the text) of the server message
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// LocalizedMessage holds the text shown to the user; Method names the member raising it,
        /// e.g. "AccessRights".
        /// </summary>
        public string LocalizedMessage { get; set; }
        public string Method { get; set; }
    }
}
