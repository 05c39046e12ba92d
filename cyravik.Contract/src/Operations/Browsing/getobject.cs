using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System.Collections.Generic;
namespace cyravik.Contract.Operations.Browsing
{
    /// <summary>
    ///     Retrieves a single object by id
    /// </summary>
    [Description("Retrieves a single object by id")]
    [Route("/getobject", Verbs="GET,POST")]
    [DataContract]
    public class GetObject : IRequiresDvSession
    {
        /// <summary>
        ///     The object (gdoc or folder) to retrieve
        /// </summary>
        [DataMember(Order = 10)]
        public int ObjectId { get; set; }

        /// <summary>
        /// Optional path that selects a part of the object to retrieve; leave it empty for the
        /// whole object.
        /// </summary>
        [DataMember(Order = 11)]
        public string SubselectPath { get; set; }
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
    ///     Retrieves a single object by id
    /// </summary>
    [DataContract]
    public class GetObjectResponse : IHasResponseStatus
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
        ///     Resultobject
        /// </summary>
        [DataMember(Order = 10)]
        public dtoObjects ResultObject { get; set; }

        /// <summary>
        /// Chain of objects from the top down to ResultObject, usable as a breadcrumb.
        /// </summary>
        [DataMember(Order = 11)]
        public IList<dtoObjectsBase> ObjectPathElements { get; set; }
    }
}
