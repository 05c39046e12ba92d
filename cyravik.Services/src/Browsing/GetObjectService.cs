/*
 * Loads one object by id for display, optionally narrows it to a sub-object by a slash-separated
 * path, and returns it mapped to a DTO. The work runs in one business unit of work at
 * ReadUncommitted isolation, with browsing set read-only. Before returning, non-public extended
 * attributes are removed from the typed attribute maps for users limited to public details, and
 * password fields are masked. The object's ancestor path is added when an object was found.
 */
using System;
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
    public class GetObjectService : dvBaseSessionSecuredService
    {
	/// <summary>
	/// GET and POST share one implementation, so a change to Post applies to both verbs.
	/// </summary>
	public object Get(GetObject request)
	{
		return Post(request);
	}

	    public object Post(GetObject request)
        {
	        GetObjectResponse response = new GetObjectResponse();
	        UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate(ISession _session, BusinessConnector _business)
		        {
			        // ReadUncommitted, passed as the last argument of RunBusiness, lets these
			        // reads see rows that other transactions have not yet committed.
			        _business.Browsing.IsReadOnly = true;
			        Objects resultObject = _business.Browsing.GetObject(request.ObjectId);
			        if (!string.IsNullOrEmpty(request.SubselectPath))
			        {
						// For example, "a/b" becomes the segments {"a", "b"}. The sub-selected
						// object replaces the loaded one, so the access rights, masking and path
						// below all refer to it.
						resultObject = _business.Browsing.SubSelectObject(resultObject, request.SubselectPath.Split('/'));
			        }
			        
			        response.ResultObject = StaticObjects.AutoMapperInstance.Map<Objects, dtoObjects>(resultObject);
			        // Rights come from the mapped DTO, so they are those of the object that is
			        // actually returned.
			        AccessRights accessRights = new AccessRights(response.ResultObject.AccessRight);
					// When the user may see only public details, non-public extended attributes
					// are removed from the typed maps. Each removal follows the runtime type of
					// the entry in ExA.
					if (accessRights.ShowPublicObjectDetails && !accessRights.ShowObjectDetails && response.ResultObject.ExA != null)
					{
						// Ids are gathered first and removed in a second pass. ExA itself is never
						// pruned, so it still has every entry for the type checks below and for
						// the password masking.
						List<int> removeEditIds = new List<int>();
						foreach (dtoExtendedattributes ea in response.ResultObject.ExA.Values)
						{
							Objecttypedefinition otd = _business.ObjecttypeDefinition.GetObjectTypeDefinitionById(ea.Objecttypedefinition);
							if (otd != null && otd.Public == true)
							{
								continue;
							}
							removeEditIds.Add(otd.Objecttypedefinitionid);						
						}
						
						foreach (int removeEditId in removeEditIds)
						{

							if (response.ResultObject.ExA[removeEditId] is dtoExtendedboolattributes)
							{
								response.ResultObject.ExBA.RemoveKey(removeEditId);
							}

							if (response.ResultObject.ExA[removeEditId] is dtoExtendedcurrencyattributes)
							{
								response.ResultObject.ExCA.RemoveKey(removeEditId);
							}

							if (response.ResultObject.ExA[removeEditId] is dtoExtendeddatetimeattributes)
							{
								response.ResultObject.ExDA.RemoveKey(removeEditId);
							}

							if (response.ResultObject.ExA[removeEditId] is dtoExtendednumericattributes)
							{
								response.ResultObject.ExNA.RemoveKey(removeEditId);
							}

							if (response.ResultObject.ExA[removeEditId] is dtoExtendedstringattributes)
							{
								response.ResultObject.ExSA.RemoveKey(removeEditId);
							}

							if (response.ResultObject.ExA[removeEditId] is dtoExtendedtextattributes)
							{
								response.ResultObject.ExTA.RemoveKey(removeEditId);
							}
							
						}
					}
					
					// Password lookup fields are always masked before the object is returned.
					foreach (dtoExtendedattributes ea in response.ResultObject.ExA.Values)
					{
						Objecttypedefinition otd = _business.ObjecttypeDefinition.GetObjectTypeDefinitionById(ea.Objecttypedefinition);
						// Masking runs over ExA, which still holds the filtered-out entries, so it
						// can touch attributes that no longer appear in the typed maps.
						if (otd.Fieldlookuptype == (decimal)cyravik.Contract.Common.dvFieldLookupType.Password)
						{
							(ea as dtoExtendedtextattributes).Value = "●●●●●●●●●●";
						}
					}

					// Unlike the properties service, the path here does not include the object
					// itself.
					if (resultObject != null)
			        {
				        // The elements come from the object's Abspath. When no object was found,
				        // ObjectPathElements stays unset.
				        IList<cyravik.Data.Dal.Objects> pathElements = _business.Browsing.GetObjectsForPath(resultObject.Abspath);
						response.ObjectPathElements = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(pathElements);
			        }
			       
			        
		        }, System.Data.IsolationLevel.ReadUncommitted);

	        return response;
        }
    }
}
