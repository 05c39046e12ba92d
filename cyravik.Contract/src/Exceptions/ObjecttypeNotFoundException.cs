using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception if no object type is found in current document.
	/// </summary>
	[Serializable]
	public class ObjecttypeNotFoundException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public ObjecttypeNotFoundException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
		}
	}
}
