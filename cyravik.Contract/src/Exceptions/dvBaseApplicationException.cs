using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// All exceptions used in Contract derive from this base exception.
    /// </summary>
    [Serializable()]
    public class dvBaseApplicationException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Message thrown on the client.</param>
        public dvBaseApplicationException(string userName, LocalizedServerMessage message)
            : base(message?.LocalizedMessage ?? "No message text was set.")
        {
            // The raw message object is kept as given, even when null, so callers must null-check
            // LocalizedServerMessage; only the Exception.Message text falls back to a fixed
            // default.
            this._userName = userName;
            this._localizedServerMessage = message;
        }

        /// <summary>
        /// Set only in the constructor and exposed read-only, so neither value changes after the
        /// exception is thrown.
        /// </summary>
        private string _userName;
        private LocalizedServerMessage _localizedServerMessage;

        /// <summary>
        /// Name of the session owner thrown this exception.
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
        }

        /// <summary>
        /// Message thrown on the client.
        /// </summary>
        public LocalizedServerMessage LocalizedServerMessage
        {
            // May return null when the exception was built without a message.
            get
            {
                return this._localizedServerMessage;
            }
        }
    }
}
