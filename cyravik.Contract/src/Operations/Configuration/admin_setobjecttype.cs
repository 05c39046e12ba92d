using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;

namespace cyravik.Contract.Operations.Configuration
{
    /// <summary>
    ///     Modifies an objecttype or creates a new one
    /// </summary>
    [Description("Modifies an object type or creates a new one")]
    [Route("/admin_setobjecttype", Verbs="POST")]
    [DataContract]
    public class Admin_SetObjecttype : IRequiresDvSession
    {
        /// <summary>
        ///     ObjecttypeDto to set
        /// </summary>
        [DataMember(Order = 10)]
        public dtoObjecttypes Objecttype { get; set; }

        /// <summary>
        ///     Name of the objecttype image resource to set within the dto
        /// </summary>
        [DataMember(Order = 11)]
        public string ImageResourceName { get; set; }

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
    /// Response to Admin_SetObjecttype. Objecttype holds the object type as stored, so a newly
    /// created type comes back with the values the service assigned. When ResponseStatus is filled,
    /// Objecttype should not be relied on.
    /// </summary>
    [DataContract]
    public class Admin_SetObjecttypeResponse : IHasResponseStatus
    {
        /// <summary>
        ///     New/Saved Objecttype
        /// </summary>
        [DataMember(Order = 10)]
        public dtoObjecttypes Objecttype { get; set; }

        #region IHasResponseStatus Members

        /// <summary>
        /// If there was an exception during the excution of
        /// the operation this member will be filled.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion
    }
}
