using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Common;
using cyravik.AdminContract.Common;

namespace cyravik.Admin.Data
{
    /// <summary>
    /// The handler receives the step being executed and the session of the admin user running it.
    /// </summary>
    public delegate void ProcessingStepExecutionDelegate(ProcessingStep ps, AdminUserSession userSession);
}
