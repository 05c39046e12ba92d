/*
 * Changes the type of an object described by a property list and saves it. Inside one unit of work
 * the object is built from the property list, given the core data for the type change, the session
 * is cleared, a write lock is taken on the object id and the object is saved with the type change
 * comment. The lock is released in a finally block whether or not the save succeeds. After a
 * successful save, XML template processing runs for the saved object and type outside the unit of
 * work, treating the object as new.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using log4net;
using ServiceStack;
using System.Data;
using System.Web;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.History;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.ObjectFunctions
{
    public class ChangeTypeService : dvBaseSessionSecuredService
    {

        public object Post(ChangeType request)
        {
            var response = new ChangeTypeResponse();
            // Zero here means "not reached": no object was read or no save completed, so the
            // template step below is skipped.
            int requestObjectId = 0;
            int resultObjectId = 0;
            int resultObjectTypeId = 0;

            try
            {
                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                {
                    string docUploadGuid = null;

                    Data.Dal.Objects obj = _business.Browsing.GetObjectFromPropertyList(this, request.ObjectPropertyList);
                    requestObjectId = obj.Objectid;

                    _business.Browsing.AddCoreDataForChangeType(request.ObjectPropertyList, obj);
                    _session.Clear(); // seemingly needed to reread all the data the new entities 'point at'

                    // The lock is taken only once the object id is known; if reading the object
                    // fails first, the finally block releases id 0.
                    ObjectBackgroundTask.AddWriteLock(this, requestObjectId);
                    Data.Dal.Objects savedObj = _business.ObjectFunctions.SetObject(obj, null, null, request.TypeChangeComment, null, null, out docUploadGuid);

                    resultObjectId = savedObj.Objectid;
                    resultObjectTypeId = savedObj.Objecttype;

                    response.ObjectsElement = StaticObjects.AutoMapperInstance.Map<Data.Dal.Objects, dtoObjectsBase>(savedObj);
                }, IsolationLevel.ReadUncommitted);
            }
            finally
            {
                ObjectBackgroundTask.RemoveWriteLock(requestObjectId);
            }

            // Templates run only when the save produced an id, after the unit of work has
            // finished, and always with BaseObjectIsNew set to true.
            if (resultObjectId > 0)
            {
                XmlTemplateProcessor.XmlTemplateProcessingInstruction parameter = new XmlTemplateProcessor.XmlTemplateProcessingInstruction()
                {
                    ObjectId = resultObjectId,
                    ObjectTypeId = resultObjectTypeId,
                    BaseObjectIsNew = true
                };
                XmlTemplateProcessor xmlTemplateProcessor = new XmlTemplateProcessor(ActiveUserSession, parameter);
                xmlTemplateProcessor.ProcessTemplates();
            }
            return response;
        }
    }
}
