/*
 * Contract for migrating old recall workflows with a POST to /migrateoldworkflows under a
 * maintenance session. The response reports how many workflows were migrated, along with a
 * ResponseStatus.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;

// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable RedundantNameQualifier
namespace cyravik.Contract.Operations.Maintenance
{
  [Description("Transfers old  recall workflows")]
  [Route("/migrateoldworkflows", "POST")]
  [DataContract]
  public class MigrateOldWorkflows : IRequiresMaintenanceSession
  {
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }

  [DataContract]
  public class MigrateOldWorkflowsResponse : IHasResponseStatus
  {
    #region Properties

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

    /// <summary>
    /// Count of migrated workflows, serialized at order 2 after ResponseStatus.
    /// </summary>
    [DataMember(Order = 2)]
    public int MigratedWorkflows { get; set; }

    #endregion Properties
  }

}
