// Stand-in for ServiceStack's server events (ServerEventsFeature, IServerEvents, IEventSubscription): server-sent
// events on /event-stream, kept alive by /event-heartbeat and ended by /event-unregister. Each message is written
// as "id: <n>\ndata: [<channel>@]<selector> <json>\n\n"; the first one is "cmd.onConnect" with the subscription's URLs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Auth;
using ServiceStack.Text;
using ServiceStack.Web;

namespace ServiceStack
{
    public interface IEventSubscription : IDisposable
    {
        DateTime CreatedAt { get; }
        DateTime LastPulseAt { get; set; }
        string[] Channels { get; }
        string UserId { get; }
        string UserName { get; }
        string DisplayName { get; }
        string SessionId { get; }
        string SubscriptionId { get; }
        string UserAddress { get; set; }
        bool IsAuthenticated { get; }
        bool IsClosed { get; }
        Dictionary<string, string> ConnectArgs { get; set; }
        Dictionary<string, string> Meta { get; set; }
        void Publish(string selector, string message);
        void Pulse();
        void Unsubscribe();
    }

    public class SubscriptionInfo
    {
        public DateTime CreatedAt { get; set; }
        public string[] Channels { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string DisplayName { get; set; }
        public string SessionId { get; set; }
        public string SubscriptionId { get; set; }
        public string UserAddress { get; set; }
        public bool IsAuthenticated { get; set; }
        public Dictionary<string, string> Meta { get; set; }
    }

    public interface IServerEvents : IDisposable
    {
        void NotifyAll(string selector, object message);
        void NotifyChannel(string channel, string selector, object message);
        void NotifySubscription(string subscriptionId, string selector, object message, string channel = null);
        void NotifyUserId(string userId, string selector, object message, string channel = null);
        void NotifyUserName(string userName, string selector, object message, string channel = null);
        void NotifySession(string sessionId, string selector, object message, string channel = null);
        SubscriptionInfo GetSubscriptionInfo(string id);
        List<SubscriptionInfo> GetSubscriptionInfosByUserId(string userId);
        List<SubscriptionInfo> GetSubscriptionInfosBySessionId(string sessionId);
        List<SubscriptionInfo> GetAllSubscriptionInfos();
        void Register(IEventSubscription subscription, Dictionary<string, string> connectArgs = null);
        void UnRegister(string subscriptionId);
        Task UnRegisterAsync(string subscriptionId, CancellationToken token = default(CancellationToken));
        int RemoveExpiredSubscriptions();
        void Reset();
        void Start();
        void Stop();
    }

    public static class ServerEventExtensions
    {
        /// <summary>Sends the message to everybody with the selector "cmd.&lt;type name&gt;".</summary>
        public static void NotifyAll(this IServerEvents server, object message)
        {
            server.NotifyAll("cmd." + message.GetType().Name, message);
        }

        public static void NotifyChannel(this IServerEvents server, string channel, object message)
        {
            server.NotifyChannel(channel, "cmd." + message.GetType().Name, message);
        }
    }

    public class ServerEventsFeature : IPlugin
    {
        /// <summary>
        /// NotifyChannelOfSubscriptions stays false here. ServiceStack's feature turns it on by
        /// default, so cmd.onJoin and cmd.onLeave go out there unless it is switched off.
        /// </summary>
        public ServerEventsFeature()
        {
            StreamPath = "/event-stream";
            HeartbeatPath = "/event-heartbeat";
            UnRegisterPath = "/event-unregister";
            SubscribersPath = "/event-subscribers";
            IdleTimeout = TimeSpan.FromSeconds(30);
            HeartbeatInterval = TimeSpan.FromSeconds(10);
        }

