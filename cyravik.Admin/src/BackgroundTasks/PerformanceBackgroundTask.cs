/*
 * Samples the CPU use of each installed product's process about once a second on a long-running
 * loop, stores each sample and pushes it to connected event clients. RunInSeparateThread returns
 * true and RunTask does nothing; the sampling is done in RunTaskInNewThread. Each pass adds a
 * Process "% Processor Time" counter for every listed product that has a live Pid and no counter
 * yet, drops counters whose product left the list, reads the counters into one timestamped
 * snapshot, then stores and sends it. The loop keys everything by the product's FolderName with
 * '.' replaced by '-'; Cleanup ends it through the static StopSignal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using cyravik.Admin.BackgroundTasks.Performance;
using cyravik.Admin.Events;
using log4net;
using ServiceStack;

namespace cyravik.Admin.BackgroundTasks
{
    public class PerformanceBackgroundTask:IServerBackgroundTask
    {
        private ILog _log = LogManager.GetLogger("cyravik.Admin");
        /// <summary>
        /// Shared by every instance: the constructor sets it to false and Cleanup sets it to true,
        /// and the loop checks it only at the top of each pass.
        /// </summary>
        internal static bool StopSignal;

        public PerformanceBackgroundTask()
        {
            StopSignal = false;
        }

        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "PerformanceBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }

        public void RunTaskInNewThread()
        {
            // Keys are transformed folder names, for example "a.b" becomes "a-b"; the same
            // transformation is used when adding, finding and removing entries.
            var performanceCounterCache = new Dictionary<string, PerformanceCounter>();
            Process reportingPorcess;

            // Loaded once before the loop; every later snapshot is added to this same object.
            var performanceData = PerformanceData.ReadPerformanceData();

            while (!StopSignal)
            {
                //find new services that need to be watched
                foreach (var installedProduct in Logic.InstalledProducts.BusinessInstalledProducts.CurrentInstalledProductList)
                {
                    // A product that is already cached is skipped even if its Pid has changed, so
                    // its counter keeps the process name it was created with.
                    if (!performanceCounterCache.Keys.Contains(installedProduct.FolderName.Replace('.', '-')))
                    {
                        // A Pid of 0 or less gets no counter on this pass; the product is checked
                        // again on the next pass.
                        if (installedProduct.Pid > 0)
                        {
                            try
                            {
                                reportingPorcess = Process.GetProcessById(installedProduct.Pid);
                            }
                            catch (ArgumentException)
                            {
                                // The process has already exited; it is tried again on a later pass.
                                continue;
                            }
                            _log.DebugFormat("Adding new performancecounter for {0}", installedProduct.ServiceName);
                            // The counter instance is chosen by the process name found through the
                            // Pid, not by the Pid itself.
                            performanceCounterCache.Add(installedProduct.FolderName.Replace('.', '-'), new PerformanceCounter("Process", "% Processor Time", reportingPorcess.ProcessName));
                        }
                    }
                }

                //find services that are not running anymore
                var keysToRemove = new List<string>();
                foreach (var key in performanceCounterCache.Keys)
                {
                    // A key stays cached while any listed product maps to it, even after that
                    // product's process has ended.
                    if (!Logic.InstalledProducts.BusinessInstalledProducts.CurrentInstalledProductList.ToList().Exists(x => x.FolderName.Replace('.', '-') == key))
                    {
                        keysToRemove.Add(key);
                    }
                }

                // Removal is done in a second loop because a Dictionary cannot be changed while
                // its Keys are being enumerated.
                foreach (var key in keysToRemove)
                {
                    _log.DebugFormat("Removing performancecounter for {0}", key);
                    performanceCounterCache.Remove(key);
                }

                var performanceTimeValue = new PerformanceTimeValue() { Time = DateTime.Now, Values = new Dictionary<string, object>() };

                foreach (var performanceCounter in performanceCounterCache)
                {
                    try
                    {
                        // The raw value counts every core, so it is divided by ProcessorCount to
                        // give a share of the whole machine: 150 on 4 cores is 37.5, which
                        // Math.Round turns into 38. A newly created counter reads 0 the first
                        // time. If a read fails, that product is left out of this snapshot but
                        // keeps its counter.
                        performanceTimeValue.Values.Add(performanceCounter.Key, Convert.ToInt32(Math.Round(performanceCounter.Value.NextValue() / Environment.ProcessorCount)));
                    }
                    catch
                    {
                    }
                }

                try
                {
                    // Store and send share one try block, so the snapshot is sent only if it was
                    // stored first.
                    performanceData.Add(PerformanceDataTypes.CPU_USAGE, performanceTimeValue);
                    var data = new AdminContract.Dto.dtoInfoAction()
                    {
                        Action = "PerformanceReport",
                        Data = performanceTimeValue.ToJson()
                    };
                    ServerEventsManager.Instance.SendPerformance(data);
                }
                catch (Exception ex)
                {
                    // A failure is logged at Debug level only, and the loop goes on with its next
                    // pass.
                    _log.Debug("Error sending performancedata", ex);
                }

                // Passes run about one second apart plus the time the pass takes, so a stop can
                // wait up to that long.
                Thread.Sleep(1000);
            }
        }

        public void Cleanup()
        {
            // Only sets the flag and returns without waiting; the loop finishes its current pass
            // and sleep before it ends.
            StopSignal = true;
        }
    }
}
