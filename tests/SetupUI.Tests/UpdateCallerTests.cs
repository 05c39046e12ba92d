using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using cyravik.UpdateCommon;
using Xunit;

namespace SetupUI.Tests
{
    public class UpdateCallerTests
    {
        [Fact]
        public void UpdateCaller_RunsTheSetupAndReportsOverSharedMemory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "updatecaller-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string setup = Path.Combine(dir, "setup.exe"), log = Path.Combine(dir, "setup.log");
            // A fake setup: it writes its arguments only after a second, then asks for a restart (3010).
            File.WriteAllText(setup, "#!/bin/sh\nsleep 1\necho \"$@\" > '" + log + "'\nexit 3010\n");
            // The script needs the execute bit, so this test only runs where chmod and /bin/sh
            // exist.
            Process.Start("chmod", "+x " + setup).WaitForExit();

            // The update service's side: it creates the shared memory and calls the agent with its service name.
            var service = new IPCHandler(UpdateUnit.Service);
            service.Connect();
            var memory = IPCHandler.mmfIPC; // keeps the named shared memory alive after 016 disposes its handles
            service.Send(new IPCUpdateState { State = UpdateState.AgentCalled, Message = "cyravik.UpdateService" });

            // Runs the UpdateCaller entry point on its own thread, with the setup path as the only
            // argument, so the test can read the shared memory while the caller runs.
            var caller = new Thread(() => Assembly.Load("cyravik.UpdateCaller").EntryPoint.Invoke(null, new object[] { new[] { setup } }));
            caller.Start();
            var seen = new List<string>();
            // Polls in 200 ms steps and records each distinct State:Message pair once.
            // ObjectDisposedException is ignored while the caller releases its handles.
            while (!caller.Join(200))
            {
                try
                {
                    var s = service.Read();
                    if (s != null && !seen.Contains(s.State + ":" + s.Message)) seen.Add(s.State + ":" + s.Message);
                }
                catch (ObjectDisposedException) { }
            }

            // The one-second sleep in the script means the log exists only if the caller waited
            // for setup to exit.
            Assert.Equal("-quiet -norestart", File.ReadAllText(log).Trim());
            Assert.Contains("AgentCalled:WARN:Could not stop updateservice.", seen);
            // A fresh handler reads the last state the caller left behind; it is still there
            // because memory holds the shared memory open.
            using (var reader = new IPCHandler(UpdateUnit.Service))
            {
                reader.Connect();
                IPCUpdateState last = reader.Read();
                Assert.Equal(UpdateState.UpdateFailed, last.State);
                Assert.Equal(UpdateUnit.Updater, last.CommittedBy);
                Assert.Equal("Service is not running.", last.Message);
            }
            // Keeps memory reachable up to here, so the shared memory cannot be collected before
            // the final read.
            GC.KeepAlive(memory);
            Directory.Delete(dir, true);
        }
    }
}
