using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if an invalid user name is entered during login.
	/// </summary>
	[Serializable]
	public class InvalidUserException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public InvalidUserException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
