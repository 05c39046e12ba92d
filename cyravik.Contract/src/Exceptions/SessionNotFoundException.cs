using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when the requested session is not available currently.
	/// </summary>
	[Serializable]
	public class SessionNotFoundException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public SessionNotFoundException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
