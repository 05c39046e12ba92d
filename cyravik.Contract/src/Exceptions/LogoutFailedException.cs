using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when log out operation is aborted.
	/// </summary>
	[Serializable]
	public class LogoutFailedException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public LogoutFailedException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
        }
    }
}
