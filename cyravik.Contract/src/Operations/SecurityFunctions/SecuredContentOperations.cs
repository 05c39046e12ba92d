/*
 * Defines three secured-content operations as ServiceStack request/response pairs: listing
 * accessible collections, setting a key or passphrase, and reading content the Description marks
 * as stored encrypted. Each request is bound to its route and verbs, implements IRequiresDvSession
 * and sends SessionGuid first. Each response puts ResponseStatus at Order 1 ahead of its payload.
 * The classes share no state, so each call stands alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.SecurityFunctions
{
    [DataContract]
    #region doc
    /// <summary>
    /// Class containing the request fields for
    /// <see cref="Logic.Operations.SecurityFunctions.SecuredContentOperation.GetKeys"/>
    /// </summary>
    #endregion doc
    [Description("Gets secured content collections accessible to the currently logged in user")]
    [Route("/securedcontent_getkeys", Verbs = "GET,POST")]
    public class SecuredContent_GetKeys : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// Both filters are optional on the wire. An omitted name arrives as null, and an omitted
        /// collection type arrives as the enum's default value. Orders 11 and 12 leave 10 unused,
        /// which does not matter because only the relative order counts.
        /// </summary>
        [DataMember(Order = 11)]
        public string FilterByCollectionName { get; set; }
        [DataMember(Order = 12)]
        public Common.dvSecuredContentCollectionType FilterByCollectionType { get; set; }
    }

    [DataContract]
    #region doc
    /// <summary>
    /// Class containing the response fields for
    /// <see cref="Logic.Operations.SecurityFunctions.SecuredContentOperation.GetKeys"/>
    /// </summary>
    #endregion doc
    public class SecuredContent_GetKeysResponse : IHasResponseStatus
    {
        /// <summary>
        /// The list holds dtoSccollections entries. SetKey returns the same type singly, so a
        /// collection returned by SetKey has the same shape as an entry listed here.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoSccollections> Collections { get; set; }
        
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [DataContract]
    #region doc
    /// <summary>
    /// Class containing the request fields for
    /// <see cref="Logic.Operations.SecurityFunctions.SecuredContentOperation.SetKey"/>
    /// </summary>
    #endregion doc
    [Description("Sets a user's personal \"secured content password\" during runtime")]
    [Route("/securedcontent_setkey", Verbs = "POST")]
    public class SecuredContent_SetKey : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// OperationMode is a Common.dvSetKeyMode value. Which of the later credential and
        /// collection members a handler reads depends on that mode, and this contract does not
        /// enforce any of them.
        /// </summary>
        [DataMember(Order = 11)]
        public Common.dvSetKeyMode OperationMode { get; set; }
        /// <summary>
        /// Orders 21 to 23 group the credential strings and Orders 30 to 34 group the collection
        /// identifiers. DataContract ordering only compares Order values, so the gaps leave room
        /// for new members without shifting existing ones.
        /// </summary>
        [DataMember(Order = 21)]
        public string SecuredContentPassword { get; set; }
        [DataMember(Order = 22)]
        public string SecuredContentPassPhrase { get; set; }
        [DataMember(Order = 23)]
        public string OldSecuredContentPassPhrase { get; set; }
        [DataMember(Order = 30)]
        public int CollectionId { get; set; }
        [DataMember(Order = 31)]
        public string CollectionName { get; set; }
        /// <summary>
        /// CollectionUserId and CollectionMemberType both take default values, 0 and the enum
        /// default, when a client leaves them out.
        /// </summary>
        [DataMember(Order = 32)]
        public int CollectionUserId { get; set; }
        [DataMember(Order = 33)]
        public Common.dvSecuredContentCollectionMemberType CollectionMemberType { get; set; }
        [DataMember(Order = 34)]
        public string DeprecatedCollectionPrivateKey { get; set; }
    }

    [DataContract]
    #region doc
    /// <summary>
    /// Class containing the response fields for
    /// <see cref="Logic.Operations.SecurityFunctions.SecuredContentOperation.SetKey"/>
    /// </summary>
    #endregion doc
    public class SecuredContent_SetKeyResponse : IHasResponseStatus
    {
        /// <summary>
        /// Returns a single collection, in contrast to the list returned by GetKeys.
        /// </summary>
        [DataMember(Order = 10)]
        public dtoSccollections Collection { get; set; }
        
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [DataContract]
    #region doc
    /// <summary>
    /// Class containing the request fields for
    /// <see cref="Logic.Operations.SecurityFunctions.SecuredContentOperation.GetSecuredContent"/>
    /// </summary>
    #endregion doc
    [Description("Retrieves content that is stored in encrypted format internally")]
    [Route("/securedcontent_getsecuredcontent", Verbs = "GET,POST")]
    public class SecuredContent_GetSecuredContent : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// ObjectId and ObjectTypeDefinitionId together identify the object to read. Each one
        /// becomes 0 when omitted.
        /// </summary>
        [DataMember(Order = 11)]
        public int ObjectId { get; set; }
        [DataMember(Order = 12)]
        public int ObjectTypeDefinitionId { get; set; }
    }

    [DataContract]
    #region doc
    /// <summary>
    /// Class containing the response fields for
    /// <see cref="Logic.Operations.SecurityFunctions.SecuredContentOperation.GetSecuredContent"/>
    /// </summary>
    #endregion doc
    public class SecuredContent_GetSecuredContentResponse : IHasResponseStatus
    {
        /// <summary>
        /// Result is a single string, so the returned content travels as text rather than as bytes.
        /// </summary>
        [DataMember(Order = 10)]
        public string Result { get; set; }
        
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
