/*
 * Request and response for /getfilesystem on POST or GET: the request gives a full path and a
 * dvFileSystemBrowseMode with the session GUID, and the response lists dvFileSystemEntry items as
 * an IList.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace cyravik.AdminContract.Operations.FileSystem
{
    [Description("Browse the local filesystem")]
    [Route("/getfilesystem", "POST,GET")]
    [DataContract]
    public class GetFileSystem : IRequiresAdminSession
    {
        /// <summary>
        /// Any string is accepted; the contract does not check that it is absolute or exists.
        /// </summary>
        [DataMember(Order = 11)]
        public string FullPath { get; set; }

        [DataMember(Order = 12)]
        public dvFileSystemBrowseMode BrowseMode { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetFileSystemResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dvFileSystemEntry> ResultList { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
