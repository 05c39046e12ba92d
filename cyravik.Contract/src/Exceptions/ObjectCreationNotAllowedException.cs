using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if creating an object is not allowed.
	/// </summary>
	[Serializable]
	public class ObjectCreationNotAllowedException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of session user.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public ObjectCreationNotAllowedException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
