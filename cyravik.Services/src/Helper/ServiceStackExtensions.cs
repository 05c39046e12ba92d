/*
 * Extension methods on a ServiceStack request that build service paths, read the user session
 * stored in the request items and expose product settings such as colors and version. The color,
 * path and version methods read global settings or the assembly rather than the request itself.
 */
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.UserManagement;
using ServiceStack.Web;

namespace cyravik.Services.Helper
{
	public static class ServiceStackExtensions
	{
		public static string GetDvBasePath(this IRequest request, string relativeUrl)
		{
			// With alias app, ~/login becomes /app/services/login; null or empty input gives an
			// empty string, and a path without ~ is returned as given.
			string basePath = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";
			if (string.IsNullOrEmpty(relativeUrl)) return string.Empty;

			if (relativeUrl.StartsWith("~"))
			{
				return basePath + relativeUrl.Substring(1);
			}
			else
				return relativeUrl;
		}

		public static Usersessions GetActiveUserSession(this IRequest request)
		{
			if (request.Items.ContainsKey("ITEM_USERSESSION"))
			{
				// Both a missing key and an item of another type give null.
				var session = request.Items["ITEM_USERSESSION"] as Usersessions;
				return session;
			}
			return null;
		}

		public static string GetRegisteredSystemName(this IRequest request)
		{
			if (request.Items.ContainsKey("ITEM_USERSESSION"))
			{
				var session = request.Items["ITEM_USERSESSION"] as Usersessions;
				string systemName = string.Empty;
				// Looks the system name up in a separate unit of work at ReadUncommitted, keyed by
				// the session's Systemreference.
				UnitOfWorkHelpers.Run(new UnitOfWork(), _session => {
					var mgr = new BusinessRegisteredSystemsManagement(_session);
					systemName = mgr.RegisteredSystemsList[session.Systemreference].Systemname;
				}, System.Data.IsolationLevel.ReadUncommitted);
				return systemName;
			}
			return null;
		}

		public static string GetProductColor1(this IRequest request)
        {
			var color = StaticObjects.CurrentSettings.CurrentBaseSettings.Color1;
			// A leading # is dropped, so #1A2B3C becomes 1A2B3C; a value without # is returned as
			// is.
			if (color.StartsWith("#"))
			{
				color = color.Substring(1);
			}
            return color;
		}

		public static string GetProductColor2(this IRequest request)
		{
			var color = StaticObjects.CurrentSettings.CurrentBaseSettings.Color2;
			if (color.StartsWith("#"))
			{
				color = color.Substring(1);
			}
			return color;
		}

		public static string GetProductVersion(this IRequest request)
		{
			// Reports the version of the assembly holding this code, not of the calling
			// application.
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
	}
}
