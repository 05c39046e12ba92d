using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System.Collections.Generic;

namespace cyravik.Contract.Operations.Browsing
{
    /// <summary>
    ///     Retrieves all properties of a single object by id, in an easily displayable list
    /// </summary>
    [Description("Retrieves all properties of a single object by id, in an easily displayable list")]
    [Route("/getobjectproperties", Verbs="GET,POST")]
    [DataContract]
    public class GetObjectProperties : IRequiresDvSession
    {
        /// <summary>
        ///     The object (gdoc or folder) to retrieve
        /// </summary>
        [DataMember(Order = 10)]
        public int ObjectId { get; set; }

        /// <summary>
        /// If object is new, type to use to generate new metadata
        /// </summary>
        [DataMember(Order = 11)]
        public int ObjectTypeId { get; set; }

        /// <summary>
        /// Tells the service why the properties are requested, since one object can need different
        /// property sets for display, search, sorting or export.
        /// </summary>
        [DataMember(Order = 12)]
        public RequestPurpose Purpose { get; set; }

        /// <summary>
        /// Parent under which a new object would be created; only meaningful together with
        /// ObjectTypeId for a new object.
        /// </summary>
        [DataMember(Order = 13)]
        public int ParentObject { get; set; }

        #region IRequiresDvSession Members
        
        /// <summary>
        /// Identifies the session to work with.
        /// You get this guid from <see cref="logon"/>
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
        #endregion

        /// <summary>
        /// Reasons for a properties request. Members are numbered from 0 in this order, and a
        /// number may be what crosses the wire, so append new values at the end and never reorder.
        /// </summary>
        public enum RequestPurpose
        {
            DisplayObject,
            NewObject,
            Search,
            MetadataGeneration,
            Sort,
            ChangeType,
            Export,
            ModifyExisting,
            CopyExisting,
            PublicMetadata,
            Api,
            Generator,
            CreateFolder,
            CheckIn,
            LoadForSave,
            DataView,
            ClientGet,
            AdvancedQuery,
            StandardReadAccess,
            InternalIndexing,
            ObjectApi,
            ProcessBusinessProperties,
            Undefined
        }
    }

    /// <summary>
    ///     Properties of a single object by id
    /// </summary>
    [DataContract]
    public class GetObjectPropertiesResponse : IHasResponseStatus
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
        ///     Properties of the object
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dvObjectProperty> ObjectPropertyList { get; set; }

        /// <summary>
        /// Chain of objects leading to the requested one, usable as a breadcrumb.
        /// </summary>
        [DataMember(Order = 11)]
        public IList<dtoObjectsBase> ObjectPathElements { get; set; }

        /// <summary>
        /// Second property list, filled alongside ObjectPropertyList when new metadata is
        /// generated.
        /// </summary>
        [DataMember(Order = 12)]
        public IList<dvObjectProperty> NewObjectPropertyList { get; set; }

        /// <summary>
        /// IsFavorite and IsWorkspace share data member order 13; equal orders are serialized
        /// alphabetically by name, so leave both orders as they are.
        /// </summary>
        [DataMember(Order = 13)]
        public bool IsFavorite { get; set; }

        [DataMember(Order = 13)]
        public bool IsWorkspace { get; set; }

    }
}