        public string StreamPath { get; set; }
        public string HeartbeatPath { get; set; }
        public string UnRegisterPath { get; set; }
        public string SubscribersPath { get; set; }
        public TimeSpan IdleTimeout { get; set; }
        public TimeSpan HeartbeatInterval { get; set; }
        public bool LimitToAuthenticatedUsers { get; set; }
        public bool NotifyChannelOfSubscriptions { get; set; }
        public bool ValidateUserAddress { get; set; }

        public Action<IEventSubscription, Dictionary<string, string>> OnConnect { get; set; }
        public Action<IEventSubscription, IRequest> OnCreated { get; set; }
        public Action<IRequest> OnInit { get; set; }
        public Action<IEventSubscription> OnSubscribe { get; set; }
        public Action<IEventSubscription> OnUnsubscribe { get; set; }

        /// <summary>
        /// No handler is registered for SubscribersPath here, so the updateSubscriberUrl sent on
        /// connect reaches nothing. ServiceStack's feature serves the subscriber list and
        /// subscription updates on that path.
        /// </summary>
        public void Register(IAppHost appHost)
        {
            var server = new MemoryServerEvents(this);
            appHost.Container.Register<IServerEvents>(server);
            appHost.RawHandlers[StreamPath] = (req, res) => StreamAsync(server, req, res);
            appHost.RawHandlers[HeartbeatPath] = (req, res) =>
            {
                var id = req.QueryString["id"] ?? req.FormData["id"];
                var sub = server.GetSubscription(id);
                if (sub == null || (ValidateUserAddress && sub.UserAddress != req.UserHostAddress))
                {
                    res.StatusCode = 404;
                    res.StatusDescription = "Subscription '" + id + "' does not exist.";
                }
                else
                {
                    sub.Pulse();
                }
                res.End();
                return Task.CompletedTask;
            };
            appHost.RawHandlers[UnRegisterPath] = async (req, res) =>
            {
                var id = req.QueryString["id"] ?? req.FormData["id"];
                await server.UnRegisterAsync(id);
                res.End();
            };
        }

        private async Task StreamAsync(MemoryServerEvents server, IRequest req, IResponse res)
        {
            OnInit?.Invoke(req);
            var session = req.GetSession();
            if (LimitToAuthenticatedUsers && (session == null || !session.IsAuthenticated))
            {
                res.StatusCode = 401;
                res.StatusDescription = "Not Authenticated";
                res.End();
                return;
            }

            var channels = (req.QueryString["channels"] ?? req.QueryString["channel"] ?? "*")
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var sub = new EventSubscription(res, channels)
            {
                UserId = session?.UserAuthId,
                UserName = session?.UserName,
                DisplayName = session?.DisplayName,
                SessionId = req.GetSessionId(),
                IsAuthenticated = session?.IsAuthenticated == true,
                UserAddress = req.UserHostAddress,
            };
            sub.OnUnsubscribe = s =>
            {
                server.Remove(s);
                OnUnsubscribe?.Invoke(s);
                if (NotifyChannelOfSubscriptions)
                    foreach (var channel in s.Channels)
                        server.NotifyChannel(channel, "cmd.onLeave", server.ToInfo(s));
            };
            OnCreated?.Invoke(sub, req);

            res.ContentType = MimeTypes.ServerSentEvents;
            res.AddHeader("Cache-Control", "no-cache");
            if (res.OriginalResponse is HttpListenerResponse listenerResponse)
                listenerResponse.SendChunked = true;

            var baseUrl = req.GetBaseUrl();
            var connectArgs = new Dictionary<string, string>
            {
                { "id", sub.SubscriptionId },
                { "unRegisterUrl", baseUrl.CombineWith(UnRegisterPath) + "?id=" + sub.SubscriptionId },
                { "heartbeatUrl", baseUrl.CombineWith(HeartbeatPath) + "?id=" + sub.SubscriptionId },
                { "updateSubscriberUrl", baseUrl.CombineWith("/event-subscribers/" + sub.SubscriptionId) },
                { "userId", sub.UserId },
                { "isAuthenticated", sub.IsAuthenticated ? "true" : "false" },
                { "displayName", sub.DisplayName },
                { "channels", string.Join(",", channels) },
                { "heartbeatIntervalMs", ((long)HeartbeatInterval.TotalMilliseconds).ToString() },
                { "idleTimeoutMs", ((long)IdleTimeout.TotalMilliseconds).ToString() },
            };
            sub.ConnectArgs = connectArgs;
            server.Register(sub, connectArgs);
            OnConnect?.Invoke(sub, connectArgs);
            OnSubscribe?.Invoke(sub);
            if (NotifyChannelOfSubscriptions)
                foreach (var channel in channels)
                    server.NotifyChannel(channel, "cmd.onJoin", server.ToInfo(sub));

            // The stream stays open until the subscription ends (unregistered, expired or the client went away).
            await sub.Closed.Task;
        }
    }

