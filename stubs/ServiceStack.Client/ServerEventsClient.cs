// Stand-in for ServiceStack.Client (ServerEventsClient): reads a server-sent event stream
// (GET {baseUri}/event-stream?channels=..., lines "data: [channel@]selector json") over HttpWebRequest,
// sends heartbeats and reconnects until stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using ServiceStack.Text;

namespace ServiceStack
{
    public class ServerEventMessage
    {
        public long EventId { get; set; }
        public string Data { get; set; }
        public string Channel { get; set; }
        public string Selector { get; set; }
        public string Json { get; set; }
        public string Op { get; set; }
        public string Target { get; set; }
        public string CssSelector { get; set; }
        public Dictionary<string, string> Meta { get; set; }
    }

    /// <summary>The first message of a stream (cmd.onConnect): the subscription and its URLs.</summary>
    public class ServerEventConnect : ServerEventMessage
    {
        public string Id { get; set; }
        public string UnRegisterUrl { get; set; }
        public string HeartbeatUrl { get; set; }
        public string UpdateSubscriberUrl { get; set; }
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public bool IsAuthenticated { get; set; }
        public long HeartbeatIntervalMs { get; set; }
        public long IdleTimeoutMs { get; set; }
    }

    public delegate void ServerEventCallback(ServerEventsClient source, ServerEventMessage msg);

    public class ServerEventsClient : IDisposable
    {
        private readonly object _lock = new object();
        private volatile bool _stopped = true;
        private Thread _readerThread;
        private HttpWebRequest _streamRequest;
        private Timer _heartbeatTimer;

        public ServerEventsClient(string baseUri, params string[] channels)
        {
            BaseUri = baseUri;
            Channels = channels ?? new string[0];
            EventStreamUri = baseUri.TrimEnd('/') + "/event-stream"
                + (Channels.Length > 0 ? "?channels=" + Uri.EscapeDataString(string.Join(",", Channels)) : "");
            ServiceClient = new JsonServiceClient(baseUri);
            Handlers = new Dictionary<string, ServerEventCallback>();
        }

        public string BaseUri { get; private set; }
        public string[] Channels { get; private set; }
        public string EventStreamUri { get; set; }

        /// <summary>Shares its cookies (the session) with the event stream.</summary>
        public JsonServiceClient ServiceClient { get; set; }

        public ServerEventConnect ConnectionInfo { get; private set; }

        public Action<ServerEventConnect> OnConnect { get; set; }
        public Action<ServerEventMessage> OnMessage { get; set; }
        public Action<ServerEventMessage> OnCommand { get; set; }
        public Action<Exception> OnException { get; set; }
        public Action OnHeartbeat { get; set; }

        /// <summary>Callbacks for "cmd.{name}" messages, keyed by name.</summary>
        public Dictionary<string, ServerEventCallback> Handlers { get; private set; }

        /// <summary>Waited before connecting again after the stream broke.</summary>
        public TimeSpan ReconnectDelay { get; set; } = TimeSpan.FromSeconds(3);

        public ServerEventsClient Start()
        {
            lock (_lock)
            {
                if (!_stopped) return this;
                _stopped = false;
                _readerThread = new Thread(ReadLoop) { IsBackground = true, Name = "ServerEventsClient" };
                _readerThread.Start();
            }
            return this;
        }

