/*
 * Request and response contracts for the older dashboard call at /getdashboardcontent, which its
 * description marks as deprecated in favour of GetDashboard. Next to the session GUID, the request
 * adds a dvDashboardType selector. The response offers six dtoObjectsBase lists, split into
 * objects and documents and into the user's edits, everyone's edits and the user's views, plus a
 * list of tasks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using System;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;


namespace cyravik.Contract.Operations.DashboardFunctions
{
    [DataContract]
    [Description("Retrieves dashboard content, e.g. list of recently edited documents. DEPRECATED / not called by cyravik clients anymore. Will be removed 2024.")]
    [Route("/getdashboardcontent", Verbs = "GET,POST")]
    public class GetDashboardContent : IRequiresDvSession
    {
        /// <summary>
        /// Kind of dashboard content requested; the response has no field that echoes it back.
        /// </summary>
        [DataMember(Order = 10)]
        public dvDashboardType DashboardContentType { get; set; }

        /// <summary>
        /// The session GUID identifying the current user session.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Guid SessionGuid { get; set; }
    }



    [DataContract]

    public class GetDashboardContentResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<cyravik.Contract.Dto.dtoObjectsBase> MyRecentlyEditedObjectsList { get; set; }

        [DataMember(Order = 11)]
        public IList<cyravik.Contract.Dto.dtoObjectsBase> MyRecentlyEditedDocumentsList { get; set; }

        [DataMember(Order = 12)]
        public IList<cyravik.Contract.Dto.dtoObjectsBase> RecentlyEditedObjectsList { get; set; }

        [DataMember(Order = 13)]
        public IList<cyravik.Contract.Dto.dtoObjectsBase> RecentlyEditedDocumentsList { get; set; }


        [DataMember(Order = 14)]
        public IList<cyravik.Contract.Dto.dtoObjectsBase> MyRecentlySeenObjectsList { get; set; }

        [DataMember(Order = 15)]
        public IList<cyravik.Contract.Dto.dtoObjectsBase> MyRecentlySeenDocumentsList { get; set; }

        /// <summary>
        /// Order 90 leaves a gap after 15, so task results serialize after every object list.
        /// </summary>
        [DataMember(Order = 90)]
        public IList<cyravik.Contract.Dto.dtoTask> TaskResultList { get; set; }

        /// <summary>
        /// The status of the response, including error information if any.
        /// </summary>
        [DataMember(Order = 1)]
        public ServiceStack.ResponseStatus ResponseStatus { get; set; }
    }



}
