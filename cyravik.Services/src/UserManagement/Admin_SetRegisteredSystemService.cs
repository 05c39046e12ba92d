/*
 * Handles the admin-only Admin_SetRegisteredSystem request in two separate RunBusiness calls. The
 * first saves the registered system through the business layer and maps the admin group, admin
 * user and registered system into response DTOs. The second reads the saved result to write
 * event-log entries for the admin group and admin user and, if requested, to obtain an upload guid
 * for a template batch import.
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
using System.Collections.Concurrent;
using System.Data;
using System.Dynamic;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Contexts;
using System.Timers;


namespace cyravik.Services.UserManagement
{
    [NeedsAdminRights]
    public class Admin_SetRegisteredSystemService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SetRegisteredSystem request)
        {
            Admin_SetRegisteredSystemResponse response = new Admin_SetRegisteredSystemResponse();

            // Declared outside the lambdas so the second RunBusiness call can reuse the entities
            // and metadata strings produced by the first.
            BusinessRegisteredSystemsManagement.RegisteredSystemEntity operationResult = null;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                operationResult = _business.RegisteredSystemsManagement.SetRegisteredSystem(request);

                // The admin group and admin user are optional in the result and map to null when
                // absent. The registered system is always mapped.
                response.AdminGroup = operationResult.AdminGroup != null ? StaticObjects.AutoMapperInstance.Map<Objects, dtoObjects>(operationResult.AdminGroup) : null;
                response.AdminUser = operationResult.AdminUser != null ? StaticObjects.AutoMapperInstance.Map<Objects, dtoObjects>(operationResult.AdminUser) : null;
                response.RegisteredSystem = StaticObjects.AutoMapperInstance.Map<Registeredsystems, dtoRegisteredsystems>(operationResult.RegisteredSystem);
            }, IsolationLevel.ReadUncommitted);

            // The second RunBusiness call starts only after the first has returned. It is skipped
            // when no result was assigned, so no events are logged and no upload guid is created.
            if (operationResult != null)
            {
                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                     {
                         // An event is logged only when the business layer returned non-empty
                         // metadata for that object. The literal "INSERT" and 0 are passed through
                         // to the event logger as they stand.
                         if (!string.IsNullOrEmpty(operationResult.MetadataAdminGroup))
                         {
                             EventLogger.LogEvent(_session, operationResult.AdminGroup, 0, operationResult.MetadataAdminGroup, "INSERT", ActiveUserSession, dvEvent.EditObjectDetails);
                         }
                         if (!string.IsNullOrEmpty(operationResult.MetadataAdminUser))
                         {
                             EventLogger.LogEvent(_session, operationResult.AdminUser, 0, operationResult.MetadataAdminUser, "INSERT", ActiveUserSession, dvEvent.EditObjectDetails);
                         }
                         // The batch import is created for the registered system just saved, and
                         // its guid reaches the caller only through UploadGuid.
                         if (request.RetrieveGuidForTemplateUpload)
                         {
                             response.UploadGuid = _business.RegisteredSystemsManagement.CreateBatchImport(operationResult.RegisteredSystem);
                         }
                     }, IsolationLevel.ReadUncommitted);
            }
            return response;
        }
    }

}
