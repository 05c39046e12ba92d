/*
 * Raises an application error whose localized text defaults to the WrongProductException message
 * resource. The constructor that takes a LocalizedServerMessage calls the base class directly;
 * every other overload chains into the four-argument constructor, which hands culture, method
 * name, resource and arguments to dvBaseApplicationException.
 */
using cyravik.Admin.Common;

namespace cyravik.Admin.Exceptions
{
	public class WrongProductException : dvBaseApplicationException
	{
		public WrongProductException(LocalizedServerMessage message) : base(message) { }

        /// <summary>
        /// The params values fill the placeholders of the default resource text.
        /// </summary>
        public WrongProductException(string methodName, params object[] args)
            : this(null, null, MessagesResources.WrongProductException, args)
        {
        }

        public WrongProductException(System.Globalization.CultureInfo culture, string methodName)
            : this(null, methodName, MessagesResources.WrongProductException, new object[] { })
        {
        }

        public WrongProductException()
            : this(null, null, MessagesResources.WrongProductException, new object[] { })
        {

        }

        public WrongProductException(string methodName, MessagesResources resource)
            : this(null, methodName, resource, new object[] { })
        {

        }

        public WrongProductException(string methodName, MessagesResources resource, params object[] args)
            : this(null, methodName, resource, args)
        {

        }

        /// <summary>
        /// This is the single path from the chained overloads to the base class.
        /// </summary>
        public WrongProductException(System.Globalization.CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(
            culture, methodName, resource, args)
        {
        }
	}
}
