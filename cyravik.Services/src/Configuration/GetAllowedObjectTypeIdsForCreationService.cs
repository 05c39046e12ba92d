/*
 * Builds, for the current user, a map from each object type to the types that may be created
 * beneath an object of it, the inverse map from each type to the types it may be created beneath,
 * and the workflows allowed to start per type. It also returns one flat list of workflows the user
 * may monitor. Get hands its request to Post, and all lookups run in one unit of work at
 * read-uncommitted isolation.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace cyravik.Services.Configuration
{
    public class GetAllowedObjectTypeIdsForCreationService : dvBaseSessionSecuredService
    {
        public object Get(GetAllowedObjectTypeIdsForCreation request)
        {
            return Post(request);
        }

        /// <summary>
        /// Per object type the types the user may create below an object of it, the same the other
        /// way round (the types below which a type may be created), and the workflows the user may
        /// start and monitor per type.
        /// </summary>
        public object Post(GetAllowedObjectTypeIdsForCreation request)
        {
            var response = new GetAllowedObjectTypeIdsForCreationResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                var objectTypes = _business.ObjectTypes.GetObjectTypes();

                response.AllowedTypesDictionary = new Dictionary<int, List<int>>();
                // Every type starts with an empty list, so the inverse step below can add to any
                // type's list without a key check.
                response.AllowedLocationTypesDictionary = objectTypes.ToDictionary(ot => ot.Objecttypeid, ot => new List<int>());
                foreach (var parentType in objectTypes)
                {
                    var subTypes = _business.RuleBasedSecurity.GetAllowedSubTypes(parentType.Objecttypeid, objectTypes).Select(ot => ot.Objecttypeid).ToList();
                    response.AllowedTypesDictionary[parentType.Objecttypeid] = subTypes;
                    foreach (int subType in subTypes)
                    {
                        // Example: if type 3 allows sub type 7, then AllowedTypesDictionary[3]
                        // holds 7 and AllowedLocationTypesDictionary[7] gets 3.
                        response.AllowedLocationTypesDictionary[subType].Add(parentType.Objecttypeid);
                    }
                }

                response.AllowedWorkflowsDictionary = _business.WorkflowConfiguration.GetAllowedWorkflowsDictionary(dvWorkflowRegistrationType.Start);
                // The per-type monitor lists are merged and only the first entry per
                // Workflowmodelid is kept, so a workflow registered for several types appears
                // once.
                response.AllowedWorkflowsToMonitor = _business.WorkflowConfiguration.GetAllowedWorkflowsDictionary(dvWorkflowRegistrationType.Monitor)
                    .Values.SelectMany(x => x).GroupBy(x => x.Workflowmodelid).Select(x => x.First()).ToList();
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
