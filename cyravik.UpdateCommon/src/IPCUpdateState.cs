/*
 * Holds one serializable snapshot of an update's state, progress, message, reporting unit and
 * timestamp, and renders it as one delimited line.
 */
using System;

namespace cyravik.UpdateCommon
{
    [Serializable]
    public class IPCUpdateState
    {
        public UpdateState State { get; set; }
        public int Progress { get; set; }
        public string Message { get; set; }
        public UpdateUnit CommittedBy { get; set; }
        public long Timestamp { get; set; }

        public override string ToString()
        {
            // For example, Timestamp 5, Checking, Service, Progress 40 and Message "ok" give
            // "5:Checking:Service-40-ok"; a null Message adds nothing.
            return Timestamp.ToString() + ":" + State.ToString() + ":" +
                    CommittedBy.ToString() + "-" + Progress.ToString() + "-" + Message;
        }
    }
}
