using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;

namespace cyravik.Contract.Operations.Configuration
{
    /// <summary>
    ///     Deletes an object type
    /// </summary>
    [Description("Deletes an object type")]
    [Route("/admin_deleteobjecttype", Verbs="POST")]
    [DataContract]
    public class Admin_DeleteObjecttype : IRequiresDvSession
    {
        /// <summary>
        ///     ObjectType to be deleted
        /// </summary>
        [DataMember(Order = 10)]
        public int ObjectTypeId { get; set; }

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
    /// Response to Admin_DeleteObjecttype. It carries no data: success is an empty ResponseStatus,
    /// and any error of the deletion is reported only through ResponseStatus.
    /// </summary>
    [DataContract]
    public class Admin_DeleteObjecttypeResponse : IHasResponseStatus
    {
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
