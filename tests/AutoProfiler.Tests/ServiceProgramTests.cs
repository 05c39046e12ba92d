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
        /// stops at the daily licence check because no licence exists (none is made).
        /// </summary>
        [Fact]
        public void OneCycleStopsAtTheLicenceCheck()
        {
            string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AutoProfilerHost).Assembly.Location), "../../../../025_cyravikAutoProfiler/bin/Debug/cyravik.AutoProfiler.exe"));
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" /i")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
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
