using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AutoProfiler.Tests
{
    public class ServiceProgramTests
    {
        /// <summary>
        /// `mono cyravik.AutoProfiler.exe /i` from 025's build output: one cycle in the console, which
        /// stops at the daily licence check because no licence exists (none is made). The looper leaves
        /// that check for the hours after 00:59 local time, so the program runs in a zone six hours from
        /// UTC whose local hour is nowhere near midnight now.
        /// </summary>
        [Fact]
        public void OneCycleStopsAtTheLicenceCheck()
        {
            string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AutoProfilerHost).Assembly.Location), "../../../../cyravik.AutoProfiler/bin/Debug/cyravik.AutoProfiler.exe"));
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" /i")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            psi.EnvironmentVariables["TZ"] = DateTime.UtcNow.Hour < 12 ? "Etc/GMT-6" : "Etc/GMT+6";
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000));
                Assert.Contains("cyravik.AutoProfiler", output);
                Assert.Contains("Invalid product license. Details: No licenses found.", output);
                Assert.Equal(0, p.ExitCode);
            }
        }
    }
}
