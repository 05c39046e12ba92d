using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// The exception is thrown when the rights do not allow the requested access.
	/// </summary>
	[Serializable]
	public class InsufficientAccessRightsException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public InsufficientAccessRightsException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
