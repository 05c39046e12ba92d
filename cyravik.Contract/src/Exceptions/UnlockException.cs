using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown during an unlock operation if user has no privileges.
	/// </summary>
	[Serializable]
	public class UnlockException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public UnlockException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
