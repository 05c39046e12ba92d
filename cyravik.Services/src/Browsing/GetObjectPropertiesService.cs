/*
 * Builds the property list a client needs for one of several request purposes, all inside one
 * read-only unit of work. Displaying and changing type load an existing object and also return its
 * path elements plus favorite and workspace flags. Creating a folder, loading for save and
 * processing business properties use a new in-memory object with full access rights and only
 * return a property list. A purpose none of the branches matches returns an empty response.
 */
using System.Collections;
using System.Collections.Generic;
using ServiceStack;
using cyravik.Contract.Operations.Browsing;
using cyravik.Services.Common;
using NHibernate;
using cyravik.Data.Dal;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;

namespace cyravik.Services.Browsing
{
	/// <summary>
	/// Web service hosted by ServiceStack for called operation 'GetObject'
	/// </summary>
    public class GetObjectPropertiesService : dvBaseSessionSecuredService
    {
		public object Get(GetObjectProperties request)
		{
			// GET reuses the POST path.
			return Post(request);
		}

        public object Post(GetObjectProperties request)
        {
	        GetObjectPropertiesResponse response = new GetObjectPropertiesResponse();
	        UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate(ISession _session, BusinessConnector _business)
		        {
			        _business.Browsing.IsReadOnly = true;
			        if (request.Purpose == GetObjectProperties.RequestPurpose.DisplayObject)
			        {
				        // The property list is requested even when no object is found; path and
				        // flags are filled only for a found object.
				        Objects toBrowse = _business.Browsing.GetObject(request.ObjectId);
				        response.ObjectPropertyList = _business.Browsing.GetObjectPropertyList(toBrowse, request.Purpose);
				        if (toBrowse != null)
				        {
					        // The path lookup returns the ancestors from the absolute path;
					        // appending the object itself makes the list end with the browsed
					        // object.
					        IList<Objects> pathElements = _business.Browsing.GetObjectsForPath(toBrowse.Abspath);
					        pathElements.Add(toBrowse);
					        response.ObjectPathElements = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(pathElements);
					        response.IsFavorite = _business.Favorites.IsFavorite(toBrowse.Objectid);
						    response.IsWorkspace = _business.MyWorkspace.IsWorkspace(toBrowse.Objectid);
				        }
			        }
					else if (request.Purpose == GetObjectProperties.RequestPurpose.ChangeType)
					{
						// prop list for current object
						Objects toBrowse = _business.Browsing.GetObject(request.ObjectId);
						// An unknown object leaves the response empty; the return only leaves the
						// delegate.
						if (toBrowse == null) return;
						// The current properties are loaded as for display and then all set
						// read-only, so the client sees the old values but cannot edit them.
						response.ObjectPropertyList = _business.Browsing.GetObjectPropertyList(toBrowse, GetObjectProperties.RequestPurpose.DisplayObject);
						foreach (dvObjectProperty property in response.ObjectPropertyList)
						{
							property.ReadOnly = true;
						}

						// change object type
						toBrowse.Objecttype = request.ObjectTypeId;
						
						// get full list for new object type
						response.NewObjectPropertyList = _business.Browsing.GetObjectPropertyList(toBrowse, request.Purpose);
						// Both lists are passed together, so the new type's list can be prepared
						// from the old one; the type change on toBrowse must come before this
						// step.
						_business.Browsing.GeneratePropertyListForChangeTypeOperation(response.ObjectPropertyList, response.NewObjectPropertyList);
						
						// Clearing the session detaches the entities it tracks, so if toBrowse is
						// one of them, its changed type is not written when the unit of work
						// commits.
						_session.Clear();
						if (toBrowse != null)
						{
							IList<Objects> pathElements = _business.Browsing.GetObjectsForPath(toBrowse.Abspath);
							pathElements.Add(toBrowse);
							response.ObjectPathElements = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(pathElements);
							response.IsFavorite = _business.Favorites.IsFavorite(toBrowse.Objectid);
							response.IsWorkspace = _business.MyWorkspace.IsWorkspace(toBrowse.Objectid);
						}

					}
			        else if (request.Purpose == GetObjectProperties.RequestPurpose.CreateFolder)
			        {
				        // A new object carrying only the requested type and parent; it is not
				        // saved, and serves only to compute the properties of a folder to create.
				        Objects toBrowse = new Objects();
				        toBrowse.Objecttype = request.ObjectTypeId;
				        toBrowse.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;
				        toBrowse.Parentobject = request.ParentObject;
				        response.ObjectPropertyList = _business.Browsing.GetObjectPropertyList(toBrowse, request.Purpose);
			        }
			        else if (request.Purpose == GetObjectProperties.RequestPurpose.LoadForSave)
			        {
				        Objects toBrowse = new Objects();
				        // An id of -1 marks the object as not yet stored for the property lookup.
				        toBrowse.Objectid = -1;
				        toBrowse.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;
				        toBrowse.Objecttype = request.ObjectTypeId;
				        response.ObjectPropertyList = _business.Browsing.GetObjectPropertyList(toBrowse, request.Purpose);
			        }
			        else if (request.Purpose == GetObjectProperties.RequestPurpose.ProcessBusinessProperties)
			        {
				        Objects toBrowse = new Objects();
				        toBrowse.Objectid = -1;
				        toBrowse.AccessRight = (int)AccessRights.CreateFullAccessRights().AccessRight;
				        // Unlike the other branches, the type comes from this fixed value rather
				        // than from the request.
				        toBrowse.Objecttype = 1;
				        response.ObjectPropertyList = _business.Browsing.GetObjectPropertyList(toBrowse, request.Purpose);
			        }
		        });

	        return response;
        }
    }
}
