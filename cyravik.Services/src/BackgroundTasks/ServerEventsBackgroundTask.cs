/*
 * Dispatches queued server messages on a dedicated thread, choosing a handler by the message's
 * exact runtime type. The only registered handler passes UserMessage instances to
 * ServerEventsManager.Instance. Cleanup completes the queue, so the loop ends once the remaining
 * items are drained.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using log4net;
using cyravik.Contract.ServerEvents;
using cyravik.Services.ServerEvents;
using cyravik.Services.History;

namespace cyravik.Services.BackgroundTasks
{
    public class ServerEventsBackgroundTask : IServerBackgroundTask
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Services.BackgroundTasks.ServerEventsBackgroundTask");
        
        // Thread-safe queue for event handling.
        internal static BlockingCollection<ServerBaseMessage> ServerEventsQueue = new BlockingCollection<ServerBaseMessage>();
        internal static bool StopSignal = false;

        private DateTime _lastRuntime = DateTime.Now;

        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "ServerEventsBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }

        public void RunTaskInNewThread()
        {
            var messageProcessors = new Dictionary<Type, Action<ServerBaseMessage>>()
            {
                { typeof(UserMessage), msg => SendUserMessage(msg as UserMessage) }
            };

            foreach (ServerBaseMessage serverMessage in ServerEventsQueue.GetConsumingEnumerable())
            {
                try
                {
                    // The lookup matches only the exact type. A subclass of UserMessage or any
                    // other type has no entry and throws KeyNotFoundException, which the catch
                    // logs as a warning; that message is dropped.
                    messageProcessors[serverMessage.GetType()].Invoke(serverMessage);
                }
                catch (Exception ex)
                {
                    _log.Warn("Error while sending Message.", ex);
                }
            }

            return;
        }

        private void SendUserMessage(UserMessage msg)
        {
            ServerEventsManager.Instance.SendUserMessage(msg);
        }



        public void Cleanup()
        {
            ServerEventsQueue.CompleteAdding();
        }

        #region IServerBackgroundTask Members


        public DateTime LastRuntime
        {
            get { return _lastRuntime; }
        }

        #endregion
    }
}
