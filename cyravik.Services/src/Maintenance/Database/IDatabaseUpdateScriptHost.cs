using System.Resources;

namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// Acts as an informative interface for the update script. This way you don't need to 
    /// know anything about the startup context of the update script. This is just an abstraction layer to perform
    /// logging and to decouple the update script from the context in which it is initialized, so you can test the update script
    /// in isolation and can send it between (for example) dvServer and dvSetup without having to worry about how
    /// each system configures and initializes the script.
    /// </summary>
    public interface IDatabaseUpdateScriptHost
    {
        /// <summary>
        /// Log is used to write data to the default logfile. This logfile will be the same
        /// file that, for example, dvServer will periodically check. Or dvSetup shows to the user on the logging form.
        /// </summary>
        IDatabaseUpdateScriptLogger Log { get; }
    }
}
