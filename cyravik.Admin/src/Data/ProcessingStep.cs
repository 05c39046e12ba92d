using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Common;
using cyravik.AdminContract.Common;
using cyravik.Admin.Logic.Installation;
using log4net;
using ServiceStack;
using ServiceStack.Text;
using System;

namespace cyravik.Admin.Data
{
    /// <summary>
    /// The handler receives the step being executed and the session of the admin user running it.
    /// </summary>
    public delegate void ProcessingStepExecutionDelegate(ProcessingStep ps, AdminUserSession userSession);

    /// <summary>
    /// One step of the installation wizard. Execute runs the step's Executor with the run's
    /// configuration; every ReportProgress sends the step's state to the InstallProcessEvent
    /// listeners (the web client shows it).
    /// </summary>
    public class ProcessingStep
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");

        public int Processstepid { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? Started { get; set; }
        public DateTime? Finished { get; set; }
        public bool Successful { get; set; }
        public string Errormessage { get; set; }
        public string Successmessage { get; set; }
        public string Abortmessage { get; set; }
        public string Message { get; set; }
        public int Progress { get; set; }
        public bool IsInstallationStep { get; set; }
        public bool IsMigrationStep { get; set; }
        public bool IsUpdateStep { get; set; }

        /// <summary>
        /// Set by the step when the run must stop after it.
        /// </summary>
        public bool Abort { get; set; }

        /// <summary>
        /// The configuration of the run the step executes in.
        /// </summary>
        public InstallConfiguration Configuration { get; set; }

        public ProcessingStepExecutionDelegate Executor { get; set; }

        public event InstallProcessEventHandler InstallProcessEvent;

        /// <summary>
        /// Runs the step. An exception of the executor fails and aborts the step. A migration-only
        /// step runs only when the run migrates.
        /// </summary>
        public void Execute(AdminUserSession userSession, InstallConfiguration configuration)
        {
            if (!IsInstallationStep && !configuration.Migrate)
                return;
            Configuration = configuration;
            Started = DateTime.Now;
            Finished = null;
            Progress = 0;
            ReportProgress();
            try
            {
                if (Executor != null)
                {
                    Executor(this, userSession);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Installation step '{Title}[{Processstepid}]' failed. Details:", ex);
                Successful = false;
                Abort = true;
            }
            Progress = 100;
            if (Finished == null)
            {
                Finished = DateTime.Now;
            }
            ReportProgress();
        }

        /// <summary>
        /// Sends the step's current state (as JSON) to the listeners.
        /// </summary>
        public void ReportProgress()
        {
            var handler = InstallProcessEvent;
            if (handler != null)
            {
                var dto = MappingHelper.AutoMapperInstance.Map<ProcessingStep, AdminContract.Dto.dtoProcessingStep>(this);
                handler(this, new AdminInformationEventArgs()
                {
                    MessageType = cyravik.Contract.Common.GlobalInformationEventMessageType.STEP,
                    OperationType = cyravik.Contract.Common.GlobalInformationEventOperationType.INSTALL,
                    Message = dto.ToJson(),
                    Progress = Progress
                });
            }
        }
    }
}
