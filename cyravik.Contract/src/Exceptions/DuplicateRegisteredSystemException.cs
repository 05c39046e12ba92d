using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a new system name or alias already exists.
	/// </summary>
	[Serializable]
	public class DuplicateRegisteredSystemException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public DuplicateRegisteredSystemException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
