using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if the plugin code throws an exception or if plugin returns an invalid object.
	/// </summary>
	[Serializable]
	public class LoginRejectedException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public LoginRejectedException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
