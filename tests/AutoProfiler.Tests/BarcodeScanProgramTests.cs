using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using cyravik.Contract.Configuration.AutoProfiler;
using ServiceStack;
using Xunit;

namespace AutoProfiler.Tests
{
    public class BarcodeScanProgramTests
    {
        /// <summary>
        /// `mono cyravik.BarcodeScan.exe <base64 settings>` as the scan module starts it: one JSON
        /// line per file path read from stdin, until EXIT.
        /// </summary>
        [Fact]
        public void TwoPathsGiveTwoJsonLinesAndExitEndsIt()
        {
            // A fresh temp folder per run keeps parallel or repeated runs apart; the finally block
            // removes it even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "bcs_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string first = Path.Combine(dir, "a.tif"), second = Path.Combine(dir, "b.tif");
                BarcodePdfJobTests.WriteTiff(first, "QR:SCAN-17");
                // The second page has no barcode. It must come back with an empty result, not be
                // reported as a blank page.
                BarcodePdfJobTests.WriteTiff(second, (string)null);
                // A QR parser: the worker reads 2D codes without the engine's 2D licence check.
                var parsers = new BarcodeParserSettings { BarcodeParserList = new List<SingleBarcodeParserSettings> { BarcodePdfJobTests.Parser("BOX", SingleBarcodeParserSettings.BarcodeType.QR) } };
                // The settings travel as base64 of the UTF-8 JSON, so quotes and spaces in the
                // JSON reach the worker as one command-line argument.
                string settings = Convert.ToBase64String(Encoding.UTF8.GetBytes(parsers.ToJson()));

                // The path is resolved four levels up from the test assembly, so it depends on
                // both projects keeping their bin/Debug layout.
                string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AutoProfilerHost).Assembly.Location), "../../../../cyravik.BarcodeScan/bin/Debug/cyravik.BarcodeScan.exe"));
                var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + settings)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (Process p = Process.Start(psi))
                {
                    p.StandardInput.WriteLine(first);
                    p.StandardInput.WriteLine(second);
                    p.StandardInput.WriteLine("EXIT");
                    // The worker answers in input order, one line per path, so line1 belongs to
                    // the QR file and line2 to the empty one.
                    string line1 = p.StandardOutput.ReadLine(), line2 = p.StandardOutput.ReadLine();
                    // Waiting is bounded to 60 s, so a worker that ignores EXIT fails the test
                    // instead of hanging it.
                    Assert.True(p.WaitForExit(60000));

                    Assert.Equal("SCAN-17", line1.FromJson<StandaloneBarcodeScanResults>().DetectedBarcodes["BOX"]);
                    var blank = line2.FromJson<StandaloneBarcodeScanResults>();
                    Assert.Empty(blank.DetectedBarcodes);
                    Assert.False(blank.IsBlankPage);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
