using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown when one keyword value is already taken.
	/// </summary>
	[Serializable]
    public class KeyValidationException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public KeyValidationException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }

        /// <summary>
        /// Object ID of the other object with the same key value (violator).
        /// </summary>
        public int DuplicateViolatorId { get; set; }
    }
}
