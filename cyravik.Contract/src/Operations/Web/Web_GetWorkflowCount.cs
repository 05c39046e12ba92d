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
   /// Requests workflow counters for a user.
   /// </summary>
   [DataContract]
   [Description("Retrieves the Count of workflows")]
   [Route("/web_getworkflowcount", Verbs = "GET,POST")]
   public class Web_GetWorkflowCount : IRequiresDvSession
   {
      /// <summary>
      /// The session GUID identifying the current user session.
      /// </summary>
      [DataMember(Order = 1)]
      [Description("The session GUID identifying the current user session.")]
      public System.Guid SessionGuid { get; set; }

      /// <summary>
      /// Defaults to 0 when it is omitted.
      /// </summary>
      [DataMember(Order = 10)]
      [Description("User id, to get count of workflows from the user")]
      public int UserId { get; set; }

   }

   /// <summary>
   /// Returns the counters keyed by the names given in the description.
   /// </summary>
   [DataContract]
   public class Web_GetWorkflowCountResponse : IHasResponseStatus
   {

      /// <summary>
      /// The time windows are rolling day counts: last week means 7 days and last month means 30
      /// days.
      /// </summary>
      [DataMember(Order = 10)]
      [Description("Structure to report counters of workflows. " +
      "MyWorkflow: All workflows related to the userID. " +
      "RunningWorkflows: All Workflows that are currently running. " +
      "RunningWorkflowsToday: All Workflows that are currently running and from today. " +
      "RunningWorkflowsLastWeek(Last 7 Days):All Workflows that are currently running and from last 7 days. " +
      "RunningWorkflowsLastMonth(Last 30 Days):All Workflows that are currently running and from last 30 days. " +
      "WorkflowsWithErrors:All Workflows with errors.")]
      public Dictionary<string,int> Counters { get; set; }

      /// <summary>
      /// The status of the response, including error information if any.
      /// </summary>
      [DataMember(Order = 1)]
      [Description("The status of the response, including error information if any.")]
      public ServiceStack.ResponseStatus ResponseStatus { get; set; }


   }
}
