using System.Collections.Generic;

namespace dratelor.fibudoc.Common.Settings
{
  /// <summary>
  /// The fibu-doc interface settings: the server the AutoProfiler uploads to and one entry per
  /// dratelor tenant.
  /// </summary>
  public class FibudocSettings
  {
    public string ServerUrl { get; set; } = "https://localhost/server/services";

    public List<FibudocSystemSettings> SystemSettings { get; set; }
  }
}
