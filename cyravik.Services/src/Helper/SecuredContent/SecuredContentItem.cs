namespace cyravik.Services.Helper.SecuredContent
{
    /// <summary>
    /// Stored value of a secured content field, stored as JSON.
    /// </summary>
    public class SecuredContentItem
    {
        /// <summary>
        /// Storage version.
        /// </summary>
        public int V { get; set; }

        /// <summary>
        /// Collection ID the value is encrypted for.
        /// </summary>
        public int Col { get; set; }

        /// <summary>
        /// Ciphertext.
        /// </summary>
        public string C { get; set; }
    }
}
