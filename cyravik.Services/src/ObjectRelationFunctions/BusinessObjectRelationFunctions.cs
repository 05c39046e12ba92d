/*
 * Creates, removes and lists relations between objects, checking access rights and the request's
 * system reference for the source and for each related object. SetObjectRelations inserts or
 * updates one Objectrelations row per related id, and DeleteObjectRelations removes rows with an
 * HQL bulk delete. Both log an event per related object and set its Updateabspath flag, and when
 * the source is a user or group they clear the security cache and check hash user rules for
 * groups. GetObjectRelations builds an OR of outgoing links, incoming links and, optionally, the
 * real parent, then hands it to rule-based security for filtering, sorting and paging.
 */
using System;
using System.Collections.Generic;
using cyravik.Services.Common;
using cyravik.Contract;
using NHibernate;
using NHibernate.Criterion;
using cyravik.Data.Dal;
using cyravik.Contract.Operations.ObjectRelations;
using cyravik.Services.Security;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Common;
using cyravik.Services.Constraints;
using cyravik.Services.Helper;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Services.History;
using CommonEnums = cyravik.Contract.Common;
using ObjectNotFoundException = cyravik.Contract.Exceptions.ObjectNotFoundException;

namespace cyravik.Services.ObjectRelationFunctions
{
    internal class BusinessObjectRelationFunctions : BusinessBase
    {
	   internal BusinessObjectRelationFunctions(BusinessContext context)
		   : base(context)
	   {
	   }

