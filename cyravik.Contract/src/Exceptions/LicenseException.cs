using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a license error occurs.
	/// </summary>
	[Serializable]
	public class LicenseException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public LicenseException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
