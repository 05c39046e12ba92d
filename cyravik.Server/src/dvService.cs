/*
 * Wraps the server engine as a Windows service. OnStart runs StartServer and
 * StartBackgroundServices on a pool thread and stops the service if either fails. OnStop shuts
 * down the background tasks and then the server, logging any error as a warning.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading.Tasks;
using cyravik.Services.Helper;

namespace cyravik.Server
{
    /// <summary>
    /// Class for cyravik.Server as Windows Service or Linux Daemon
    /// </summary>
	public class dvService : ServiceBase
	{
        private IContainer components = null;
        private ServiceHost _serviceHost;

        /// <summary>
        /// Construct class
        /// </summary>
        /// <param name="serviceHost">cyravik.Server Engine</param>
        public dvService(ServiceHost serviceHost)
        {
            // InitializeComponent sets the name "dvService" first, then the application name
            // replaces it.
            InitializeComponent();
            this.ServiceName = Services.Helper.clsHelper.GetApplicationName();
            
			_serviceHost = serviceHost;
        }

        /// <summary>
        /// Overlord to set up components for Windows Service
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "dvService";
        }

        protected override void OnStart(string[] args)
        {

            // OnStart returns at once while the startup runs on a pool thread; StartServer can
            // block indefinitely on WMI or database retries.
            Task.Factory.StartNew(() =>
            {
                bool success = false;
                try
                {
                    success = _serviceHost.StartServer();
                    if (success) _serviceHost.StartBackgroundServices();
                }
                catch (System.Exception ex)
                {
                    clsHelper.WriteEventLogEntry("Could not start service. Details: " + ex.ToString(), EventLogEntryType.Error);
                }
                // On failure the engine reference is cleared before Stop, so OnStop returns
                // without trying to stop an engine that never started.
                if (!success)
                {
                    _serviceHost = null;
                    Stop();
                }

            });
        }

        protected override void OnStop()
        {
			if (_serviceHost == null) return;

			try
			{
				// Background tasks stop before the server. Any exception goes to the event log as
				// a warning, and the service still stops.
				_serviceHost.StopBackgroundServices();

				_serviceHost.StopServer();

			}
			catch (System.Exception ex)
			{
				clsHelper.WriteEventLogEntry("Could not stop service. Details: " + ex.ToString(), EventLogEntryType.Warning);
			}
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
	}
}
