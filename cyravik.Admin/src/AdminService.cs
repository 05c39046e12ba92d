/*
 * Runs as a Windows service that hands startup and shutdown to a ServiceHost supplied by the
 * caller. OnStart starts the server and then the background services, and stops the service if
 * that fails. OnStop tears them down in reverse order and logs any failure as a warning.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading.Tasks;
using cyravik.Admin.Helpers;

namespace cyravik.Admin
{
    public partial class AdminService : ServiceBase
    {
        ServiceHost _serviceHost = null;

        public AdminService(ServiceHost serviceHost)
        {
            InitializeComponent();
            _serviceHost = serviceHost;
        }

        protected override void OnStart(string[] args)
        {
            // Startup runs on a task so that OnStart returns at once, even while StartServer is
            // still waiting in its WMI retry loop.
            Task.Factory.StartNew(() =>
            {
                bool success = false;
                try
                {
                    success= _serviceHost.StartServer();
                    _serviceHost.StartBackgroundServices();
                }
                catch (Exception ex)
                {
                    clsHelper.WriteEventLogEntry($"Could not start service. Details: {ex.ToString()}", EventLogEntryType.Error);
                }

                // prevent endless installation, stop service if start fails
                if (!success)
                {
                    // The host is cleared before Stop so that OnStop returns early instead of
                    // tearing down a host that never started.
                    _serviceHost = null;
                    this.Stop();
                }
            });
        }

        protected override void OnStop()
        {
            if (_serviceHost == null)
                return;

            try
            {
                _serviceHost.StopBackgroundServices();
                _serviceHost.StopServer();
            }
            catch (Exception ex)
            {
                clsHelper.WriteEventLogEntry($"Could not stop service. Details: {ex.ToString()}", EventLogEntryType.Warning);
            }
        }
    }
}
