using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when client does not have the requested batch import object.
	/// </summary>
	[Serializable]
	public class BatchImportNotFoundException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public BatchImportNotFoundException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
