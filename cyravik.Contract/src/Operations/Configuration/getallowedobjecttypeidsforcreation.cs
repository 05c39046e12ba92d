using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.Configuration
{
    /// <summary>
    ///     Returns a dictionary with key:object type id, value: list of object type ids
    ///     the current user can create as sub object
    /// </summary>
    [Description("Returns a dictionary with key:object type id, value: list of object type ids the current user can create as sub object")]
    [Route("/getallowedobjecttypeidsforcreation", Verbs="GET,POST")]
    [DataContract]
    public class GetAllowedObjectTypeIdsForCreation : IRequiresDvSession
    {
        #region IRequiresDvSession Members
        
        /// <summary>
        /// Identifies the session to work with.
        /// You get this guid from <see cref="logon"/>
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
        #endregion
    }

    /// <summary>
    ///     Returns a dictionary with key:object type id, value: list of object type ids
    ///     the current user can create as sub object
    /// </summary>
    [DataContract]
    public class GetAllowedObjectTypeIdsForCreationResponse: IHasResponseStatus
    {
        #region IHasResponseStatus Members

        /// <summary>
        /// If there was an exception during the excution of
        /// the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion

        /// <summary>
        ///     Archive Object Types
        /// </summary>
        [DataMember(Order = 10)]
        public Dictionary<int, List<int>> AllowedTypesDictionary { get; set; }

        /// <summary>
        ///     Location Object Types
        /// </summary>
        [DataMember(Order = 11)]
        public Dictionary<int, List<int>> AllowedLocationTypesDictionary { get; set; }

        /// <summary>
        ///     Workflow models per object type
        /// </summary>
        [DataMember(Order = 20)]
        public Dictionary<int, List<dtoWorkflowmodel>> AllowedWorkflowsDictionary { get; set; }

        /// <summary>
        ///     Workflow models that can be monitored
        /// </summary>
        [DataMember(Order = 21)]
        public List<dtoWorkflowmodel> AllowedWorkflowsToMonitor { get; set; }
    }
}
