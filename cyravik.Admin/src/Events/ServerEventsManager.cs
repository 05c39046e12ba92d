/*
 * Keeps one lazily created instance that forwards progress events from the backup manager, and
 * from any install manager passed to RegisterInstallManager, to every connected ServiceStack
 * server-sent-event client. The IServerEvents service is resolved from the host container on first
 * use and cached in a static field until InvalidateServerEvents clears it. Creating the instance
 * subscribes to backup events, so that subscription exists once the Instance property has been
 * read. The Send methods do nothing when no IServerEvents can be resolved, and Remove unregisters
 * the subscriptions that belong to one user id.
 */
using System;
using System.Collections.Generic;
using ServiceStack;
using cyravik.Admin.Logic.Installation;
using log4net;
using cyravik.Admin.Helper;
using cyravik.Admin.Logic.Backup;
using cyravik.Contract.Common;
using cyravik.AdminContract.Common;
using cyravik.AdminContract;
using cyravik.AdminContract.Dto;

namespace cyravik.Admin.Events
{
	public class ServerEventsManager
    {
        protected ILog _log = LogManager.GetLogger("cyravik.Admin.Events");

        static readonly Lazy<ServerEventsManager> _instance = new Lazy<ServerEventsManager>(() =>
        {
            return new ServerEventsManager();
        });

        static IServerEvents _serverEvents = null;
        public static IServerEvents ServerEvents
        {
            get
            {
                // Resolution is tried again on each access while the cached value is still null,
                // so an IServerEvents registered in the container later is still picked up.
                if (_serverEvents == null)
                {
                    _serverEvents = ServiceStackHost.Instance.Container.TryResolve<IServerEvents>();
                }

                return _serverEvents;
            }
        }

		/// <summary>
		/// Clearing the cache makes the next ServerEvents access resolve the service from the
		/// container again.
		/// </summary>
		public static void InvalidateServerEvents()
        {
            _serverEvents = null;
        }

        /// <summary>
        /// Copies the five fields one by one into a new admin event; the source object is not kept.
        /// </summary>
        public static AdminInformationEventArgs TranslateGlobalInformationEvent(GlobalInformationEventArgs info)
        {
            AdminInformationEventArgs i = new AdminInformationEventArgs();

            i.Message = info.Message;
            i.MessageType = info.MessageType;
            i.OperationType = info.OperationType;
            i.Progress = info.Progress;
            i.Datetime = info.Datetime;

            return i;
        }

        /// <summary>
        /// Private, so only the Lazy factory creates the object, and the backup handler is attached
        /// once, on the first read of Instance.
        /// </summary>
        private ServerEventsManager() {
            BackupManager.Instance.BackupInformationEvent += BackupManager_OnBackupInformationEvent;
        }

        /// <summary>
        /// Each call adds another handler, so registering the same InstallManager twice sends each
        /// of its events twice.
        /// </summary>
        internal void RegisterInstallManager(InstallManager im)
        {
            im.InstallProcessEvent += InstallManager_OnInstallProcessEvent;
        }

        private void InstallManager_OnInstallProcessEvent(object sender, AdminInformationEventArgs e)
        {
            // Instance and this are the same object, because the constructor is reached only
            // through the Lazy factory.
            Instance.SendInformation(e);
        }

        private void BackupManager_OnBackupInformationEvent(object sender, AdminInformationEventArgs e)
        {
            Instance.SendInformation(e);
        }

        public static ServerEventsManager Instance
        {
            get { return _instance.Value; }
        }

        public void OnConnect(IEventSubscription subscription, Dictionary<string, string> connectionArguments)
        {

        }
        public void OnCreated(IEventSubscription subscription, ServiceStack.Web.IRequest request)
        {

        }

        public void OnInit(ServiceStack.Web.IRequest request)
        {
            
        }

        public void OnSubscribe(IEventSubscription subscription)
        {

        }

        public void OnUnsubscribe(IEventSubscription subscription)
        {

        }

        public void SendAction(dtoInfoAction action)
        {
            // Clients receive this message under the "cmd.sendAction" selector.
            ServerEvents?.NotifyAll("cmd.sendAction", action);
        }

        public void SendPerformance(dtoInfoAction action)
        {
            // The cast to object picks the NotifyAll overload that takes no selector string.
            ServerEvents?.NotifyAll((object)action);
        }

        public void SendInformation(AdminInformationEventArgs action)
        {
            ServerEvents?.NotifyAll("cmd.sendInformation", action);
        }

        public void RemoveAll()
        {
            // Only expired subscriptions are cleared here; live ones stay registered.
            ServerEvents?.RemoveExpiredSubscriptions();
        }

        public void Remove(string sessionId)
        {
            // Expired entries are swept first, so the lookup below sees only live subscriptions.
            ServerEvents.RemoveExpiredSubscriptions();

            // The sessionId argument is matched against the user id of each subscription.
            var infos = ServerEvents.GetSubscriptionInfosByUserId(sessionId);

            foreach (var info in infos)
            {
                // The returned task is not awaited, so the log line and the next iteration run
                // before the unregistration has necessarily finished.
                ServerEvents.UnRegisterAsync(info.SubscriptionId);
                _log.DebugFormat("Unregister SSE Subscription {0} for {1}", info.SubscriptionId, info.SessionId);
            }
            // A second sweep runs after the unregistrations have been started.
            ServerEvents.RemoveExpiredSubscriptions();
        }
    }
}
