using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when there is an error executing a query.
	/// </summary>
	[Serializable]
	public class QueryException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public QueryException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
        }
    }
}
