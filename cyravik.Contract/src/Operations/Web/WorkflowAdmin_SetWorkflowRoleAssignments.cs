using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.Web
{
   /// <summary>
   /// Updates workflow role assignments. The route accepts POST only.
   /// </summary>
   [DataContract]
   [Description("Updates ")]
   [ServiceStack.Route("/workflowadmin_setworkflowroleassignments", Verbs = "POST")]
   public class WorkflowAdmin_SetWorkflowRoleAssignments : IRequiresDvSession
   {
      /// <summary>
      /// The assignments to apply. A null list means there are none.
      /// </summary>
      [DataMember(Order = 10)]
      public List<WorkflowRoleAssignment> AssignmentList { get; set; }

      /// <summary>
      /// The session GUID identifying the current user session.
      /// </summary>
      [DataMember(Order = 1)]
      public System.Guid SessionGuid { get; set; }
   }

   /// <summary>
   /// Carries only status.
   /// </summary>
   [DataContract]
   public class WorkflowAdmin_SetWorkflowRoleAssignmentsResponse : IHasResponseStatus
   {
      /// <summary>
      /// The status of the response, including error information if any.
      /// </summary>
      [DataMember(Order = 1)]
      public ServiceStack.ResponseStatus ResponseStatus { get; set; }
   }
}
