using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if requested object can't be found in the database.
	/// </summary>
	[Serializable]
	public class ObjectNotFoundException : dvBaseApplicationException
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of session user.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public ObjectNotFoundException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }

	}
}
