using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a user account is expired.
	/// </summary>
	[Serializable]
	public class AccountExpiredException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public AccountExpiredException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
