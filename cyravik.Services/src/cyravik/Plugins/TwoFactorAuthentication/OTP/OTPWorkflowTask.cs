namespace cyravik.Plugins.TwoFactorAuthentication.OTP
{
    /// <summary>
    /// Workflow task entry of the WorkflowTasks configuration
    /// </summary>
    internal class OTPWorkflowTask
    {
        /// <summary>
        /// Compared case-insensitively against the task's workflow name in RequestSupported.
        /// </summary>
        public string WorkflowName { get; set; }

        public string TaskName { get; set; }
    }
}
