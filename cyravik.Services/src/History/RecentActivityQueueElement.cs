/*
 * Plain data holder that pairs a user id, an object id and an object type id with the event that
 * occurred; it has no behaviour.
 */
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System.Collections.Concurrent;
using log4net;

namespace cyravik.Services.History
{
    class RecentActivityQueueElement
    {
        internal int UserId { get; set; }
        internal int ObjectId { get; set; }
        internal int ObjectTypeId { get; set; }
        internal dvEvent EventOccurred { get; set; }
    }
}
