/*
 * Raises an application error for service installation steps. Its default message resource is
 * ServiceInstallationException_ConfigureService, which is used by each overload that takes no
 * resource. The constructor that takes a LocalizedServerMessage goes directly to the base class;
 * all other overloads chain into the four-argument constructor, which forwards culture, method
 * name, resource and arguments to dvBaseApplicationException.
 */
using cyravik.Admin.Common;

namespace cyravik.Admin.Exceptions
{
    public class ServiceInstallationException : dvBaseApplicationException
    {
        public ServiceInstallationException(LocalizedServerMessage message) : base(message) { }

        /// <summary>
        /// The params arguments fill the placeholders of the default configure-service resource.
        /// </summary>
        public ServiceInstallationException(string methodName, params object[] args)
            : this(null, null, MessagesResources.ServiceInstallationException_ConfigureService, args)
        {
        }

        public ServiceInstallationException(System.Globalization.CultureInfo culture, string methodName)
            : this(null, methodName, MessagesResources.ServiceInstallationException_ConfigureService, new object[] { })
        {
        }

        public ServiceInstallationException()
            : this(null, null, MessagesResources.ServiceInstallationException_ConfigureService, new object[] { })
        {

        }

        /// <summary>
        /// Use this overload to report a different installation resource key without format
        /// arguments.
        /// </summary>
        public ServiceInstallationException(string methodName, MessagesResources resource)
            : this(null, methodName, resource, new object[] { })
        {

        }

        public ServiceInstallationException(string methodName, MessagesResources resource, params object[] args)
            : this(null, methodName, resource, args)
        {

        }

        /// <summary>
        /// Culture and method name may arrive as null from the shorter overloads and are passed on
        /// as they are.
        /// </summary>
        public ServiceInstallationException(System.Globalization.CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(
            culture, methodName, resource, args)
        {
        }
    }
}
