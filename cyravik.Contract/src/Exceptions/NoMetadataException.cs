using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a object type has no metadata keys defined.
	/// </summary>
    [Serializable]
    public class NoMetadataException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of session user.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public NoMetadataException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }

    }
}
