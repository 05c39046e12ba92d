/*
 * Raises an application error whose localized text defaults to the ServiceControlException message
 * resource. The constructor that takes a LocalizedServerMessage goes straight to the base class;
 * every other overload chains into the four-argument one, which gives culture, method name,
 * resource and format arguments to dvBaseApplicationException.
 */
using cyravik.Admin.Common;

namespace cyravik.Admin.Exceptions
{
    public class ServiceControlException : dvBaseApplicationException
    {
        /// <summary>
        /// Uses a message that is already localized, without a resource lookup.
        /// </summary>
        public ServiceControlException(LocalizedServerMessage message) : base(message) { }

        public ServiceControlException(string methodName, params object[] args)
            : this(null, null, MessagesResources.ServiceControlException, args)
        {
        }

        public ServiceControlException(System.Globalization.CultureInfo culture, string methodName)
            : this(null, methodName, MessagesResources.ServiceControlException, new object[] { })
        {
        }

        public ServiceControlException()
            : this(null, null, MessagesResources.ServiceControlException, new object[] { })
        {

        }

        /// <summary>
        /// Lets the caller choose another resource key, with an empty argument array.
        /// </summary>
        public ServiceControlException(string methodName, MessagesResources resource)
            : this(null, methodName, resource, new object[] { })
        {

        }

        public ServiceControlException(string methodName, MessagesResources resource, params object[] args)
            : this(null, methodName, resource, args)
        {

        }

        /// <summary>
        /// Every chained overload ends here before reaching the base class.
        /// </summary>
        public ServiceControlException(System.Globalization.CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(
            culture, methodName, resource, args)
        {
        }
    }
}
