/*
 * Raises an application error whose localized text comes from the
 * ServiceAccountAlreadyExistsException message resource unless the caller gives another one. Every
 * constructor except the LocalizedServerMessage one chains into the four-argument constructor,
 * which passes culture, method name, resource key and format arguments to
 * dvBaseApplicationException.
 */
using cyravik.Admin.Common;

namespace cyravik.Admin.Exceptions
{
    public class ServiceAccountAlreadyExistsException : dvBaseApplicationException
    {
        /// <summary>
        /// Wraps a localized message that is already built, so no resource lookup happens here.
        /// </summary>
        public ServiceAccountAlreadyExistsException(LocalizedServerMessage message) : base(message) { }

        public ServiceAccountAlreadyExistsException(string methodName, params object[] args)
            : this(null, null, MessagesResources.ServiceAccountAlreadyExistsException, args)
        {
        }

        public ServiceAccountAlreadyExistsException(System.Globalization.CultureInfo culture, string methodName)
            : this(null, methodName, MessagesResources.ServiceAccountAlreadyExistsException, new object[] { })
        {
        }

        /// <summary>
        /// Chains with null culture, null method name and an empty argument array.
        /// </summary>
        public ServiceAccountAlreadyExistsException()
            : this(null, null, MessagesResources.ServiceAccountAlreadyExistsException, new object[] { })
        {

        }

        public ServiceAccountAlreadyExistsException(string methodName, MessagesResources resource)
            : this(null, methodName, resource, new object[] { })
        {

        }

        public ServiceAccountAlreadyExistsException(string methodName, MessagesResources resource, params object[] args)
            : this(null, methodName, resource, args)
        {

        }

        /// <summary>
        /// Apart from the message constructor, this is the only constructor that calls the base
        /// class, and it passes null culture and method name on unchanged.
        /// </summary>
        public ServiceAccountAlreadyExistsException(System.Globalization.CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(
            culture, methodName, resource, args)
        {
        }
    }
}
