/*
 * Saves an object sent as a DTO, either creating it (id 0) or updating an existing one. Extended
 * attributes are first stamped with the object id and their key, an existing object is
 * write-locked, and the mapped entity is saved through a business connector built on the unit of
 * work's session. The lock is released in a finally block. After a successful save, XML template
 * processing runs with the new-object switch taken from the request, and the object background
 * task is triggered at the end, also when no object was sent.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using log4net;
using ServiceStack;
using System;
using System.Data;
using System.Web;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.History;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.ObjectFunctions
{
    public class SetObjectService : dvBaseSessionSecuredService
    {
        public object Post(SetObject request)
        {
            var response = new SetObjectResponse();
            int requestObjectId = 0;
            bool baseObjectIsNew = false;
            int resultObjectId = 0;
            int resultObjectTypeId = 0;

            if (request.ObjectToSave != null)
            {
                requestObjectId = request.ObjectToSave.Objectid;
                // An id of 0 marks a new object; it decides both the locking below and the
                // BaseObjectIsNew switch for templates.
                baseObjectIsNew = requestObjectId == 0;

                // Each extended attribute is tied to the object id and to the type definition
                // given by its dictionary key before the DTO is mapped to an entity.
                foreach (int key in request.ObjectToSave.ExA.Keys)
                {
                    dtoExtendedattributes item = request.ObjectToSave.ExA[key];
                    item.Object = request.ObjectToSave.Objectid;
                    item.Objecttypedefinition = key;
                }


                // Only existing objects are locked; for a new object the finally block releases id
                // 0.
                if (!baseObjectIsNew)
                {
                    ObjectBackgroundTask.AddWriteLock(this, requestObjectId);
                }

                try
                {
                    UnitOfWorkHelpers.Run(UnitOfWork, _session =>
                    {
                        Data.Dal.Objects d = StaticObjects.AutoMapperInstance.Map<dtoObjects, Data.Dal.Objects>(request.ObjectToSave);
                        string docUploadGuid = null;
                        // The business connector is created by hand on this session with the
                        // validated request context and this service, and the save may return an
                        // upload id that is passed back in the response.
                        BusinessConnector businessConnector = new BusinessConnector(_session, ActiveUserSession, ValidatedRequestContext, this);
                        var savedObj = businessConnector.ObjectFunctions.SetObject(d, request.VersionOriginalFilename, request.VersionComment, null, request.VersionExternalMetadata, request.VersionNumber, out docUploadGuid);
                        response.SavedObject = StaticObjects.AutoMapperInstance.Map<Data.Dal.Objects, dtoObjects>(savedObj);

                        resultObjectId = savedObj.Objectid;
                        resultObjectTypeId = savedObj.Objecttype;
                        response.DocUploadGuid = docUploadGuid;
                    }, IsolationLevel.ReadUncommitted);
                }
                finally
                {
                    ObjectBackgroundTask.RemoveWriteLock(requestObjectId);
                }

                // Template processing runs only after a save that produced an id, outside the unit
                // of work.
                if (resultObjectId > 0)
                {
                    XmlTemplateProcessor.XmlTemplateProcessingInstruction parameter = new XmlTemplateProcessor.XmlTemplateProcessingInstruction()
                    {
                        ObjectId = resultObjectId,
                        ObjectTypeId = resultObjectTypeId,
                        BaseObjectIsNew = baseObjectIsNew
                    };
                    XmlTemplateProcessor xmlTemplateProcessor = new XmlTemplateProcessor(ActiveUserSession, parameter);
                    xmlTemplateProcessor.ProcessTemplates();
                }
            }
            // Reached only when nothing above threw, so a failed save does not trigger the
            // background task.
            ObjectBackgroundTask.TriggerObjectBackgroundTask();
            return response;
        }
    }
}