	   /// <summary>
	   /// Links the source object to each id in objectIdsToLink with the given comment. A null list
	   /// returns after the source checks, while an empty list skips the loop but still runs the
	   /// user/group cache step.
	   /// </summary>
	   public void SetObjectRelations(int sourceObjectId, List<int> objectIdsToLink, string linkComment)
	   {
		  Objects obj = null;
		  AccessRights accessRights = null;

		  // In a user context the rights come from rule-based security, which also loads the
		  // object. In an import context full rights are granted and the object is read directly.
		  // Any other context leaves obj null, so the next check reports it as not found.
		  if (this.ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext)
		  {
			 accessRights = Business.RuleBasedSecurity.GetAccessRightsForObject(sourceObjectId, out obj);
		  }
		  else if (this.ActiveUserSession.CurrentExecutionContext == ExecutionContext.DvImportContext)
		  {
			 accessRights = AccessRights.CreateFullAccessRights();
			 obj = Session.Get<Objects>(sourceObjectId);
		  }

		  if (obj == null)
			 this.Throw<ObjectNotFoundException>("SetObjectRelations", null, sourceObjectId);

		  // An object from another registered system is reported as not found rather than as
		  // forbidden, so callers cannot tell it apart from a missing id.
		  if (obj.Systemreference != ValidatedRequestContext.SystemReferenceId)
			 this.Throw<ObjectNotFoundException>("SetObjectRelations", null, obj.Objectid);

		  if (!accessRights.EditObjectRelations)
			 this.Throw<InsufficientAccessRightsException>("SetObjectRelations", null, sourceObjectId);

		  // The type is fetched before the null-list return, but it is only used in the cache step
		  // after the loop.
		  Objecttypes sourceObjectType = Business.ObjectTypes.GetObjectType(obj.Objecttype);

		  if (objectIdsToLink == null) return;

		  foreach (int idToLink in objectIdsToLink)
		  {
			 Objects linkedObj = null;
			 AccessRights accessRightsLinked = null;

			 // Each related object goes through the same per-context rights lookup as the source
			 // and needs EditObjectRelations itself.
			 if (this.ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext)
			 {
				accessRightsLinked = Business.RuleBasedSecurity.GetAccessRightsForObject(idToLink, out linkedObj);
			 }
			 else if (this.ActiveUserSession.CurrentExecutionContext == ExecutionContext.DvImportContext)
			 {
				accessRightsLinked = AccessRights.CreateFullAccessRights();
				linkedObj = Session.Get<Objects>(idToLink);
			 }
			 if (!accessRightsLinked.EditObjectRelations)
				this.Throw<InsufficientAccessRightsException>("SetObjectRelations", null, idToLink);

			 if (linkedObj == null)
				this.Throw<ObjectNotFoundException>("SetObjectRelations", null, idToLink);

			 // A related object must belong to the request's system, checked the same way as the
			 // source.
			 if (linkedObj.Systemreference != ValidatedRequestContext.SystemReferenceId)
				this.Throw<ObjectNotFoundException>("SetObjectRelations", null, idToLink);

			 // Protects the system's special groups. When the source is a user or group and a
			 // non-admin links another user or group to it, linking to the admin group is refused
			 // outright, and linking to each other special group is refused unless the session
			 // holds the matching admin flag. For example, linking a user to the import group
			 // while IsImportAdmin is not True throws; with it True the link proceeds.
			 if (obj.Objecttype == (int)dvObjectType.User ||
				obj.Objecttype == (int)dvObjectType.Group)
			 {
				if ((ActiveUserSession.IsAdmin != (int)CommonEnums.OptionalBoolean.True) &&
				   (linkedObj.Objecttype == (int)dvObjectType.User || linkedObj.Objecttype == (int)dvObjectType.Group))
				{
				    // The registered system is looked up by the session's system reference, not by
				    // the object's own.
				    Registeredsystems regSystem = Business.RegisteredSystemsManagement.RegisteredSystemsList[ActiveUserSession.Systemreference];

				   if (regSystem.Admingroup == obj.Objectid ||
					  (regSystem.Importgroup == obj.Objectid && ActiveUserSession.IsImportAdmin != (int)CommonEnums.OptionalBoolean.True) ||
					  (regSystem.Deleteadmingroup == obj.Objectid && ActiveUserSession.IsBatchDeletionAdmin != (int)CommonEnums.OptionalBoolean.True) ||
					  (regSystem.Workflowadmingroup == obj.Objectid && ActiveUserSession.IsWorkflowAdmin != (int)CommonEnums.OptionalBoolean.True) ||
					  (regSystem.Constraintsadmingroup == obj.Objectid && ActiveUserSession.IsConstraintsAdmin != (int)CommonEnums.OptionalBoolean.True) ||
					  (regSystem.Rightsadmingroup == obj.Objectid && ActiveUserSession.IsRightsAdmin != (int)CommonEnums.OptionalBoolean.True) ||
					  (regSystem.Workflowrolesadmingroup == obj.Objectid && ActiveUserSession.IsWorkflowRolesAdmin != (int)CommonEnums.OptionalBoolean.True))
				   {
				       LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetObjectRelations", "SetObjectRelations_InsufficientAdminRightsException");
					  throw new InsufficientAccessRightsException(this.ActiveUserSession.Userloginname, message);
				   }
				}
			 }

			 // Looks for an existing row for this exact source/related pair. UniqueResult returns
			 // null when there is none and throws if the pair occurs more than once.
			 ICriteria crit = this.Session.CreateCriteria(typeof(Objectrelations))
				   .Add(Restrictions.Eq("Sourceobject", obj))
				   .Add(Restrictions.Eq("Relatedobject", linkedObj));

			 Objectrelations relation = crit.UniqueResult<Objectrelations>();
			 bool isNew = false;
			 // A new relation records creator, creation time and the standard relation type. An
			 // existing one keeps those fields and only gets editor fields, so setting the same
			 // pair twice updates the row rather than duplicating it.
			 if (relation == null)
			 {
				isNew = true;
				relation = new Objectrelations()
				{
				    Sourceobject = obj,
				    Relatedobject = linkedObj,
				    Datecreated = DateTime.Now,
				    Relationtype = (int)dvRelationType.Standard,
				    Usercreated = this.ActiveUserSession.User,
				    Usercreatedname = this.ActiveUserSession.Userloginname
				};
			 }
			 else
			 {
				relation.Dateedited = DateTime.Now;
				relation.Useredited = this.ActiveUserSession.User;
				relation.Usereditedname = this.ActiveUserSession.Userloginname;
			 }
			 // The comment is overwritten in both cases, so a null comment clears an existing one.
			 relation.Relationcomment = linkComment;

			 if (isNew)
				this.Session.Save(relation);
			 else
				this.Session.Update(relation);

			 // The event is logged on the related object, with the source id in its text.
			 EventLogger.LogEvent(this.Session, linkedObj, 0, null, string.Format("SET RELATION TO OBJECTID: {0}", relation.Sourceobject.Objectid), ActiveUserSession,
			CommonEnums.dvEvent.SetRelations);

			 // The related object is flagged here without an explicit Update call, unlike the
			 // delete path.
			 linkedObj.Updateabspath = (int)CommonEnums.OptionalBoolean.True;
		  }

		  // Runs once after the loop when the source type identifier is U or G, compared
		  // case-insensitively. The security cache is cleared, and for groups the assigned hash
		  // user rules are checked for an update.
		  if (sourceObjectType.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase) ||
			 sourceObjectType.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase))
		  {
			 BusinessAccessRuleSecurity.ClearSecurityCache();

			 if (sourceObjectType.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase))
			 {
				HashUserRuleHelper conHelper = new HashUserRuleHelper(Session);
				conHelper.CheckGroupForAssignedHashUserRulesAndTriggerUpdate(obj);
			 }
		  }
	   }


	   /// <summary>
	   /// Removes the relation from the source to each id in relatedObjectIds, with checks parallel
	   /// to SetObjectRelations. A null or empty list removes nothing but still runs the user/group
	   /// cache step.
	   /// </summary>
	   internal void DeleteObjectRelations(int sourceObjectId, List<int> relatedObjectIds)
	   {

		  Objects obj;
		  // Rights are always fetched through rule-based security here, whatever the context, but
		  // EditObjectRelations on the source is only enforced in a user context.
		  AccessRights accessRights = Business.RuleBasedSecurity.GetAccessRightsForObject(sourceObjectId, out obj);

		  if (obj == null)
		  {
			 LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectRelations", "DeleteObjectRelations_ObjectNotFoundException", sourceObjectId);
			 throw new ObjectNotFoundException(this.ActiveUserSession.Userloginname, message);
		  }

		  if (obj.Systemreference != ValidatedRequestContext.SystemReferenceId)
			 this.Throw<ObjectNotFoundException>("DeleteObjectRelations", null, obj.Objectid);

		  if (this.ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext && !accessRights.EditObjectRelations)
			 this.Throw<InsufficientAccessRightsException>("DeleteObjectRelations", null, sourceObjectId);

		  Objecttypes objType = Business.ObjectTypes.GetObjectType(obj.Objecttype);

		  if (relatedObjectIds != null && relatedObjectIds.Count > 0)
		  {
			 foreach (int idToLink in relatedObjectIds)
			 {
				   Objects linkedObj = null;
				AccessRights linkedObjectAccessRights = null;

				if (this.ActiveUserSession.CurrentExecutionContext == ExecutionContext.UserContext)
				{
				    linkedObjectAccessRights = Business.RuleBasedSecurity.GetAccessRightsForObject(idToLink, out linkedObj);
				}
				else if (this.ActiveUserSession.CurrentExecutionContext == ExecutionContext.DvImportContext)
				{
				    linkedObjectAccessRights = AccessRights.CreateFullAccessRights();
				    linkedObj = Session.Get<Objects>(idToLink);
				}

				if (!linkedObjectAccessRights.EditObjectRelations)
				{
				    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectRelations", "DeleteObjectRelations_InsufficientAccessRightsException", idToLink);
				    throw new InsufficientAccessRightsException(this.ActiveUserSession.Userloginname, message);
				}

				if (linkedObj == null)
				    this.Throw<ObjectNotFoundException>("DeleteObjectRelations", null, idToLink);

				if (linkedObj.Systemreference != ValidatedRequestContext.SystemReferenceId)
				    this.Throw<ObjectNotFoundException>("DeleteObjectRelations", null, idToLink);

				Objecttypes linkedObjType = Business.ObjectTypes.GetObjectType(linkedObj.Objecttype);

				// Removing a user from a group also needs EditObjectDetails on the group, taken
				// from the source's rights. This check applies in every context.
				if (objType.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase) && linkedObjType.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase))
				{
				    if (!accessRights.EditObjectDetails)
					{
					    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectRelations", "DeleteObjectRelations_InsufficientAccessRightsException_Users", idToLink);
					    throw new InsufficientAccessRightsException(this.ActiveUserSession.Userloginname, message);
					}
				}

				// Same special-group protection as in SetObjectRelations.
				if (obj.Objecttype == (int)dvObjectType.User ||
				    obj.Objecttype == (int)dvObjectType.Group)
				{
				    if ((ActiveUserSession.IsAdmin != (int)CommonEnums.OptionalBoolean.True) &&
					    (linkedObj.Objecttype == (int)dvObjectType.User || linkedObj.Objecttype == (int)dvObjectType.Group))
				    {
						Registeredsystems regSystem = Business.RegisteredSystemsManagement.RegisteredSystemsList[ActiveUserSession.Systemreference];
					    if (regSystem.Admingroup == obj.Objectid ||
						    (regSystem.Importgroup == obj.Objectid && ActiveUserSession.IsImportAdmin != (int)CommonEnums.OptionalBoolean.True) ||
						    (regSystem.Deleteadmingroup == obj.Objectid && ActiveUserSession.IsBatchDeletionAdmin != (int)CommonEnums.OptionalBoolean.True) ||
						    (regSystem.Workflowadmingroup == obj.Objectid && ActiveUserSession.IsWorkflowAdmin != (int)CommonEnums.OptionalBoolean.True) ||
						    (regSystem.Constraintsadmingroup == obj.Objectid && ActiveUserSession.IsConstraintsAdmin != (int)CommonEnums.OptionalBoolean.True) ||
						    (regSystem.Rightsadmingroup == obj.Objectid && ActiveUserSession.IsRightsAdmin != (int)CommonEnums.OptionalBoolean.True) ||
						    (regSystem.Workflowrolesadmingroup == obj.Objectid && ActiveUserSession.IsWorkflowRolesAdmin != (int)CommonEnums.OptionalBoolean.True))
					    {
							LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteObjectRelations", "DeleteObjectRelations_InsufficientAdminRightsException");
						    throw new InsufficientAccessRightsException(this.ActiveUserSession.Userloginname, message);
					    }
				    }
				}
				// The HQL bulk delete runs against the database by id. A pair with no row deletes
				// nothing, and the event below is still logged.
				IQuery query = this.Session.CreateQuery("DELETE Objectrelations oRel WHERE oRel.Sourceobject = :sourceObjectId AND oRel.Relatedobject = :relatedObjectId");
				query.SetInt32("sourceObjectId", sourceObjectId);
				query.SetInt32("relatedObjectId", idToLink);
				query.ExecuteUpdate();

				// Here the related object is flagged with the literal 1 and explicitly passed to
				// Update.
				linkedObj.Updateabspath = 1;
				this.Session.Update(linkedObj);

				EventLogger.LogEvent(this.Session, linkedObj, 0, null, string.Format("REMOVE RELATION FROM OBJECTID: {0}", sourceObjectId), ActiveUserSession,
			       CommonEnums.dvEvent.RemoveRelations);
			 }
		  }

		  // As in SetObjectRelations, the type identifier decides whether the cache is cleared,
		  // and groups also get the hash user rule check.
		  if (objType.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase) ||
			 objType.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase))
		  {
			 BusinessAccessRuleSecurity.ClearSecurityCache();

			 if (objType.Typeidentifier.Equals("G", StringComparison.CurrentCultureIgnoreCase))
			 {
				HashUserRuleHelper conHelper = new HashUserRuleHelper(Session);
				conHelper.CheckGroupForAssignedHashUserRulesAndTriggerUpdate(obj);
			 }
		  }
	   }


	   /// <summary>
	   /// Lists the objects related to request.ObjectId, filtered by ShowObjectEntry rights and
	   /// paged. totalItemCount comes from the security query.
	   /// </summary>
	   internal IList<Objects> GetObjectRelations(GetObjectRelations request, out int totalItemCount)
	   {
		  // At least one link direction must be requested, so IncludeRealParentObject alone is
		  // refused.
		  if (!request.IncludeLinksFromObject && !request.IncludeLinksToObject)
		  {
			 throw new ApplicationException("Request must include at least IncludeLinksFromObject or IncludeLinksToObject");
		  }
		  // check if the object exists
		  Objects reqObject = Session.Get<Objects>(request.ObjectId);

		  // Only the existence of the requested object is checked; rights filtering applies to the
		  // returned objects.
		  if (reqObject == null)
		  {
			 LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetObjectRelations", "GetObjectRelations_ObjectNotFoundException", request.ObjectId);
			 throw new ObjectNotFoundException(this.ActiveUserSession.Userloginname, message);
		  }

		  // Every object type returned by the business layer is passed as the set of types to
		  // query.
		  int[] objectTypesToQuery = (StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, int[]>(Business.ObjectTypes.GetObjectTypes()));

		  List<dvSort> sortConditions = request.ResultSortConditions;

		  // if no sorting is set, default it to the object name (ASC)
		  if (sortConditions == null || sortConditions.Count == 0)
		  {
			 // The default sort is object name ascending, used when the request supplies no sort
			 // list or an empty one.
			 sortConditions = new List<dvSort>();
			 sortConditions.Add(new dvSort()
			 {
				SortOrder = dvSortOrder.Asc,
				SortProperty = dvStandardField.Object_Name
			 });
		  }

		  DetachedCriteria crit = DetachedCriteria.For<Objects>("obj");

		  // The disjunction ORs up to three branches, so an object matching any of them is
		  // returned once.
		  Disjunction dis = new Disjunction();

		  if (request.IncludeLinksFromObject )
		  {
			 // Outgoing links are the rows whose source is the requested object, projected to
			 // their related object ids.
			 DetachedCriteria innerCritrit = DetachedCriteria.For<Objectrelations>("objRelSrc")
				.Add(Restrictions.Eq("objRelSrc.Sourceobject.Objectid", request.ObjectId))
				 .SetProjection(Projections.Property("objRelSrc.Relatedobject.Objectid"));

			 dis.Add(Subqueries.PropertyIn("obj.Objectid", innerCritrit));
		  }

		  if (request.IncludeLinksToObject)
		  {
			 // Incoming links are the rows whose related object is the requested object, projected
			 // to their source ids.
			 DetachedCriteria innerCritrit = DetachedCriteria.For<Objectrelations>("objRelDst")
				.Add(Restrictions.Eq("objRelDst.Relatedobject.Objectid", request.ObjectId))
				.SetProjection(Projections.Property("objRelDst.Sourceobject.Objectid"));

			 dis.Add(Subqueries.PropertyIn("obj.Objectid", innerCritrit));
		  }

		  // Adds the requested object's parent as a direct id match.
		  if (request.IncludeRealParentObject)
		  {
			 dis.Add(Restrictions.Eq("obj.Objectid", reqObject.Parentobject));
		  }

		  crit.Add(dis);

		  // Each returned object must grant ShowObjectEntry.
		  var accessRights = new AccessRights((int)AccessPermission.ShowObjectEntry);

		  var resultList = Business.RuleBasedSecurity.GetResultSetForCriteria
			 (objectTypesToQuery, crit, accessRights, sortConditions, request.PageSize,
			 request.PageNumber, true, out totalItemCount);

		  // Every result except the real parent is marked as a link. For example, take object 10
		  // with parent 5 and relations 10→20 and 30→10, with all flags set: the results are 5, 20
		  // and 30, and only 20 and 30 get IsLink true. A parent that is also a relation stays
		  // unmarked.
		  resultList.Where(x => x.Objectid != reqObject.Parentobject).ToList().ForEach(x => x.IsLink = true);

		  return resultList;
	   }
    }
}
