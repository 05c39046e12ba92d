using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a document operation is not allowed. 
	/// E.g. delete document, if it is the only available version.
	/// </summary>
	[Serializable]
	public class InvalidDocumentOperationException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public InvalidDocumentOperationException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
