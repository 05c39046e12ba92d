using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace cyravik.Admin.Helpers
{
    /// <summary>
    /// Finds the Windows service of an executable and sets its recovery actions.
    /// </summary>
    public static class ServiceHelper
    {
        public enum RecoverAction
        {
            None,
            Restart,
            Reboot,
            RunCommand
        }

        /// <summary>
        /// The service whose executable is exePath (arguments and quotes of its path ignored);
        /// null when there is none.
        /// </summary>
        public static Service GetService(string exePath)
        {
            var full = Path.GetFullPath(exePath);
            Service found = null;
            foreach (var service in Service.GetInstances())
            {
                if (found == null && string.Equals(GetExecutable(service.PathName), full, StringComparison.OrdinalIgnoreCase))
                    found = service;
                else
                    service.Dispose();
            }
            return found;
        }

        private static string GetExecutable(string pathName)
        {
            if (string.IsNullOrEmpty(pathName)) return null;
            pathName = pathName.Trim();
            if (pathName.StartsWith("\""))
            {
                var end = pathName.IndexOf('"', 1);
                return end > 0 ? pathName.Substring(1, end - 1) : null;
            }
            var exe = pathName.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            return exe > 0 ? pathName.Substring(0, exe + 4) : pathName;
        }

        /// <summary>
        /// Sets what the service control manager does after the first, second and later failures
        /// (sc failure; the failure count resets after a day, actions wait a minute).
        /// </summary>
        public static void ChangeRevoveryOption(string serviceName, RecoverAction firstFailure, RecoverAction secondFailure, RecoverAction subsequentFailures)
        {
            var actions = string.Join("/", new[] { firstFailure, secondFailure, subsequentFailures }.Select(a => ActionName(a) + "/60000"));
            var startInfo = new ProcessStartInfo("sc.exe", "failure \"" + serviceName + "\" reset= 86400 actions= " + actions)
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("Could not set the recovery options of service " + serviceName + " (sc exit code " + process.ExitCode + ").");
            }
        }

        private static string ActionName(RecoverAction action)
        {
            switch (action)
            {
                case RecoverAction.Restart: return "restart";
                case RecoverAction.Reboot: return "reboot";
                case RecoverAction.RunCommand: return "run";
                default: return "\"\"";
            }
        }
    }
}
