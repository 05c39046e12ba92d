using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a documents archive path is not found anymore. E.g. if the file is moved or deleted without Cyravik.
	/// </summary>
	[Serializable]
	public class ExternalReferenceNotFoundException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public ExternalReferenceNotFoundException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
		}
	}
}
