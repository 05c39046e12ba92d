/*
 * Authenticates import API calls using the credentials carried on the request DTO. If the DTO
 * implements IRequiresDvImportAccount, its user name, password and system reference are checked
 * together with the caller's parsed IP address inside a unit-of-work scope. A matching import user
 * is stored under ITEM_IMPORTUSER for later handlers. Any other DTO, or a failed check, ends the
 * response with 401.
 */
using System;
using System.Net;
using cyravik.Contract.Interfaces;
using cyravik.Data.Dal;
using cyravik.Services.BatchImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using ServiceStack;
using ServiceStack.Web;
using log4net;

namespace cyravik.Services.RequestFilters
{
	/// <summary>
	/// IHasRequestFilter Used to check if requests for the marked operations were passed on with valid import user credentials.
	/// </summary>
	internal class NeedsDvImportUserAttribute : Attribute, IHasRequestFilter
	{
        /// <summary>
        /// Opens the data session for the credential check. Copies made by MemberwiseClone share
        /// this same instance.
        /// </summary>
        public IUnitOfWork UnitOfWork { get; set; }
        #region Implementation of IRequestFilterBase
        IRequestFilterBase IRequestFilterBase.Copy()
		{
            return (IHasRequestFilter)MemberwiseClone();
		}
		#endregion

		#region Implementation of IHasRequestFilter

		#pragma warning disable 1591
		public int Priority => 0;
		#pragma warning restore 1591
        
		ILog _log = LogManager.GetLogger("cyravik.Server.ImportAPI");

        /// <summary>
        /// Method for checking if the incoming request was passed on with valid import user credentials
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="requestDto"></param>
		#pragma warning disable 1591
		public void RequestFilter(IRequest req, IResponse res, object requestDto)
		{
			// Parsed before the DTO check so the caller's address is part of the credential
			// lookup, alongside the user name and password.
			IPAddress remoteIpAddr = IpAddressHelper.GetIpAddressFromString(req.RemoteIp);
			if (requestDto is IRequiresDvImportAccount requiresDvImportAccount)
			{
				Batchimportusers activeImportUser = null;
				UnitOfWorkHelpers.Run(UnitOfWork, _session =>
				{
					var businessImportAdmin = new BusinessBatchImportUserManagement(_session);

					activeImportUser = businessImportAdmin.CheckImportUser(requiresDvImportAccount.UserName,
						requiresDvImportAccount.Password, requiresDvImportAccount.SystemReference, remoteIpAddr);
				});
                // A null result covers every rejected credential set, so the caller gets the same
                // status text whichever field failed.
                if (activeImportUser != null)
                {
                    req.Items["ITEM_IMPORTUSER"] = activeImportUser;
                }
                else
                {
                    res.StatusCode = 401;
                    res.StatusDescription = "No valid import user passed to process this request.";
                    res.End();
                    _log.DebugFormat("Tried to call operation {0} with an invalid import API user: {1}", req.OperationName, requiresDvImportAccount.UserName);
                }
			}
			else
			{
				// DTOs without import account fields are refused outright, so an operation marked
				// with this attribute can only be reached through a DTO that implements the
				// interface.
				res.StatusCode = 401;
				res.StatusDescription = "No valid import API account passed to process this request.";
				res.End();
				_log.WarnFormat("Tried to access a protected ImportAPI operation without account: {0}", req.OperationName);
			}
		}
		#pragma warning restore 1591

		#endregion
	}
}
