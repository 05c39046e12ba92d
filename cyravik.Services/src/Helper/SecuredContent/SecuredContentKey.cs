using cyravik.Contract.Common;

namespace cyravik.Services.Helper.SecuredContent
{
    /// <summary>
    /// A key of the secured content, stored as JSON in encrypted form.
    /// </summary>
    public class SecuredContentKey
    {
        public string K { get; set; }

        /// <summary>
        /// Membership of the key's holder in the collection.
        /// </summary>
        public dvSecuredContentCollectionMemberType M { get; set; }
    }
}
