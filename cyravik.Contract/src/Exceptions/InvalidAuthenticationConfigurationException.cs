using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when API can't read authentication configuration from database.
	/// </summary>
	[Serializable]
	public class InvalidAuthenticationConfigurationException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public InvalidAuthenticationConfigurationException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
		}
	}
}
