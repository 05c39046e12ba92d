using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if requested version is not available on server. Could be deleted.
	/// </summary>
    [Serializable]
    public class VersionNotFoundException : dvBaseApplicationException
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of session user.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public VersionNotFoundException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }

    }
}
