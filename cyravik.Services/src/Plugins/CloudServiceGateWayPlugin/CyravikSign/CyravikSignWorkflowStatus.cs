using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace cyravik.Services.Plugins.CloudServiceGateWayPlugin.CyravikSign
{
    /// <summary>
    /// StringEnumConverter writes member names, so active, pending and completed are the JSON text
    /// values, and renaming a member changes them.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CyravikSignWorkflowStatus
    {
        //cyravik.ISIG does have other states, but we only need to differentiate between 'active' and 'completed' in our ServiceGateway.
        /// <summary>
        /// A signing envelope which is about to be setup.
        /// </summary>
        active,
        /// <summary>
        /// An envelope which awaits one or more signatories.
        /// </summary>
        pending,
        /// <summary>
        /// An envelope which is finished.
        /// </summary>
        completed
    }
}
