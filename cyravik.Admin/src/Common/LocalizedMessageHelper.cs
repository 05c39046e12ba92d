/*
 * Builds LocalizedServerMessage values from the Messages resource set, using the MessagesResources
 * enum name as the resource key. Each text is fetched once for the invariant culture and once for
 * a requested culture, then tagged with the calling method's name. The overloads without a culture
 * use the invariant culture for both lookups.
 */
using cyravik.Admin.Exceptions;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

namespace cyravik.Admin.Common
{
	internal class LocalizedMessageHelper
	{
        private static ResourceManager _msgResourceManager = new ResourceManager("cyravik.Admin.Resources.Messages", Assembly.GetExecutingAssembly());

        /// <summary>
        /// An empty culture name gives the invariant culture, so Message always holds the neutral
        /// resource text.
        /// </summary>
        private static CultureInfo _defaultCultureInfo = new CultureInfo("");

		public static LocalizedServerMessage GetMessage(string methodName, MessagesResources resource)
		{
			return GetMessage(_defaultCultureInfo, methodName, resource);
		}

		public static LocalizedServerMessage GetMessage(string methodName, MessagesResources resource, params object[] args)
		{
			return GetMessage(_defaultCultureInfo, methodName, resource, args);
		}

		public static LocalizedServerMessage GetMessage(CultureInfo culture, string methodName, MessagesResources resource)
		{
            LocalizedServerMessage messageResult = new LocalizedServerMessage
            {
                Message = _msgResourceManager.GetString(resource.ToString(), _defaultCultureInfo),
                LocalizedMessage = _msgResourceManager.GetString(resource.ToString(), culture),
                Method = methodName
            };
            return messageResult;
		}

		/// <summary>
		/// The same args fill both texts. GetString returns null for a missing key, and
		/// string.Format throws on a null format, so an unknown key fails here instead of yielding
		/// null texts.
		/// </summary>
		public static LocalizedServerMessage GetMessage(CultureInfo culture, string methodName, MessagesResources resource, params object[] args)
		{
			LocalizedServerMessage messageResult = new LocalizedServerMessage
			{ 
                Message = string.Format(_msgResourceManager.GetString(resource.ToString(), _defaultCultureInfo), args),
                LocalizedMessage = string.Format(_msgResourceManager.GetString(resource.ToString(), culture), args),
                Method=methodName
			};
			return messageResult; 
		}
	}
    public class LocalizedServerMessage
    {
        public string Message { get; set; }
        public string LocalizedMessage { get; set; }
        public string Method { get; set; }
    }
}
