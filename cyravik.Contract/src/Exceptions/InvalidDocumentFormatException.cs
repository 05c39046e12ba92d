using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if server has no plugin to handle current document format.
	/// </summary>
    [Serializable]
    public class InvalidDocumentFormatException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of session user.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidDocumentFormatException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
