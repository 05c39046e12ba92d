using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when only the object type is used by a record and tries to delete the object type.
	/// </summary>
	[Serializable]
	public class DeleteObjecttypeException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public DeleteObjecttypeException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
