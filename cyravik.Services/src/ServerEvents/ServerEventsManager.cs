/*
 * Bridges the application to ServiceStack server events. A lazily created singleton subscribes to
 * the global database and backup managers' information events and forwards each payload to the
 * maintenance channel; it also delivers chat and user messages. The IServerEvents service is
 * resolved from the ServiceStack container on first use and cached in a static field. QueueMessage
 * hands messages to the background task's queue instead of sending them at once.
 */
using System;
using System.Collections.Generic;
using ServiceStack;
using System.Diagnostics.CodeAnalysis;
using ServiceStack.Text;
using cyravik.Data.Dal;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Common;
using cyravik.Services.Common;
using cyravik.Data;
using cyravik.Contract;
using cyravik.Contract.ServerEvents;
using cyravik.Services.Maintenance.Database;
using cyravik.Services.Maintenance.Backup;

namespace cyravik.Services.ServerEvents
{
    public class ServerEventsManager
    {
        /// <summary>
        /// Lazy makes construction happen once, on first access to Instance, so the event
        /// subscriptions are also made only once.
        /// </summary>
        private static readonly Lazy<ServerEventsManager> _instance = new Lazy<ServerEventsManager>(() => new ServerEventsManager());

        public static IServerEvents ServerEvents
        {
            get
            {
                // TryResolve returns null when no IServerEvents is registered; a null result is
                // not treated as final, so the next access tries again.
                if (_serverEvents == null)
                {
                    _serverEvents = ServiceStackHost.Instance.Container.TryResolve<IServerEvents>();
                }
                return _serverEvents;
            }
        }


        protected global::log4net.ILog _log = global::log4net.LogManager.GetLogger("cyravik.Services.Events");

        private static IServerEvents _serverEvents = null;


        private ServerEventsManager()
        {
            StaticObjects.GlobalDatabaseManager.DatabaseInformationEvent += GlobalDatabaseManager_OnDatabaseInformation;
            StaticObjects.GlobalBackupManager.BackupInformationEvent += GlobalBackupManager_OnBackupInformation;
        }

        private void GlobalDatabaseManager_OnDatabaseInformation(object sender, GlobalInformationEventArgs e)
        {
            SendInformation(e);
        }

        private void GlobalBackupManager_OnBackupInformation(object sender, GlobalInformationEventArgs e)
        {
            SendInformation(e);
        }


        public static ServerEventsManager Instance
        {
            get
            {
                return _instance.Value;
            }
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

        public void Remove(String sessionId)
        {
        }

        public void OnSubscribe(IEventSubscription subscription)
        {
            // The placeholders are reordered so the output shows the user name, then the user id,
            // then the subscription id.
            _log.DebugFormat("Subscribe: User {1} ({2}) {0}", subscription.SubscriptionId, subscription.UserName, subscription.UserId);
        }

        public void OnUnsubscribe(IEventSubscription subscription)
        {
            _log.DebugFormat(" Unsubscribe: User {1} ({2}) {0}", subscription.SubscriptionId, subscription.UserName, subscription.UserId);
        }

        public void SendInformation(object action)
        {
            ServerEvents.NotifyChannel("maintenance", "cmd.sendInformation", action);
        }

        internal void SendChat(Usersessions activeUserSession, cyravik.Contract.Operations.ChatFunctions.Chat chatRequest)
        {
            // A positive recipient id sends the message to that user only, passing the id's string
            // form as the user name. Otherwise the message is broadcast on the chat channel,
            // prefixed with the sender's login name and a colon.
            if (chatRequest.ChatRecipientUser > 0)
            {
                ServerEvents.NotifyUserName(chatRequest.ChatRecipientUser.ToString(), "cmd.sendChat", chatRequest.ChatMessage);
            }
            else
            {
                ServerEvents.NotifyChannel("chat", "cmd.sendChat", activeUserSession.Userloginname + ": " + chatRequest.ChatMessage);
            }
        }

        internal void SendUserMessage(UserMessage userMessage)
        {
            // ReceiverId is likewise sent as its string form in the user-name slot.
            ServerEvents.NotifyUserName(userMessage.ReceiverId.ToString(), "cmd.sendUserMessage", userMessage);
        }

        internal void QueueMessage(ServerBaseMessage msg)
        {
            BackgroundTasks.ServerEventsBackgroundTask.ServerEventsQueue.Add(msg);
        }
    }
}
