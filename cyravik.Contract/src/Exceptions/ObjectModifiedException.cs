using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a checkout object is changed by another user.
	/// </summary>
	[Serializable]
	public class ObjectModifiedException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public ObjectModifiedException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
		}
	}
}
