using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyravik.AutoProfiler.Logic;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.AutoProfiler.Logic.Dispatcher;
using cyravik.AutoProfiler.Logic.Settings;
using cyravik.Contract.Configuration.AutoProfiler;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoProfiler.Tests
{
    /// <summary>
    /// Starts the engine the way 025 does (base settings from a .dvsettings file and "/i", the
    /// dispatcher plug-ins from Dispatchers/) and runs one cycle of a .cfg file the way the looper
    /// does once its daily licence check has passed: read the file, replace ##KEY## values, run the
    /// profiles. The licence check itself stays in the looper, which these tests start behind.
    /// </summary>
    public sealed class AutoProfilerHost : IDisposable
    {
        public string Root { get; }

        public AutoProfilerHost(string evaluator = null)
        {
            Root = Path.Combine(Path.GetTempPath(), "ap_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "config"));

            string settingsFile = Path.Combine(Root, "cyravik.AutoProfiler.exe.dvsettings");
            File.WriteAllText(settingsFile, "{\"AutoProfilerServerUrl\":\"http://127.0.0.1:9\",\"AutoProfilerInterval\":20"
                + (evaluator == null ? "" : ",\"SelectedExpressionEvaluator\":\"" + evaluator + "\"") + "}");
            StaticConfiguration.CurrentBaseSettings = BaseSettingsLoader.LoadBaseSettings(settingsFile, new[] { "/i" });
            Dispatchers.LoadDispatcherPlugins();
        }

        public string Folder(string name)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A profile with its folders below Root; the caller sets parser, patterns and templates.</summary>
        public AutoProfilerSettings Profile(string name, string filePattern, string template)
        {
            return new AutoProfilerSettings
            {
                Name = name,
                Enabled = true,
                Simulation = true,
                SourceFolder = Folder("in"),
                TargetFolder = Path.Combine(Root, "out"),
                ErrorBackupFolder = Path.Combine(Root, "error"),
                LogFolder = Path.Combine(Root, "log"),
                FilePattern = filePattern,
                Templates = new List<ImportTemplateSettings>
                {
                    new ImportTemplateSettings { Name = "default", Enabled = true, XmlContent = template }
                }
            };
        }

        public string ConfigFile => Path.Combine(Root, "config", "test.cfg");

        public void RunCycle(params AutoProfilerSettings[] profiles)
        {
            var helper = new ConfigurationHelper();
            helper.WriteAutoProfilerConfiguration(ConfigFile, new AutoProfilerConfiguration { Activated = true, AutoProfilers = profiles.ToList() });

            AutoProfilerConfiguration cfg = helper.ReadAutoProfilerConfigurationFromFile(ConfigFile);
            var replacer = new StringValueReplacer(cfg.ConfigurationValues);
            foreach (AutoProfilerSettings ap in cfg.AutoProfilers)
                replacer.ReplaceStringValuesInAutoprofilerConfiguration(ap);
            cfg.Runtime_CycleCount++;
            new AutoProfilerConfigFileWorker(cfg).RunAutoProfilers();
        }

        /// <summary>The single .dvImport the cycle wrote into the target folder.</summary>
        public string DvImport()
        {
            string[] files = Directory.GetFiles(Path.Combine(Root, "out"), "*.dvImport");
            Assert.Single(files);
            return File.ReadAllText(files[0]);
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch { }
        }
    }
}
