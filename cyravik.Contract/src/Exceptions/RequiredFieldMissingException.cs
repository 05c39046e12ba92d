using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a mandatory key value has an empty value.
	/// </summary>
	[Serializable]
	public class RequiredFieldMissingException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public RequiredFieldMissingException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
