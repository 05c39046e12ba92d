using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when trying to lock the first registered system.
	/// </summary>
	[Serializable]
	public class CannotLockFirstRegisteredSystemException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public CannotLockFirstRegisteredSystemException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
