using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if the workflow model is invalid.
	/// </summary>
	[Serializable]
	public class InvalidTaskDefinitionException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public InvalidTaskDefinitionException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
		}
	}
}
