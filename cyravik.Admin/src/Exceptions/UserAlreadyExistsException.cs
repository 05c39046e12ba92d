/*
 * Raises an application error whose localized text defaults to the UserAlreadyExistsException
 * message resource. The constructor that takes a LocalizedServerMessage calls the base class
 * directly; every other overload chains into the four-argument constructor, which forwards
 * culture, method name, resource key and format arguments to dvBaseApplicationException.
 */
using cyravik.Admin.Common;

namespace cyravik.Admin.Exceptions
{
    public class UserAlreadyExistsException : dvBaseApplicationException
    {
        /// <summary>
        /// Wraps a localized message that was built elsewhere.
        /// </summary>
        public UserAlreadyExistsException(LocalizedServerMessage message) : base(message) { }

        public UserAlreadyExistsException(string methodName, params object[] args)
            : this(null, null, MessagesResources.UserAlreadyExistsException, args)
        {
        }

        public UserAlreadyExistsException(System.Globalization.CultureInfo culture, string methodName)
            : this(null, methodName, MessagesResources.UserAlreadyExistsException, new object[] { })
        {
        }

        /// <summary>
        /// Uses the default resource with null culture, null method name and no format arguments.
        /// </summary>
        public UserAlreadyExistsException()
            : this(null, null, MessagesResources.UserAlreadyExistsException, new object[] { })
        {
            
        }

        public UserAlreadyExistsException(string methodName, MessagesResources resource)
            : this(null, methodName, resource, new object[] { })
        {

        }

        public UserAlreadyExistsException(string methodName, MessagesResources resource, params object[] args)
            : this(null, methodName, resource, args)
        {
            
        }

        /// <summary>
        /// Every chained overload reaches the base class through this constructor, with nulls
        /// passed on unchanged.
        /// </summary>
        public UserAlreadyExistsException(System.Globalization.CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base (
            culture, methodName, resource, args)
        {
        }
    }
}
