using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a xsl transformation can't be done.
	/// </summary>
	[Serializable]
	public class StylesheetException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public StylesheetException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
