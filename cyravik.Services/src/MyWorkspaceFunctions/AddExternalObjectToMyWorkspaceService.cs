/*
 * Adds objects named by external references to a user's workspace, then runs XML template
 * processing for each added object. All references are resolved and added inside one
 * read-uncommitted unit of work, which collects one processing instruction per object. Template
 * processing runs only after that unit of work has returned, so a template that fails does not
 * undo workspace entries already added. The response carries the added objects mapped to base
 * DTOs.
 */
using System.Data;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using NHibernate;
using cyravik.Services.Common;
using AutoMapper;
using cyravik.Services.BatchImportAPI;
using cyravik.Contract.Dto;
using System.Collections.Generic;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.MyWorkspaceFunctions
{
	[SupportsRequestContext]
	public class AddExternalObjectToMyWorkspaceService : dvBaseSessionSecuredService
	{
		public object Post(AddExternalObjectsToMyWorkspace request)
		{
			AddExternalObjectsToMyWorkspaceResponse response = new AddExternalObjectsToMyWorkspaceResponse();
            List<XmlTemplateProcessor.XmlTemplateProcessingInstruction> listOfXmlTemplateProcessingInstructions = new List<XmlTemplateProcessor.XmlTemplateProcessingInstruction>();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
			{
                // Get User ID 
                int userId = request.UserId;
                // A UserId of 0 means the caller's own workspace. For any other user,
                // AddExternalObjectToMyWorkspace throws unless the caller is an admin.
                if (userId == 0) { userId = ActiveUserSession.User; };

                List<Data.Dal.Objects> addedObjectsList = new List<Data.Dal.Objects>();
                // If the reference list is null or empty, nothing is added and AddedObjectsList is
                // mapped from an empty list.
                if(request.ObjectExternalReferences!=null && request.ObjectExternalReferences.Count>0){
                    foreach (var objectExternalReference in request.ObjectExternalReferences)
                    {
                        bool isNewObject = false;
                        bool isDirty = false;
                        // Every reference uses request.ObjectTypeId, which must be an external
                        // type ("E"). The returned object has its edit rights taken out of
                        // AccessRight. isNewObject tells template processing whether the base
                        // object was just created.
                        var addedObject = _business.MyWorkspace.AddExternalObjectToMyWorkspace(request.ObjectTypeId, objectExternalReference, userId, out isNewObject, out isDirty);
                        addedObjectsList.Add(addedObject);

                        // Prepare add meta instructions
                        listOfXmlTemplateProcessingInstructions.Add(new XmlTemplateProcessor.XmlTemplateProcessingInstruction()
                        {
                            ObjectId = addedObject.Objectid,
                            ObjectTypeId = addedObject.Objecttype,
                            BaseObjectIsNew = isNewObject
                        });
                    }
                }
                // Append added base object to response
                response.AddedObjectsList = StaticObjects.AutoMapperInstance.Map<List<Data.Dal.Objects>, List<Contract.Dto.dtoObjectsBase>>(addedObjectsList);
			}, IsolationLevel.ReadUncommitted);

            // TEMPLATE PROCESSING FOR EACH OBJECT
            // Redo transaction for every individual base object, because there can happen Exceptions while processing xml templates.
            // For now (DOCUHOST-2255) it is allowed that templates fail while the workspace is updated
            foreach (var xmlTemplateProcessingInstruction in listOfXmlTemplateProcessingInstructions)
            {
                // Instructions are processed in request order. If ProcessTemplates throws, the
                // objects after it get no template processing.
                XmlTemplateProcessor processor = new XmlTemplateProcessor(ActiveUserSession, xmlTemplateProcessingInstruction);
                processor.ProcessTemplates();
            }            

			return response;
		}
    }
}
