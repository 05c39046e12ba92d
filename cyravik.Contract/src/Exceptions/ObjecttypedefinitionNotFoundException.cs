using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if an object type definition is not found.
	/// </summary>
	[Serializable]
	public class ObjecttypedefinitionNotFoundException : dvBaseApplicationException
	{

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public ObjecttypedefinitionNotFoundException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
