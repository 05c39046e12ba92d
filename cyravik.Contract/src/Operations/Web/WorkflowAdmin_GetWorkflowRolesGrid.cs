using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;

// Note: Properties in response that are not set will no be included in the JSON body at all. 
// Hence, make sure to initialize any list in the very beginning.


namespace cyravik.Contract.Operations.Web
{
   /// <summary>
   /// Requests the workflow roles grid. The description text does not match the route.
   /// </summary>
   [DataContract]
   [Description("Allows browsing and navigation in favorites")]
   [ServiceStack.Route("/workflowadmin_getworkflowrolesgrid", Verbs = "GET,POST")]
   public class WorkflowAdmin_GetWorkflowRolesGrid : IRequiresDvSession
   {

      /// <summary>
      /// Filter applied to the grid columns.
      /// </summary>
      [DataMember(Order = 10)]
      public String ColumnFilter { get; set; }

      /// <summary>
      /// Filter applied to the grid rows.
      /// </summary>
      [DataMember(Order = 11)]
      public String RowFilter { get; set; }


      /// <summary>
      /// Gets or sets the added workflow roles.
      /// </summary>
      /// <value>
      /// The added workflow roles, seperated by ,
      /// </value>
      [DataMember(Order = 12)]
      public String AddedWorkflowRoles { get; set; }

      /// <summary>
      /// The session GUID identifying the current user session.
      /// </summary>
      [DataMember(Order = 1)]
      public System.Guid SessionGuid { get; set; }
   }
}
