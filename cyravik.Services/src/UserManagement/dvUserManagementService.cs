/*
 * Defines two session-related endpoints: one logs out a user session by its id, the other lists
 * active user sessions. Both read an optional global-admin flag from Request.Items, default it to
 * false when the item is absent, and pass it to the business layer inside a RunBusiness call. The
 * listing endpoint maps the sessions to DTOs and blanks fields according to whether the current
 * session is an admin. Non-admins lose most details, and admins still lose the session guid.
 */
using AutoMapper;
using Azure;
using CodeHollow.FeedReader;
using cyravik.Branding;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data;
using cyravik.Data.Dal;
using cyravik.Licensing;
using cyravik.Services.Common;
using cyravik.Services.History;
using cyravik.Services.RequestFilters;
using log4net;
using Microsoft.Graph.Models;
using Microsoft.Identity.Client;
using MimeKit;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using s2industries.ZUGFeRD;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Web;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Contexts;
using System.Timers;


namespace cyravik.Services.UserManagement
{
    [NeedsLocalAdminRights]
    public class LocalAdmin_UserLogoutService : dvBaseSessionSecuredService
    {
        public object Post(LocalAdmin_UserLogout request)
        {
            LocalAdmin_UserLogoutResponse response = new LocalAdmin_UserLogoutResponse();
            // The flag stays false unless the "ITEM_ISGLOBALADMIN" item exists. When present, its
            // value must be a boxed bool for the cast to succeed.
            var isAdmin = false;
            if (Request.Items.ContainsKey("ITEM_ISGLOBALADMIN"))
            {
                isAdmin = (bool)Request.Items["ITEM_ISGLOBALADMIN"];
            }
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // The business layer receives the global-admin flag with the target session id.
                _business.UserFunctions.LogOutUser(request.SessionId, isAdmin);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }



    [CanHaveAdminRights]
    public class GetActiveUsersessionsService : dvBaseSessionSecuredService
    {
        public object Get(GetActiveUsersessions request)
        {
            // GET delegates to POST, so both verbs produce the same response.
            return Post(request);
        }

        public object Post(GetActiveUsersessions request)
        {
            GetActiveUsersessionsResponse response = new GetActiveUsersessionsResponse();

            // This flag decides which sessions are fetched. ActiveUserSession.IsAdmin below
            // decides which fields are blanked, and the two can differ.
            var isAdmin = false;
            if (Request.Items.ContainsKey("ITEM_ISGLOBALADMIN"))
            {
                isAdmin = (bool)Request.Items["ITEM_ISGLOBALADMIN"];
            }

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // IncludeAllSystems comes from the caller and is passed through together with the
                // admin flag.
                var sessions = _business.UserFunctions.GetActiveUsersessions(request.IncludeAllSystems, isAdmin);
                response.Usersessions = StaticObjects.AutoMapperInstance.Map<IList<Usersessions>, List<dtoUsersessions>>(sessions);

                // IsAdmin == 0 marks a non-admin caller. Blanked fields are set to null, 0 or
                // DateTime.MinValue, because the DTO's DateTime fields cannot be null.
                if (ActiveUserSession.IsAdmin == 0)
                {
                    // hide some infos from non admin users
                    foreach (var session in response.Usersessions)
                    {
                        session.Hostip = null;
                        session.IsAdmin = 0;
                        session.Lastactivity = DateTime.MinValue;
                        session.Sessionguid = null;
                        session.Sessionstarted = DateTime.MinValue;
                        session.Sessiontype = 0;
                        session.UiCulture = null;
                    }
                }
                else
                {
                    // Admin callers see every other field, but the session guid is still cleared.
                    // As a result, neither branch returns session guids to any caller.
                    foreach (var session in response.Usersessions)
                    {
                        session.Sessionguid = null;
                    }
                }
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }

}
