/*
 * Raises an application error whose localized text defaults to the WeakPasswordException message
 * resource. The constructor that takes a LocalizedServerMessage calls the base class directly;
 * every other overload chains into the four-argument constructor, which hands culture, method
 * name, resource and arguments to dvBaseApplicationException.
 */
using cyravik.Admin.Common;

namespace cyravik.Admin.Exceptions
{
    public class WeakPasswordException : dvBaseApplicationException
    {
        /// <summary>
        /// Takes a message that is already localized, without a resource lookup.
        /// </summary>
        public WeakPasswordException(LocalizedServerMessage message) : base(message) { }

        public WeakPasswordException(string methodName, params object[] args)
            : this(null, null, MessagesResources.WeakPasswordException, args)
        {
        }

        public WeakPasswordException(System.Globalization.CultureInfo culture, string methodName)
            : this(null, methodName, MessagesResources.WeakPasswordException, new object[] { })
        {
        }

        public WeakPasswordException()
            : this(null, null, MessagesResources.WeakPasswordException, new object[] { })
        {

        }

        /// <summary>
        /// Replaces the default resource key and supplies no format arguments.
        /// </summary>
        public WeakPasswordException(string methodName, MessagesResources resource)
            : this(null, methodName, resource, new object[] { })
        {

        }

        public WeakPasswordException(string methodName, MessagesResources resource, params object[] args)
            : this(null, methodName, resource, args)
        {

        }

        public WeakPasswordException(System.Globalization.CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(
            culture, methodName, resource, args)
        {
        }
    }
}
