/*
 * Raises an application error whose localized text defaults to the WrongPasswordException message
 * resource. The constructor that takes a LocalizedServerMessage calls the base class directly;
 * every other overload chains into the four-argument constructor, which hands culture, method
 * name, resource and arguments to dvBaseApplicationException.
 */
using cyravik.Admin.Common;

namespace cyravik.Admin.Exceptions
{
	public class WrongPasswordException : dvBaseApplicationException
	{
		public WrongPasswordException(LocalizedServerMessage message) : base(message) { }

        public WrongPasswordException(string methodName, params object[] args)
            : this(null, null, MessagesResources.WrongPasswordException, args)
        {
        }

        public WrongPasswordException(System.Globalization.CultureInfo culture, string methodName)
            : this(null, methodName, MessagesResources.WrongPasswordException, new object[] { })
        {
        }

        /// <summary>
        /// Uses the default resource with null culture, null method name and an empty argument
        /// array.
        /// </summary>
        public WrongPasswordException()
            : this(null, null, MessagesResources.WrongPasswordException, new object[] { })
        {

        }

        public WrongPasswordException(string methodName, MessagesResources resource)
            : this(null, methodName, resource, new object[] { })
        {

        }

        public WrongPasswordException(string methodName, MessagesResources resource, params object[] args)
            : this(null, methodName, resource, args)
        {

        }

        /// <summary>
        /// All of the chained overloads end here.
        /// </summary>
        public WrongPasswordException(System.Globalization.CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(
            culture, methodName, resource, args)
        {
        }
	}
}
