/*
 * Contract for storing an auto profiler configuration under a name and host name, sent as a POST
 * to /importapi_storedocumentationconfiguration with the import account fields. The paired
 * response type returns a documentation object alongside a ResponseStatus.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Configuration.AutoProfiler;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Operations.Configuration;

// ReSharper disable RedundantNameQualifier
namespace cyravik.Contract.Operations.Import
{
  [Route("/importapi_storedocumentationconfiguration", "POST")]
  [DataContract]
  public class ImportAPI_StoreDocumentationConfiguration : IRequiresDvImportAccount
  {
    #region Ctor

    #endregion Ctor

    #region AutoProperties

    [DataMember(Order = (int)(DataContractOrder.DataMemberStartPosition))]
    public AutoProfilerConfiguration ApConfiguration { get; set; }

    /// <summary>
    /// This property has no DataMember attribute, so the class's DataContract opt-in leaves it out
    /// of serialization and it never travels over the wire.
    /// </summary>
    public Admin_GetSystemCustomizationResponse ServerConfiguration { get; set; }

    /// <summary>
    /// Name under which the configuration is stored, ordered right after ApConfiguration at the
    /// start position plus one.
    /// </summary>
    [DataMember(Order = (int)(DataContractOrder.DataMemberStartPosition + 1))]
    public string ConfigurationName { get; set; }

    [DataMember(Order = (int)(DataContractOrder.DataMemberStartPosition + 2))]
    public string HostName { get; set; }

    [DataMember(Order = 1)]
    public string UserName { get; set; }

    [DataMember(Order = 2)]
    public string Password { get; set; }

    [DataMember(Order = 3)]
    public int SystemReference { get; set; }

    #endregion AutoProperties 
  }

  [DataContract]
  public class ImportAPI_StoreAutoProfilerConfigurationResponse : IHasResponseStatus
  {
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

    [DataMember(Order = (int)(DataContractOrder.DataMemberStartPosition))]
    public dtoObjectsBase DocumentationObject { get; set; }

    #region Ctor

    #endregion Ctor

    #region AutoProperties
    #endregion AutoProperties 
  }
}
