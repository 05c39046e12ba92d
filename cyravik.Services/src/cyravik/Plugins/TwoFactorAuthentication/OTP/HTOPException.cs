/*
 * Exception type the OTP plugin throws when an enrolment is refused or missing. Each constructor,
 * including the serialization one, only forwards to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Plugins.TwoFactorAuthentication.OTP
{
    public class HTOPException : Exception
    {
        public HTOPException()
            : base()
        {
        }

        public HTOPException(string message)
            : base(message)
        {
        }

        public HTOPException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public HTOPException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
