using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when the web server can't access the document via http (Network error). No document is stored on server.
	/// </summary>
	[Serializable]
	public class NoDocumentStreamException : dvBaseApplicationException
	{

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public NoDocumentStreamException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
