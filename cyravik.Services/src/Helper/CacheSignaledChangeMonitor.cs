using System;
using System.Runtime.Caching;
using cyravik.Services.Common;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Change monitor of cache entries that are dropped together when their region is signaled
    /// (Signal("CACHEREGION_SECURITY") after the access rules change); Signal(null) drops all.
    /// </summary>
    public class CacheSignaledChangeMonitor : ChangeMonitor
    {
        /// <summary>
        /// Static, so one signal reaches every monitor; each monitor stays subscribed until it is
        /// disposed.
        /// </summary>
        private static event EventHandler<SignaledChangeEventArgs> Signaled;

        private readonly string _name;
        private readonly string _uniqueId = Guid.NewGuid().ToString("N");

        public CacheSignaledChangeMonitor(string name = null)
        {
            _name = name;
            Signaled += OnSignalRaised;
            InitializationComplete();
        }

        public override string UniqueId
        {
            get { return _uniqueId; }
        }

        public static void Signal(string name = null)
        {
            Signaled?.Invoke(null, new SignaledChangeEventArgs(name));
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing keeps the static event from holding on to disposed monitors.
            Signaled -= OnSignalRaised;
        }

        private void OnSignalRaised(object sender, SignaledChangeEventArgs e)
        {
            // A null or blank signal matches every monitor, names compare case-insensitively, and
            // a monitor without a name reacts only to the signal for all.
            if (string.IsNullOrWhiteSpace(e.Name) || string.Compare(e.Name, _name, StringComparison.OrdinalIgnoreCase) == 0)
            {
                OnChanged(null);
            }
        }
    }
}
