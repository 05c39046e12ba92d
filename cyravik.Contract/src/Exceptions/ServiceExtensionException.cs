using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown for all error conditions generated within the service extension.
	/// </summary>
	[Serializable]
	public class ServiceExtensionException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public ServiceExtensionException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
