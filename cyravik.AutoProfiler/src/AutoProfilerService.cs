/*
 * Hosts the config-file looper as a Windows service: the constructor creates the looper, OnStart
 * clears its StopFlag and runs StartAutoProfilers on a background task, and OnStop sets the flag
 * again. A fault in that task stops the service through ServiceBase.Stop, which in turn calls
 * OnStop.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using cyravik.AutoProfiler.Logic;
using System.Threading.Tasks;

namespace cyravik.AutoProfiler
{
    public class AutoProfilerService : ServiceBase
    {
        #region private fields

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Created once in the constructor and shared by OnStart and OnStop, which reach it only
        /// through StopFlag.
        /// </summary>
        private AutoProfilerConfigFileLooper _autoProfilerLooper = null;

        #endregion

        #region constructor and destructor

        public AutoProfilerService()
        {
            InitializeComponent();

            try
            {
                _autoProfilerLooper = new AutoProfilerConfigFileLooper();
            }
            catch (System.Exception ex)
            {
                clsHelper.WriteEventLogEntry(ex.Message, EventLogEntryType.Error);

                // Rethrows after logging, so a looper that cannot be built makes the service
                // object itself fail to construct.
                throw;
            }
        }

        #endregion

        #region private methods

        protected override void OnStart(string[] args)
        {
            if (_autoProfilerLooper != null)
            {
                _autoProfilerLooper.StopFlag = false;

                // StartNew returns at once, so OnStart does not wait for the loop; the
                // continuation runs only if StartAutoProfilers throws.
                Task.Factory.StartNew(() =>
                                          {
                                              _autoProfilerLooper.StartAutoProfilers();
                                          }).ContinueWith((errTsk) =>
                                                              {
                                                                  Stop();
                                                              }, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        protected override void OnStop()
        {
            if (_autoProfilerLooper != null)
            {
                _autoProfilerLooper.StopFlag = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "cyravik.AutoProfiler";
        }

        #endregion
    }
}
