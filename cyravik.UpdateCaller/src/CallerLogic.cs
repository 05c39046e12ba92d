/*
 * Runs a setup file without user interaction and stops or starts a named service for the update
 * caller. StartUpdate chooses msiexec or the file itself by its extension, waits for the installer
 * to exit, and reports progress and the outcome as IPCUpdateState messages through the handler
 * passed in. Errors inside its try block are sent as failed states rather than thrown.
 * StartService and StopService wrap a Service object and throw when its result code is not
 * accepted; Program catches these and reports them.
 */
using cyravik.UpdateCommon;
using cyravik.Admin.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace cyravik.UpdateCaller
{
    class CallerLogic
    {
        /// <summary>
        /// Starts the setup proccess.
        /// </summary>
        /// <param name="updateHandler">Used to report the status to the caller</param>
        /// <param name="filename">Name of the setup file</param>
        internal static void StartUpdate(UpdateCommon.IPCHandler updateHandler, string filename)
        {
           
            FileInfo info = new FileInfo(filename);
            Process proc = null;

            try
            {
                if (info.Exists)
                {
                    // ToUpper makes the check case-insensitive, so setup.msi and SETUP.Msi both go
                    // through msiexec. Any extension other than .msi or .exe leaves proc null,
                    // which ends in the "Could not create setup call" failure.
                    if (info.Extension.ToUpper().Equals(".MSI"))
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = "msiexec";
                        // The full path is quoted so that a path containing spaces stays a single
                        // argument. /quiet and /norestart ask msiexec to install unattended and
                        // without a reboot.
                        startInfo.Arguments = "/package \"" + info.FullName + "\" /quiet /norestart";

                        proc = Process.Start(startInfo);
                        // InProgress is sent only after Process.Start returns, so a start that
                        // throws goes straight to the catch block as UpdateFailed.
                        updateHandler.Send(new IPCUpdateState() { State = UpdateState.UpdateInProgress });
                    }
                    else if (info.Extension.ToUpper().Equals(".EXE"))
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = info.FullName;
                        // The same switches are passed in dash form; how the setup reads them
                        // depends on the executable.
                        startInfo.Arguments = "-quiet -norestart";

                        proc = Process.Start(startInfo);
                        updateHandler.Send(new IPCUpdateState() { State = UpdateState.UpdateInProgress });
                    }

                    if (proc != null)
                    {
                        // Blocks this thread until the installer exits, because ExitCode can only
                        // be read after that.
                        proc.WaitForExit();
                        // Exit codes 0 and 3010 both count as finished. The code itself travels in
                        // Message, so an exit of 1603 becomes UpdateFailed with Message "1603".
                        if (proc.ExitCode == 0 || proc.ExitCode == 3010)
                        {
                            updateHandler.Send(new IPCUpdateState() { State = UpdateState.UpdateFinished, Message = proc.ExitCode.ToString() });
                        }
                        else
                        {
                            updateHandler.Send(new IPCUpdateState() { State = UpdateState.UpdateFailed, Message = proc.ExitCode.ToString() });
                        }
                    }
                    else
                    {
                        updateHandler.Send(new IPCUpdateState() { State = UpdateState.UpdateFailed, Message = "Could not create setup call" });
                    }
                }
                else
                {
                    updateHandler.Send(new IPCUpdateState() { State = UpdateState.UpdateFailed, Message = "Could not find setup file" });
                }
            }
            catch (Exception exp)
            {
                string text = exp.ToString();
                // Exception text is capped at 1500 characters: a 4000-character trace is cut to
                // its first 1500, while shorter text is sent whole.
                updateHandler.Send(new IPCUpdateState() { State = UpdateState.UpdateFailed, Message = text.Length > 1500 ? text.Substring(0, 1500) : text });
            }
        }

        /// <summary>
        /// Starts a Windows service via WMI
        /// </summary>
        internal static void StartService(string servicename)
        {
            Service srv = new Service(servicename);

            ServiceErrorCodes status = (ServiceErrorCodes)srv.StartService();

            // An already running service counts as started, so a repeated start does not throw.
            if (status != ServiceErrorCodes.Success && status != ServiceErrorCodes.ServiceAlreadyRunning)
            {
                throw new Exception("Could not start UpdateService");
            }
        }

        /// <summary>
        /// Stops a Windows service via WMI
        /// </summary>
        internal static void StopService(string servicename)
        {
            Service srv = new Service(servicename);

            ServiceErrorCodes status = (ServiceErrorCodes)srv.StopService();

            // Unlike StartService, any code other than Success throws here.
            if (status != ServiceErrorCodes.Success)
            {
                throw new Exception("Could not stop UpdateService");
            }
        }
     }
}
