using System.Collections.Generic;
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using cyravik.Data.Dal;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Common;
using NHibernate;

namespace cyravik.Services.MyWorkspaceFunctions
{
    public class AddObjectsToMyWorkspaceService : dvBaseSessionSecuredService
    {
        public object Post(AddObjectsToMyWorkspace request)
        {
            AddObjectsToMyWorkspaceResponse response = new AddObjectsToMyWorkspaceResponse();
            // Instructions are collected inside the transaction but run only after it has
            // finished, so a template failure cannot roll back the workspace entries.
            List<XmlTemplateProcessor.XmlTemplateProcessingInstruction> listOfXmlTemplateProcessingInstructions = new List<XmlTemplateProcessor.XmlTemplateProcessingInstruction>();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // Get User ID 
                int userId = request.UserId;
                // A user id of zero means the caller's own workspace; any other id is checked
                // against admin rights in the business layer.
                if (userId == 0) { userId = ActiveUserSession.User; };

                List<Objects> addedObjectsList = new List<Objects>();

                // Loop through all objects
                if (request.ObjectReferences != null && request.ObjectReferences.Count > 0)
                {
                    // Positive ids are stored objects and negative ids are external references; an
                    // id of zero is skipped silently.
                    foreach (var objectReference in request.ObjectReferences)
                    {
                        // Is it a base object?
                        if (objectReference.Objectid > 0)
                        {
                            // If so, add it
                            var addedObject = _business.MyWorkspace.AddToMyWorkspace(objectReference.Objectid, userId);
                            // Stored objects are never new, so their templates run with
                            // BaseObjectIsNew false.
                            addedObjectsList.Add(addedObject);
                            listOfXmlTemplateProcessingInstructions.Add(new XmlTemplateProcessor.XmlTemplateProcessingInstruction()
                            {
                                ObjectId = addedObject.Objectid,
                                ObjectTypeId = addedObject.Objecttype,
                                BaseObjectIsNew = false
                            }); ;
                        }
                        else if (objectReference.Objectid < 0)
                        {
                            // Is it an external object?
                            // If so, check if the external object has an object in the database
                            // If not, create it and add it
                            // If it exists, add existing object
                            bool newlyCreated = false;
                            // requiresUpdate is received from the business call but not used here.
                            bool requiresUpdate = false;
                            Data.Dal.Objects addedObject = null;

                            // The business call may create the base object for the external
                            // reference, and newlyCreated reports that for template processing.
                            addedObject = _business.MyWorkspace.AddExternalObjectToMyWorkspace(objectReference.Objecttype, objectReference.Objectextmetadata, userId, out newlyCreated, out requiresUpdate);

                            addedObjectsList.Add(addedObject);
                            listOfXmlTemplateProcessingInstructions.Add(new XmlTemplateProcessor.XmlTemplateProcessingInstruction()
                            {
                                ObjectId = addedObject.Objectid,
                                ObjectTypeId = addedObject.Objecttype,
                                BaseObjectIsNew = newlyCreated
                            });

                        }
                    }
                }

                // Append added base object to response
                response.AddedObjectsList = StaticObjects.AutoMapperInstance.Map<List<Objects>, List<dtoObjectsBase>>(addedObjectsList);
            }, System.Data.IsolationLevel.ReadUncommitted);

            // TEMPLATE PROCESSING FOR EACH OBJECT
            // Redo transaction for every individual base object, because there can happen Exceptions while processing xml templates.
            // For now (DOCUHOST-2255) it is allowed that templates fail while the workspace is updated
            foreach (var xmlTemplateProcessingInstruction in listOfXmlTemplateProcessingInstructions)
            {
                // Each processor is built from the session and one instruction after the unit of
                // work has finished, so its work is separate from the workspace insert.
                XmlTemplateProcessor processor = new XmlTemplateProcessor(ActiveUserSession, xmlTemplateProcessingInstruction);
                processor.ProcessTemplates();
            }


            return response;
        }
    }
}
