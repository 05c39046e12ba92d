using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when removing a note from the markup.
	/// </summary>
	[Serializable]
	public class InvalidOperationOnNoteException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public InvalidOperationOnNoteException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
