using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if an invalid system reference, e.g. for creating a subfolder below a folder of another archive.
	/// </summary>
	[Serializable]
	public class InvalidSystemReferenceException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public InvalidSystemReferenceException(string userName, LocalizedServerMessage message)
			:base(userName, message)
		{
		}
	}
}
