/*
 * Drives one update run as a message loop over an IPC connection opened as the Updater unit,
 * taking the setup file path as its only argument. About once a second it reads one state message
 * and reacts according to its state and sender. The Service's AgentCalled names the service to
 * stop, the Updater's AgentCalled runs the setup through CallerLogic and restarts that service,
 * and the Service's Finalize ends the process. The loop also stops when a read returns null or the
 * service cannot be restarted.
 */
using cyravik.UpdateCommon;
using System;
using System.Threading;

namespace cyravik.UpdateCaller
{
    
    class Program
    {
        /// <summary>
        /// Loop exit flag, set on a null read, on a failed service restart and on Finalize.
        /// </summary>
        private static bool _cancel = false;

        static void Main(string[] args)
        {
            // Any other argument count ends the program without connecting.
            if (args.Length == 1)
            {
                using (IPCHandler _updateHandler = new IPCHandler(UpdateUnit.Updater))
                {
                    IPCUpdateState update = null;
                    string updatefile = args[0];
                    string servicename = null;

                    _updateHandler.Connect();

                    while (!_cancel)
                    {
                        update = _updateHandler.Read();
                        if (update != null)
                        {
                            // A System AgentCallFinished is answered with the same state.
                            if (update.State == UpdateState.AgentCallFinished && update.CommittedBy == UpdateUnit.System)
                            {
                                _updateHandler.Send(new IPCUpdateState() { State = UpdateState.AgentCallFinished });
                            }

                            if (update.State == UpdateState.AgentCalled && update.CommittedBy == UpdateUnit.Service)
                            {
                                // Kept across loop iterations so the later Updater branch can
                                // restart the same service.
                                servicename = update.Message;

                                try
                                {
                                    CallerLogic.StopService(servicename);
                                }
                                catch (Exception)
                                {
                                    _updateHandler.Send(new IPCUpdateState() { State = UpdateState.AgentCalled, Message = "WARN:Could not stop updateservice." });
                                }
                                // A fixed three-second pause follows the stop attempt, whether it
                                // succeeded or not, before the stopped notice is sent.
                                Thread.Sleep(3000);
                                _updateHandler.Send(new IPCUpdateState() { State = UpdateState.AgentCalled, Message = "UpdateService stopped." });
                            }

                            if (update.State == UpdateState.AgentCalled && update.CommittedBy == UpdateUnit.Updater)
                            {
                                _updateHandler.Send(new IPCUpdateState() { State = UpdateState.AgentCalled, Message = "Starting update:" + updatefile });
                                // StartUpdate blocks until the installer exits and reports its own
                                // outcome, so the restart below also runs after a failed install.
                                CallerLogic.StartUpdate(_updateHandler, updatefile);
                                try
                                {
                                    CallerLogic.StartService(servicename);
                                }
                                catch (Exception)
                                {
                                    _updateHandler.Send(new IPCUpdateState() { State = UpdateState.UpdateFailed, Message = "Service is not running." });
                                    // A service that cannot be restarted ends the loop after the
                                    // failure is reported.
                                    _cancel = true;
                                }
                            }

                            if (update.State == UpdateState.Finalize && update.CommittedBy == UpdateUnit.Service)
                            {
                                _cancel = true;
                                _updateHandler.Send(new IPCUpdateState() { State = UpdateState.Finalize, Message= updatefile});
                                // Exit ends the process at once, so the flag set above is never
                                // checked again.
                                Environment.Exit(0);
                            }
                        }
                        else
                        {
                            // A null read stops the loop once the sleep below has passed.
                            _cancel = true;
                        }
                        // Limits polling to one read per second.
                        Thread.Sleep(1000);
                    }
                }
            }
        }
    }
}
