/*
 * Holds the shape of a signing process reply: workflow and portfolio identifiers, self and
 * portfolio links, and a result with a message.
 */
namespace cyravik.Services.Plugins.CloudServiceGateWayPlugin.CyravikSign;

public class CyravikSignProcessResponse
{
    public enum CyravikSignProcessResult
    {
        Success,
        Failed,
        Warning
    }

    public string workflow { get; set; }

    public string portfolio { get; set; }

    public CyravikSignLinks _links { get; set; }


    /// <summary>
    /// An instance that is never updated reports Failed with an empty message.
    /// </summary>
    public CyravikSignProcessResult result { get; set; } = CyravikSignProcessResult.Failed;
    public string message { get; set; } = "";
}

public class CyravikSignLinks
{
    public CyravikSignLink self { get; set; }

    public CyravikSignLink portfolio { get; set; }
}

public class CyravikSignLink
{
    public string href { get; set; }
}
