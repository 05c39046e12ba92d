using System;
using cyravik.Data.Dal;
using ServiceStack;
using ServiceStack.Web;
using log4net;

namespace cyravik.Services.RequestFilters
{
	/// <summary>
	/// IHasRequestFilter Used to check if requests for the marked operations have batch deletion administrator permissions.
	/// </summary>
	internal class NeedsBatchDeleteAdminRightsAttribute : Attribute, IHasRequestFilter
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
		/// Priority 2 runs this after the priority 0 session filters, which store the session under
		/// ITEM_USERSESSION.
		/// </summary>
		public int Priority => 2;
		#pragma warning restore 1591

		private readonly ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Method for checking if the incoming request has a session GUID linked to a running maintenance session and a flagged user session of type batch-deletion-admin
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="requestDto"></param>
		#pragma warning disable 1591
		public void RequestFilter(IRequest req, IResponse res, object requestDto)
		{
			// A missing key and a value of another type both end in 401 and return before the
			// rights flag is read.
			if (!(req.Items.TryGetValue("ITEM_USERSESSION", out var sessionItem) && sessionItem is Usersessions sessionSecuredRequest))
			{
				res.StatusCode = 401;
				res.StatusDescription = "No valid session GUID passed to process this request.";
				res.End();
				_log.Warn("Tried to access a protected operation without session.");
				return;
			}

			// The flag is numeric, and any non-zero value counts as batch deletion admin. A
			// refusal is sent as 401, not 403.
			if (sessionSecuredRequest.IsBatchDeletionAdmin == 0)
			{
				res.StatusCode = 401;
				res.StatusDescription = "You do not have the required batch deletion administration rights to process this operation.";
				res.End();
				_log.WarnFormat("Tried to access batch deletion administrative operation {0} as non-administrative user {1}", req.OperationName, sessionSecuredRequest.Userloginname);
            }
        }
		#pragma warning restore 1591

		#endregion
	}
}
