using cyravik.Contract.Common;
using cyravik.Services.BackgroundTasks;
using System.Collections.Generic;

namespace cyravik.Services.Branding
{
    /// <summary>
    /// StartupCheck reports its reason through the out message, which every implementation must
    /// assign on each return path.
    /// </summary>
    public interface IServerBrandProfile
    {
        /// <summary>
        /// Gets all restrictions of a branding
        /// </summary>
        Dictionary<string, dvRestriction> GetRestrictions();

        /// <summary>
        /// Method is called whenever the system wants to check if that branding possesses all necessary configurations.
        /// </summary>
        bool StartupCheck(out string message);

        /// <summary>
        /// Method is called upon update/initialisation of the Server Database to initiate possibly necessary data processing steps.
        /// </summary>
        bool Initialisation();
    }
}
