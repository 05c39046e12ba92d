/*
 * Runs a console barcode scanner driven over standard input and output. Parser settings arrive as
 * Base64-encoded UTF-8 JSON in the first argument and initialise the parser once. Each input line
 * is a file path: the file is loaded, page 0 is read for barcode fields and a skip-page check, and
 * a JSON result line is written out. A failure while handling a path writes "ERROR" instead. The
 * loop ends at end of input or on a line "EXIT".
 */
using cyravik.AutoProfiler.Logic;
using cyravik.AutoProfiler.Logic.DocContent.Barcode;
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;
using log4net.Config;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace cyravik.BarcodeScan
{
    class Program
    {
        private static ILog _log = LogManager.GetLogger("BarcodeScan");

        [STAThread]
        static void Main(string[] args)
        {
            // The log4net config file is the assembly's full path with ".log4net" appended, so for
            // BarcodeScan.exe it is BarcodeScan.exe.log4net, and ConfigureAndWatch reloads it when
            // it changes.
            string log4netPath = Assembly.GetExecutingAssembly().Location + ".log4net";
            XmlConfigurator.ConfigureAndWatch(new FileInfo(log4netPath));
            _log.InfoFormat("{0} [{1}] started", Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().GetName().Version);
            // The debugger launches only when there are exactly two arguments and the second is
            // "DEBUG" in any case.
            if (args != null && args.Count() == 2 && args[1].Equals("DEBUG", StringComparison.CurrentCultureIgnoreCase))
            {
                var debugger = System.Diagnostics.Debugger.Launch();
            }
            // With no arguments, args[0] throws here, before any input is read.
            string initParameterJson = Encoding.UTF8.GetString(Convert.FromBase64String(args[0]));
            _log.DebugFormat("APSettings are:{0}", initParameterJson);
            var ap = new AutoProfilerSettings()
            {
                DocContentParserSettings = initParameterJson.FromJson<BarcodeParserSettings>()
            };
            BarcodeContentParser barcodeContentParser = new BarcodeContentParser();
            barcodeContentParser.Init(ap);

            string path = Console.In.ReadLine();
            while (path != null && !path.Equals("EXIT", StringComparison.CurrentCultureIgnoreCase))
            {
                try
                {
                    _log.DebugFormat("Opening file:{0}", path);
                    barcodeContentParser.LoadSourceFile(path);
                    Dictionary<string, object> results = new Dictionary<string, object>();
                    Dictionary<string, string> barcodeFields = barcodeContentParser.GetFieldsWithoutPattern(0, out results);
                    
                    // IsBlankPage is true only when the page is both blank and marked to skip.
                    SkipPageCheckResult skipResult = barcodeContentParser.CheckForSkipPage(0);
                    StandaloneBarcodeScanResults result = new StandaloneBarcodeScanResults()
                    {
                        DetectedBarcodes = barcodeFields,
                        IsBlankPage = (skipResult.IsBlankPage && skipResult.SkipThisPage)
                    };
                    string resstr = result.ToJson();
                    _log.DebugFormat("GetBarcodes:{0}", resstr);
                    Console.Out.WriteLine(resstr);
                    barcodeContentParser.UnloadSourceFile();

                    _log.DebugFormat("Closing file:{0}", path);
                }
                catch (Exception ex)
                {
                    // Every path gets exactly one output line, so a caller can read one line per
                    // request.
                    Console.Out.WriteLine("ERROR");
                    _log.ErrorFormat("Error while barcode scanning. Details:{0}", ex);
                }
                // ReadLine returns null at end of input, which ends the loop.
                path = Console.In.ReadLine();
            }
        }
    }
}
