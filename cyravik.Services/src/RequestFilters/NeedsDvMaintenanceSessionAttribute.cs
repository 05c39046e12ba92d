/*
 * Admits requests only when their session GUID resolves to a live maintenance session. The GUID
 * comes from the DTO's IRequiresMaintenanceSession property, or from the Sessionguid cookie when
 * that property is empty. The session is then refreshed, stored under ITEM_USERSESSION and
 * mirrored into a ServiceStack session. Every failure path, including exceptions during the
 * lookup, ends the response with 401.
 */
using System;
using cyravik.Contract.Interfaces;
using cyravik.Services.Maintenance;
using cyravik.Services.ServerEvents;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Web;
using log4net;

namespace cyravik.Services.RequestFilters
{
	/// <summary>
	/// IHasRequestFilter Used to check if requests for the marked operations have a valid maintenance session.
	/// </summary>
	internal class NeedsDvMaintenanceSessionAttribute : Attribute, IHasRequestFilter
    {
		#region Implementation of IRequestFilterBase
		IRequestFilterBase IRequestFilterBase.Copy()
		{
            return (IHasRequestFilter)MemberwiseClone();
		}
		#endregion

		#region Implementation of IHasRequestFilter

		#pragma warning disable 1591
		/// <summary>
		/// Lower than the priorities of 2 and 3 used by the rights filters, which read
		/// ITEM_USERSESSION as set here.
		/// </summary>
		public int Priority => 0;
		#pragma warning restore 1591

		private readonly ILog _log = LogManager.GetLogger("cyravik.Server.Maintenance");

        /// <summary>
        /// Method for checking if the incoming request has a session GUID linked to a running maintenance session
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="requestDto"></param>
		#pragma warning disable 1591
		public void RequestFilter(IRequest req, IResponse res, object requestDto)
		{
			var sessionSecuredRequest = requestDto as IRequiresMaintenanceSession;
			// The cookie is only a fallback: a non-empty GUID on the DTO wins. An unparsable
			// cookie leaves the GUID as Guid.Empty, which is still passed to the refresh below.
			if (sessionSecuredRequest == null || sessionSecuredRequest.SessionGuid == Guid.Empty)
			{
				if (req.Cookies.ContainsKey("Sessionguid"))
				{
					var guid = Guid.Empty;
					if (sessionSecuredRequest != null && Guid.TryParse(req.Cookies["Sessionguid"].Value, out guid))
						sessionSecuredRequest.SessionGuid = guid;
				}
			}

			if (sessionSecuredRequest != null)
			{
				try
				{
					var businessMaintenanceUserManagement = new BusinessMaintenanceUserManagement();
					// A null result means no running session matched and leads to the 401 branch
					// below.
					var maintenanceSession = businessMaintenanceUserManagement.RefreshMaintenanceSession(sessionSecuredRequest.SessionGuid);
					if (maintenanceSession != null)
					{
						req.Items["ITEM_USERSESSION"] = maintenanceSession;

                        //Save session with unified custom session format
						var serviceStackMaintenanceUserSession = new ServiceStackMaintenanceUserSession
						{
							UserName = maintenanceSession.SessionGuid.ToString(),
							UserAuthId = maintenanceSession.SessionGuid.ToString(),
							IsAuthenticated = true
						};
						// The ServiceStack session uses the GUID as both user name and auth id and
						// expires after a fixed 20 minutes, independent of the maintenance
						// session's own lifetime.
						req.SaveSession(serviceStackMaintenanceUserSession, TimeSpan.FromMinutes(20));
					}
					else
					{
						res.StatusCode = 401;
						res.StatusDescription = "No valid session GUID passed to process this request.";
						res.End();
						_log.DebugFormat("Tried to call operation {0} with an invalid session ID: {1}", req.OperationName, sessionSecuredRequest.SessionGuid);
					}
				}
				catch (Exception ex)
				{
					// A failed lookup is reported to the caller as unauthorized, while the
					// exception itself goes only to the error log.
					res.StatusCode = 401;
					res.StatusDescription = "An error occurred while checking the session";
					res.End();
					_log.Error(string.Format("An error occurred while checking the session for operation {0}", req.OperationName), ex);
				}
            }
            else
            {
                res.StatusCode = 401;
                res.StatusDescription = "No valid session GUID passed to process this request.";
                res.End();
                _log.WarnFormat("Tried to access a protected operation without session: {0}", req.OperationName);
            }
        }
		#pragma warning restore 1591

		#endregion
	}
}
