using System.Collections.Generic;
using System.Data;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Services.Common;
using cyravik.Contract.Dto;
using cyravik.Services.RequestFilters;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.BatchImportAPI;

namespace cyravik.Services.ObjectFunctions
{
    [SupportsRequestContext]
    public class SetObjectPropertiesService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Handles a SetObjectProperties post. Inside one unit of work at read-uncommitted
        /// isolation, it rebuilds the object from the sent property list, write-locks it if it
        /// already exists, and saves it. It then fills the response with the refreshed properties,
        /// the chain of parent objects and an upload guid. After the unit of work, the write lock
        /// is released, XML templates are processed for the saved object, and background tasks are
        /// triggered.
        /// </summary>
        public object Post(SetObjectProperties request)
        {
            SetObjectPropertiesResponse response = new SetObjectPropertiesResponse();

            int requestObjectId = 0;
            bool isNewObject = false;
            int resultObjectId = 0;
            int resultObjectTypeId = 0;

            try
            {
                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                    {
                        string docUploadGuid = null;

                        Data.Dal.Objects o = _business.Browsing.GetObjectFromPropertyList(this, request.ObjectPropertyList);

                        requestObjectId = o.Objectid;
                        // Object id 0 marks a new object, which gets no write lock here. The flag
                        // is passed on to template processing later.
                        isNewObject = requestObjectId == 0;

                        if (!isNewObject)
                        {
                            ObjectBackgroundTask.AddWriteLock(this, requestObjectId);
                        }

                        // The saved object's id and type are copied to locals outside the lambda,
                        // so template processing can use them after the unit of work ends.
                        var modifiedObj = _business.ObjectFunctions.SetObject(o,
                            request.VersionOriginalFilename, request.VersionComment,
                            null, request.VersionExternalMetadata, request.VersionNumber,
                            out docUploadGuid);

                        resultObjectId = modifiedObj.Objectid;
                        resultObjectTypeId = modifiedObj.Objecttype;

                        //create object properties response
                        response.ObjectPropertyList = _business.Browsing
                            .GetObjectPropertyList(modifiedObj,
                            Contract.Operations.Browsing.GetObjectProperties.RequestPurpose.DataView);

                        //create object parent list
                        if (modifiedObj != null)
                        {
                            // The path lookup yields the ancestors from Abspath; appending the
                            // object itself makes the list end with the saved object.
                            var parents = _business.Browsing.GetObjectsForPath(modifiedObj.Abspath);
                            parents.Add(modifiedObj);
                            response.ObjectPathElements = StaticObjects.AutoMapperInstance
                                .Map<IList<Data.Dal.Objects>, IList<dtoObjectsBase>>(parents);
                        }

                        response.DocUploadGuid = docUploadGuid;

                    }, IsolationLevel.ReadUncommitted);
            }
            finally
            {
                // Runs even if the business call throws. requestObjectId is still 0 for a new
                // object, or when the object could not be built from the property list.
                ObjectBackgroundTask.RemoveWriteLock(requestObjectId);
            }

            // Templates run only when the save returned a positive object id. BaseObjectIsNew
            // tells the processor whether the object was just created.
            if (resultObjectId > 0)
            {
                XmlTemplateProcessor.XmlTemplateProcessingInstruction xslInstruction
                    = new XmlTemplateProcessor.XmlTemplateProcessingInstruction()
                    {
                        ObjectId = resultObjectId,
                        ObjectTypeId = resultObjectTypeId,
                        BaseObjectIsNew = isNewObject
                    };

                XmlTemplateProcessor xslProcessor = new XmlTemplateProcessor(ActiveUserSession, xslInstruction);
                xslProcessor.ProcessTemplates();
            }

            // Reached after every post that did not throw, whether or not templates were
            // processed.
            ObjectBackgroundTask.TriggerObjectBackgroundTask();

            return response;
        }
    }
}