        public void Stop()
        {
            string unRegisterUrl;
            lock (_lock)
            {
                if (_stopped) return;
                _stopped = true;
                unRegisterUrl = ConnectionInfo?.UnRegisterUrl;
                StopHeartbeat();
                _streamRequest?.Abort();
            }
            if (unRegisterUrl != null)
            {
                try { Post(unRegisterUrl); } catch (Exception) { /* the server may be gone already */ }
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void ReadLoop()
        {
            while (!_stopped)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(EventStreamUri);
                    request.Accept = "text/event-stream";
                    request.CookieContainer = ServiceClient.CookieContainer;
                    request.Timeout = Timeout.Infinite;
                    request.ReadWriteTimeout = Timeout.Infinite;
                    lock (_lock)
                    {
                        if (_stopped) return;
                        _streamRequest = request;
                    }
                    using (var response = request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        ReadEvents(reader);
                    if (!_stopped)
                        throw new IOException("Event stream closed by the server.");
                }
                catch (Exception ex)
                {
                    if (_stopped) return;
                    StopHeartbeat();
                    OnException?.Invoke(ex);
                }
                if (!_stopped)
                    Thread.Sleep(ReconnectDelay);
            }
        }

        private void ReadEvents(StreamReader reader)
        {
            var data = new StringBuilder();
            long eventId = 0;
            string line;
            while (!_stopped && (line = reader.ReadLine()) != null)
            {
                if (line.Length == 0)
                {
                    if (data.Length > 0)
                        Dispatch(eventId, data.ToString());
                    data.Clear();
                    continue;
                }
                if (line.StartsWith("id:"))
                    long.TryParse(line.Substring(3).Trim(), out eventId);
                else if (line.StartsWith("data:"))
                {
                    if (data.Length > 0) data.Append('\n');
                    data.Append(line.Substring(5).TrimStart(' '));
                }
            }
        }

        /// <summary>
        /// CssSelector and Meta are never filled here. ServiceStack's client takes CssSelector from
        /// the part of the selector after '$', but this stub leaves that part in Target.
        /// </summary>
        private void Dispatch(long eventId, string data)
        {
            var space = data.IndexOf(' ');
            var selector = space < 0 ? data : data.Substring(0, space);
            var json = space < 0 ? null : data.Substring(space + 1);
            string channel = null;
            var at = selector.IndexOf('@');
            if (at >= 0)
            {
                channel = selector.Substring(0, at);
                selector = selector.Substring(at + 1);
            }
            var dot = selector.IndexOf('.');
            var op = dot < 0 ? selector : selector.Substring(0, dot);
            var target = dot < 0 ? null : selector.Substring(dot + 1);

            if (op == "cmd" && target == "onConnect")
            {
                var connect = JsonSerializer.DeserializeFromString<ServerEventConnect>(json) ?? new ServerEventConnect();
                Fill(connect, eventId, data, channel, selector, json, op, target);
                ConnectionInfo = connect;
                StartHeartbeat(connect);
                OnConnect?.Invoke(connect);
                return;
            }

            var msg = new ServerEventMessage();
            Fill(msg, eventId, data, channel, selector, json, op, target);
            OnMessage?.Invoke(msg);
            if (op == "cmd")
            {
                if (target != null && Handlers.TryGetValue(target, out var handler))
                    handler(this, msg);
                OnCommand?.Invoke(msg);
            }
        }

        private static void Fill(ServerEventMessage msg, long eventId, string data, string channel, string selector, string json, string op, string target)
        {
            msg.EventId = eventId;
            msg.Data = data;
            msg.Channel = channel;
            msg.Selector = selector;
            msg.Json = json;
            msg.Op = op;
            msg.Target = target;
        }

        private void StartHeartbeat(ServerEventConnect connect)
        {
            lock (_lock)
            {
                StopHeartbeat();
                if (_stopped || connect.HeartbeatUrl == null || connect.HeartbeatIntervalMs <= 0) return;
                _heartbeatTimer = new Timer(_ => Heartbeat(connect.HeartbeatUrl), null, connect.HeartbeatIntervalMs, connect.HeartbeatIntervalMs);
            }
        }

        private void StopHeartbeat()
        {
            _heartbeatTimer?.Dispose();
            _heartbeatTimer = null;
        }

        /// <summary>A failed heartbeat drops the stream, so the read loop reports it and reconnects.</summary>
        private void Heartbeat(string heartbeatUrl)
        {
            if (_stopped) return;
            try
            {
                Post(heartbeatUrl);
                OnHeartbeat?.Invoke();
            }
            catch (Exception)
            {
                lock (_lock) _streamRequest?.Abort();
            }
        }

        private void Post(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentLength = 0;
            request.CookieContainer = ServiceClient.CookieContainer;
            using (request.GetResponse()) { }
        }
    }
}
