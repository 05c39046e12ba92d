/*
 * Finds dispatcher plugins in a "Dispatchers" folder next to the running assembly and keeps one
 * instance of each in a static list. Every file matching *Dispatcher.dll is loaded, and each of
 * its types is instantiated and cast to IDispatcher. Types or files that fail are skipped.
 * LoadDispatcherPlugins must run before DispatcherPlugins is read, because the list is null until
 * then.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace cyravik.AutoProfiler.Logic.Dispatcher
{
    public class Dispatchers
    {
        public static string DispatcherPluginDirectory
        {
            get { return "Dispatchers"; }
        }

        public static string DispatcherDLLPattern
        {
            get { return "*Dispatcher.dll"; }
        }

        /// <summary>
        /// Replaced by a new list on every load. It stays empty when the plugin folder does not
        /// exist.
        /// </summary>
        public static List<IDispatcher> DispatcherPlugins;

        public static void LoadDispatcherPlugins()
        {
            DispatcherPlugins = new List<IDispatcher>();

            FileInfo executingFile = new FileInfo(Assembly.GetExecutingAssembly().Location);

            DirectoryInfo pluginDir = new DirectoryInfo(Path.Combine(executingFile.Directory.FullName, DispatcherPluginDirectory));
            if (!pluginDir.Exists)
                return;

            foreach (FileInfo fi in pluginDir.GetFiles(DispatcherDLLPattern))
            {
                try
                {
                    Assembly ass = Assembly.LoadFile(fi.FullName);

                    Type[] types = ass.GetTypes();

                    foreach (Type type in types)
                    {
                        // Types that cannot be created without arguments, or that do not implement
                        // IDispatcher, throw here and are skipped. Each success writes one
                        // event-log entry.
                        try
                        {
                            IDispatcher dispatcher = (IDispatcher)Activator.CreateInstance(type);
                            DispatcherPlugins.Add(dispatcher);
                            EventLog.WriteEntry("cyravik.AutoProfiler", string.Format("Loaded dispatcher plugin {0} successfully.", fi), EventLogEntryType.Information);
                            continue;
                        }
                        catch (Exception ex)
                        {
                            string err = ex.Message;
                        }
                    }
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
            }
        }
    }
}
