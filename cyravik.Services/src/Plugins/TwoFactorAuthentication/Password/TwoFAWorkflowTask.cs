/*
 * One entry of the WorkflowTasks setting, matched ignoring case.
 */
namespace cyravik.Services.Plugins.TwoFactorAuthentication.Password
{
    internal class TwoFAWorkflowTask
    {
        public string WorkflowName { get; set; }
        public string TaskName { get; set; }
    }

  

}
