namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// Script interface
    /// </summary>
    public interface IDatabaseUpdateScript
    {
        /// <summary>
        /// Run the script. 
        /// </summary>
        void RunScript();

        /// <summary>
        /// The host that supplies Log is a plain settable property, not a constructor argument.
        /// </summary>
        IDatabaseUpdateScriptHost DatabaseUpdateScriptHost { get; set; }
    }
}
