/*
 * A serializable exception type for a failed lookup plugin request; the constructor passes user
 * name and localized message to the base.
 */
using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    [Serializable()]
    public class LookupPluginRequestFailedException : dvBaseApplicationException
    {
        public LookupPluginRequestFailedException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