    internal class EventSubscription : IEventSubscription
    {
        private readonly IResponse _response;
        private readonly object _writeLock = new object();
        private long _msgId;

        public EventSubscription(IResponse response, string[] channels)
        {
            _response = response;
            Channels = channels;
            SubscriptionId = Guid.NewGuid().ToString("N");
            CreatedAt = DateTime.UtcNow;
            LastPulseAt = CreatedAt;
            Meta = new Dictionary<string, string>();
        }

        public TaskCompletionSource<bool> Closed { get; } = new TaskCompletionSource<bool>();
        public Action<IEventSubscription> OnUnsubscribe { get; set; }
        public DateTime CreatedAt { get; }
        public DateTime LastPulseAt { get; set; }
        public string[] Channels { get; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string DisplayName { get; set; }
        public string SessionId { get; set; }
        public string SubscriptionId { get; }
        public string UserAddress { get; set; }
        public bool IsAuthenticated { get; set; }
        public bool IsClosed { get; private set; }
        public Dictionary<string, string> ConnectArgs { get; set; }
        public Dictionary<string, string> Meta { get; set; }

        public bool HasChannel(string channel) => Channels.Contains("*") || Channels.Contains(channel);

        public void Publish(string selector, string message)
        {
            if (IsClosed) return;
            try
            {
                lock (_writeLock)
                {
                    var frame = "id: " + Interlocked.Increment(ref _msgId) + "\ndata: " + selector + " " + message + "\n\n";
                    var bytes = Encoding.UTF8.GetBytes(frame);
                    _response.OutputStream.Write(bytes, 0, bytes.Length);
                    _response.OutputStream.Flush();
                }
            }
            catch (Exception)
            {
                Unsubscribe();
            }
        }

        public void Pulse() => LastPulseAt = DateTime.UtcNow;

        public void Unsubscribe()
        {
            if (IsClosed) return;
            IsClosed = true;
            try { OnUnsubscribe?.Invoke(this); } catch { }
            try { _response.End(); } catch { }
            Closed.TrySetResult(true);
        }

        public void Dispose() => Unsubscribe();
    }

    /// <summary>Subscriptions of this process, and the messages sent to them.</summary>
    public class MemoryServerEvents : IServerEvents
    {
        private readonly ServerEventsFeature _feature;
        private readonly ConcurrentDictionary<string, IEventSubscription> _subscriptions = new ConcurrentDictionary<string, IEventSubscription>();

        public MemoryServerEvents(ServerEventsFeature feature)
        {
            _feature = feature;
        }

        internal IEventSubscription GetSubscription(string id)
        {
            if (id == null) return null;
            _subscriptions.TryGetValue(id, out var sub);
            return sub;
        }

        internal void Remove(IEventSubscription sub) => _subscriptions.TryRemove(sub.SubscriptionId, out _);

        internal SubscriptionInfo ToInfo(IEventSubscription s)
        {
            return new SubscriptionInfo
            {
                CreatedAt = s.CreatedAt,
                Channels = s.Channels,
                UserId = s.UserId,
                UserName = s.UserName,
                DisplayName = s.DisplayName,
                SessionId = s.SessionId,
                SubscriptionId = s.SubscriptionId,
                UserAddress = s.UserAddress,
                IsAuthenticated = s.IsAuthenticated,
                Meta = s.Meta,
            };
        }

