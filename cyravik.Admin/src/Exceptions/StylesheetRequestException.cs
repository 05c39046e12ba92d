/*
 * Raises an application error whose localized text defaults to the StylesheetRequestException
 * message resource. Apart from the constructor that takes a LocalizedServerMessage, which goes
 * directly to the base class, every overload chains into the four-argument constructor, which
 * passes culture, method name, resource and format arguments to dvBaseApplicationException.
 */
using cyravik.Admin.Common;

namespace cyravik.Admin.Exceptions
{
	public class StylesheetRequestException : dvBaseApplicationException
	{
		/// <summary>
		/// Takes a message that is already localized instead of a resource key.
		/// </summary>
		public StylesheetRequestException(LocalizedServerMessage message) : base(message) { }

        public StylesheetRequestException(string methodName, params object[] args)
            : this(null, null, MessagesResources.StylesheetRequestException, args)
        {
        }

        public StylesheetRequestException(System.Globalization.CultureInfo culture, string methodName)
            : this(null, methodName, MessagesResources.StylesheetRequestException, new object[] { })
        {
        }

        public StylesheetRequestException()
            : this(null, null, MessagesResources.StylesheetRequestException, new object[] { })
        {

        }

        public StylesheetRequestException(string methodName, MessagesResources resource)
            : this(null, methodName, resource, new object[] { })
        {

        }

        /// <summary>
        /// Any resource key can be supplied together with its format arguments.
        /// </summary>
        public StylesheetRequestException(string methodName, MessagesResources resource, params object[] args)
            : this(null, methodName, resource, args)
        {

        }

        /// <summary>
        /// This is where all of the chained overloads reach dvBaseApplicationException.
        /// </summary>
        public StylesheetRequestException(System.Globalization.CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(
            culture, methodName, resource, args)
        {
        }
	}
}
