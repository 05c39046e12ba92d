/*
 * Wraps a causing exception as InnerException under a message the caller supplies.
 */
using System;

namespace cyravik.Contract.Exceptions
{
    public class dvUnitOfWorkException : Exception
    {
        public dvUnitOfWorkException(string message, Exception ex):base(message, ex)
        {
        }
    }
}
