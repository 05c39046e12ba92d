using System.Collections.Generic;

namespace cyravik.Services.Plugins.CloudServiceGateWayPlugin.CyravikSign
{
    /// <summary>
    /// Answer of GET portfolios/{portfolio}/workflows/{workflow}; the lower-case member names match
    /// the JSON field names.
    /// </summary>
    public class CyravikSignWorkflowResponse
    {
        public CyravikSignWorkflowStatus status { get; set; }
    }

    /// <summary>
    /// Answer of GET portfolios/{portfolio}: the portfolio's assets (documents), each with the URI
    /// it is downloaded from.
    /// </summary>
    public class CyravikSignPortfolioResponse
    {
        public List<CyravikSignAsset> assets { get; set; } = new List<CyravikSignAsset>();
    }

    public class CyravikSignAsset
    {
        public string boxUri { get; set; }
    }
}
