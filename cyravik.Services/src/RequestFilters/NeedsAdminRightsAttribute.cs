using System;
using cyravik.Data.Dal;
using ServiceStack;
using ServiceStack.Web;
using log4net;

namespace cyravik.Services.RequestFilters
{
	/// <summary>
	/// IHasRequestFilter Used to check if requests for the marked operations have local or global administration permissions.
	/// </summary>
	internal class NeedsAdminRightsAttribute : Attribute, IHasRequestFilter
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
		/// Priority 1 runs this after the priority 0 session filters and before the rights filters
		/// at priorities 2 and 3.
		/// </summary>
		public int Priority => 1;
		#pragma warning restore 1591

		private readonly ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Method for checking if the incoming request has a session GUID linked to a running maintenance session and a flagged user session of local or global administrator type
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="requestDto"></param>
		#pragma warning disable 1591
		public void RequestFilter(IRequest req, IResponse res, object requestDto)
		{
			// A missing key and a value of another type both end in 401 and return before the
			// admin flag is read.
			if (!(req.Items.TryGetValue("ITEM_USERSESSION", out var sessionItem) && sessionItem is Usersessions sessionSecuredRequest))
			{
				res.StatusCode = 401;
				res.StatusDescription = "No valid session GUID passed to process this request.";
				res.End();
				_log.Warn("Tried to access a protected operation without session.");
				return;
			}

			// Only the boolean IsGlobalAdmin flag is checked here. A refusal is sent as 401, and
			// the log records the numeric user ID.
			if (!sessionSecuredRequest.IsGlobalAdmin)
			{
				res.StatusCode = 401;
				res.StatusDescription = "You do not have the required administration rights to process this operation.";
				res.End();
				_log.WarnFormat("Tried to access an administrative operation {0} as non-administrative user ID {1}", req.OperationName, sessionSecuredRequest.User);
            }
        }
		#pragma warning restore 1591

		#endregion
	}
}