        private static string Serialize(object message) => message is string s ? s : JsonSerializer.SerializeToString(message);

        private void Send(IEnumerable<IEventSubscription> subs, string selector, object message, string channel = null)
        {
            var text = Serialize(message);
            if (channel != null && !selector.Contains("@"))
                selector = channel + "@" + selector;
            foreach (var sub in subs.ToList())
                sub.Publish(selector, text);
        }

        private IEnumerable<IEventSubscription> InChannel(IEnumerable<IEventSubscription> subs, string channel)
        {
            return channel == null ? subs : subs.Where(s => s.Channels.Contains("*") || s.Channels.Contains(channel));
        }

        public void NotifyAll(string selector, object message) => Send(_subscriptions.Values, selector, message);

        public void NotifyChannel(string channel, string selector, object message)
            => Send(InChannel(_subscriptions.Values, channel), selector, message, channel);

        public void NotifySubscription(string subscriptionId, string selector, object message, string channel = null)
            => Send(_subscriptions.Values.Where(s => s.SubscriptionId == subscriptionId), selector, message, channel);

        public void NotifyUserId(string userId, string selector, object message, string channel = null)
            => Send(InChannel(_subscriptions.Values.Where(s => s.UserId == userId), channel), selector, message, channel);

        public void NotifyUserName(string userName, string selector, object message, string channel = null)
            => Send(InChannel(_subscriptions.Values.Where(s => s.UserName == userName), channel), selector, message, channel);

        public void NotifySession(string sessionId, string selector, object message, string channel = null)
            => Send(InChannel(_subscriptions.Values.Where(s => s.SessionId == sessionId), channel), selector, message, channel);

        public SubscriptionInfo GetSubscriptionInfo(string id)
        {
            var sub = GetSubscription(id);
            return sub == null ? null : ToInfo(sub);
        }

        public List<SubscriptionInfo> GetSubscriptionInfosByUserId(string userId)
            => _subscriptions.Values.Where(s => s.UserId == userId).Select(ToInfo).ToList();

        public List<SubscriptionInfo> GetSubscriptionInfosBySessionId(string sessionId)
            => _subscriptions.Values.Where(s => s.SessionId == sessionId).Select(ToInfo).ToList();

        public List<SubscriptionInfo> GetAllSubscriptionInfos() => _subscriptions.Values.Select(ToInfo).ToList();

        public void Register(IEventSubscription subscription, Dictionary<string, string> connectArgs = null)
        {
            _subscriptions[subscription.SubscriptionId] = subscription;
            if (connectArgs != null)
                subscription.Publish("cmd.onConnect", JsonSerializer.SerializeToString(connectArgs));
        }

        public void UnRegister(string subscriptionId)
        {
            var sub = GetSubscription(subscriptionId);
            sub?.Unsubscribe();
        }

        public Task UnRegisterAsync(string subscriptionId, CancellationToken token = default(CancellationToken))
        {
            UnRegister(subscriptionId);
            return Task.CompletedTask;
        }

        /// <summary>Ends the subscriptions whose client sent no heartbeat within the idle timeout.</summary>
        public int RemoveExpiredSubscriptions()
        {
            var limit = DateTime.UtcNow - _feature.IdleTimeout;
            var expired = _subscriptions.Values.Where(s => s.LastPulseAt < limit).ToList();
            foreach (var sub in expired)
                sub.Unsubscribe();
            return expired.Count;
        }

        public void Reset()
        {
            foreach (var sub in _subscriptions.Values.ToList())
                sub.Unsubscribe();
        }

        public void Start()
        {
        }

        public void Stop() => Reset();

        public void Dispose() => Reset();
    }
}
