using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a wrong user name or password so is entered at login.
	/// </summary>
	[Serializable]
	public class InvalidUserLoginException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public InvalidUserLoginException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
		}
	}
}
